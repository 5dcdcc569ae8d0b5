/*
 * Tests of the system settings pages, driven through the pages ConfigurationVM builds, as the
 * views drive them, down to the configuration's raw or file data.
 */
using System.Collections.Generic;
using System.Linq;
using Consolidator.Core;
using Consolidator.ViewModels;
using Consolidator.ViewModels.Alarms;
using Consolidator.ViewModels.Channels;
using Consolidator.ViewModels.Inputs;
using Consolidator.ViewModels.Systems;
using Xunit;
using static Consolidator.Core.SystemBuild;

namespace Consolidator.Tests
{
    /// <summary>
    /// Each test builds its own ConfigurationVM, changes one settings page through the properties
    /// and commands a view would use, and then checks either the raw general block or a
    /// Configuration rebuilt from the saved file data.
    /// </summary>
    public class SystemTests
    {
        // One mA input card in slot 0, the other slots empty.
        static readonly List<Card.Type> Cards = Enumerable.Repeat(Card.Type.AnalogIn, 1).Concat(Enumerable.Repeat(Card.Type.Empty, SlotCount - 1)).ToList();

        /// <summary>
        /// Finds the one system settings overview among the top-level pages and returns its one
        /// descendant page of type T; Single throws if the page is missing or appears twice, so a
        /// change to the page tree fails the test here.
        /// </summary>
        static T Page<T>(ConfigurationVM vm)
        {
            return vm.Pages.OfType<SystemSettingsOverviewVM>().Single().DescendantPages.OfType<T>().Single();
        }

        /// <summary>
        /// Round-trips through file data into a new Configuration, so assertions see only what
        /// survives saving and not state held in the view models.
        /// </summary>
        static Configuration Reopened(ConfigurationVM vm)
        {
            return new Configuration(vm.Config.GetFileData());
        }

        [Fact]
        public void DisplaySettingsReachTheGeneralBlock()
        {
            var vm = new ConfigurationVM(Cards);
            var page = Page<DisplaySettingsVM>(vm);

            page.BacklightPercentage = 100;
            page.Refresh = 0.3m;
            page.ShowCommas = false;

            // The block is read once, after all three setters have run, so it reflects their
            // combined effect.
            byte[] general = vm.Config.GetRawData().general_settings;
            Assert.Equal(new byte[] { 0, 3, 0 }, general.Skip(56).Take(3));
        }

        [Fact]
        public void GeneralSettingsReachTheFileData()
        {
            var vm = new ConfigurationVM(Cards);
            var page = Page<GeneralSettingsVM>(vm);

            page.DeviceTag = "Boiler 2";
            page.EnableBuzzer = true;
            page.Buzzer = GeneralSettings.BuzzerType.Warble;

            // Reading from the reopened copy shows that the tag and buzzer settings are saved to
            // file data, not only kept on the page.
            GeneralSettings opened = Reopened(vm).MyGeneralSettings;
            Assert.Equal("Boiler 2", opened.device_tag);
            Assert.True(opened.enable_buzzer);
            Assert.Equal(GeneralSettings.BuzzerType.Warble, opened.Buzzer);
        }

        [Fact]
        public void ModbusSettingsAndPasscodeReachTheGeneralBlock()
        {
            var vm = new ConfigurationVM(Cards);
            var page = Page<ModbusSettingsVM>(vm);

            page.SlaveID = 17;
            page.BaudRate = GeneralSettings.BaudRateType.Bps19200;
            page.Parity = GeneralSettings.ParityMode.None_8_2;
            page.TxDelay = 150;
            page.EnablePasscode = true;
            page.Passcode = 1234;

            byte[] general = vm.Config.GetRawData().general_settings;
            Assert.Equal(17, general[96]);
            // Bytes 118 and 119 are read low byte first; 0x8000 | 1234 is 0x84D2, so the test
            // expects 0xD2 at 118 and 0x84 at 119, with bit 15 set beside the passcode while
            // EnablePasscode is true.
            Assert.Equal(0x8000 | 1234, general[118] | general[119] << 8);
            Assert.Equal(new byte[] { 5, 3, 99 }, general.Skip(120).Take(3));
            // Validation goes through the page's string indexer, keyed by property name; 248 is
            // one above the 247 limit in the message.
            Assert.Equal("Slave ID Must be between 1 and 247", new ModbusSettingsVM(new GeneralSettings { slave_ID = 248 })["SlaveID"]);
        }

        [Fact]
        public void ColorProfilesAreAddedRenamedReorderedAndDeleted()
        {
            var vm = new ConfigurationVM(Cards);
            var page = Page<ColorSettingsVM>(vm);
            // A fresh configuration has no user profiles, so deleting is not allowed yet.
            Assert.False(page.CanDeleteColors);

            foreach (var name in new[] { "A", "B", "C" })
            {
                // The new profile becomes the selection, which is what the next line renames;
                // after the loop the order is A, B, C with C selected.
                page.AddNewColor();
                page.SelectedProfile.Name = name;
            }
            page.SelectedProfile.BargraphColorIndex = 9;
            // Trace: C moves up to give A, C, B; selecting row 0 and deleting A leaves C, B.
            page.MoveProfileUp();
            page.SelectedProfile = page.ColorProfiles[0];
            page.DeleteColor();

            Assert.Equal(new[] { "C", "B" }, page.ColorProfiles.Select(p => p.Name));
            ColorSettings opened = Reopened(vm).MyColorSettings;
            // Saved profiles sit in slots; color_order lists slot numbers in display order and
            // color_count says how many entries of it are in use.
            Assert.Equal(new[] { "C", "B" }, opened.color_order.Take(opened.color_count).Select(i => opened.colors[i].DisplayTag));
            // The bargraph index set on C before the move is still on C, now first in display
            // order.
            Assert.Equal(9, opened.colors[opened.color_order[0]].BargraphColorIndex);

            // In an item's colour dialog row 0 is the default, so "C" is on row 1.
            var dialog = new ColorSettingsVM(vm.Config.MyColorSettings, 0, ChannelSettingsVM.DefaultColor);
            // The dialog is opened on the shared MyColorSettings, so deleting from it changes the
            // configuration too, and only B is left when reopened.
            dialog.SelectedProfile = dialog.ColorProfiles[1];
            dialog.SelectedIndex = 1;
            dialog.DeleteColor();
            opened = Reopened(vm).MyColorSettings;
            Assert.Equal(new[] { "B" }, opened.color_order.Take(opened.color_count).Select(i => opened.colors[i].DisplayTag));
        }

        [Fact]
        public void AlarmColorProfilesAreAddedRenamedReorderedAndDeleted()
        {
            var vm = new ConfigurationVM(Cards);
            var page = Page<AlarmColorSettingsVM>(vm);

            foreach (var name in new[] { "A", "B", "C" })
            {
                page.AddNewColor();
                page.SelectedProfile.Name = name;
            }
            // Trace: selecting A and moving it down gives B, A, C; A stays selected and gets
            // background 12; deleting C at row 2 leaves B, A.
            page.SelectedProfile = page.AlarmColorProfiles[0];
            page.MoveProfileDown();
            page.SelectedProfile.AlarmBackgroundColorIndex = 12;
            page.SelectedProfile = page.AlarmColorProfiles[2];
            page.DeleteColor();

            Assert.Equal(new[] { "B", "A" }, page.AlarmColorProfiles.Select(p => p.Name));
            AlarmColorSettings opened = Reopened(vm).MyAlarmColorSettings;
            Assert.Equal(new[] { "B", "A" }, opened.color_order.Take(opened.color_count).Select(i => opened.colors[i].DisplayTag));
            Assert.Equal(12, opened.colors[opened.color_order[1]].AlarmBackgroundColorIndex);

            // Two more deletes empty the list, after which it shows a single entry named None that
            // cannot be deleted.
            page.DeleteColor();
            page.DeleteColor();
            Assert.Equal("None", page.AlarmColorProfiles.Single().Name);
            Assert.False(page.CanDeleteColors);
        }

        [Fact]
        public void ItemColorDialogsStartOnTheStoredProfile()
        {
            var vm = new ConfigurationVM(Cards);
            var colors = Page<ColorSettingsVM>(vm);
            var alarmColors = Page<AlarmColorSettingsVM>(vm);
            foreach (var name in new[] { "A", "B", "C", "D" })
            {
                colors.AddNewColor();
                colors.SelectedProfile.Name = name;
                alarmColors.AddNewColor();
                alarmColors.SelectedProfile.Name = name;
            }
            // Deleting A leaves B, C, D in display order but frees slot 0 without moving D out of
            // slot 3.
            colors.SelectedProfile = colors.ColorProfiles[0];
            colors.DeleteColor();
            // D is still selected from the loop, so moving it up gives A, B, D, C in display order
            // while C stays in slot 2.
            alarmColors.MoveProfileUp();

            // An item stores the profile's slot + 1: "D" is in slot 3, and 0 is the default.
            Assert.Equal("D", new ColorSettingsVM(vm.Config.MyColorSettings, 4, ChannelSettingsVM.DefaultColor).SelectedProfile.Name);
            Assert.Equal("Default", new ColorSettingsVM(vm.Config.MyColorSettings, 0, ChannelSettingsVM.DefaultColor).SelectedProfile.Name);
            // Stored value 3 means slot 2, which holds C even though C is now last on the page, so
            // items refer to slots, not display rows.
            Assert.Equal("C", new AlarmColorSettingsVM(vm.Config.MyAlarmColorSettings, 3, AlarmSettingsVM.DefaultColor).SelectedProfile.Name);
        }

        [Fact]
        public void CardChangeUpdatesTheModelNumberAndTheInputGroups()
        {
            var vm = new ConfigurationVM(Cards);
            var page = Page<SystemBuildSettingsVM>(vm);
            // The Inputs page is captured before the card change, so the later count shows the
            // existing page gaining children.
            var inputs = vm.Pages.Single(p => p.NavMenuName == "Inputs").ChildPages;

            CardSelectVM slot = page.CardSelectVMs[4];
            slot.CardHWType = Card.Type.AnalogIn;
            // Setting CardHWType alone only chooses the card; the command applies it to the system
            // build.
            slot.CardChangeCommand.Execute(null);

            Assert.Equal(Card.Type.AnalogIn, vm.Config.GetSystemBuild().GetSlotCard(4).MyType);
            Assert.Equal("PD9000-XY-8AI", page.ModelNumber);
            // With analog input cards in slots 0 and 4, the analog overview is expected to hold 8
            // child pages.
            Assert.Equal(8, inputs.OfType<AnalogInputsOverviewVM>().Single().ChildPages.Count);
        }

        [Fact]
        public void OnlyAnUnusedCustomUnitCanBeDeleted()
        {
            var config = new Configuration(Cards);
            // AddCustomUnit returns the slot number of the new unit; that number is later combined
            // with the CUSTOM pick mask to refer to it.
            int used = config.MyUnitConfig.AddCustomUnit(new CustomUnit { tag = "gal", type = Units.Type.VOLUME, base_pick = 1, factor = 2 });
            int unused = config.MyUnitConfig.AddCustomUnit(new CustomUnit { tag = "rod", type = Units.Type.DISTANCE, base_pick = 1, factor = 5 });
            // A new channel shares the static "no units" object, so it gets units of its own.
            var channel = new Channel(0) { units = new Units(Units.Type.VOLUME, used | (int)Units.Pick_Masks.CUSTOM) };
            config.SetChannel(channel, 0);
            var vm = new ConfigurationVM(config);
            var page = Page<CustomUnitSettingsVM>(vm);

            // Sorted by type: DISTANCE comes before VOLUME.
            Assert.Equal(new[] { "rod", "gal" }, page.CustomUnitVMs.Select(u => u.Name));
            // Both the selected unit and its index are set, as the view does; "gal" is in use by
            // channel 0.
            page.SelectedCustomUnit = page.CustomUnitVMs[1];
            page.SelectedIndex = 1;
            Assert.False(page.CanDeleteCustomUnit);
            // Calling delete while CanDeleteCustomUnit is false leaves the unit in its slot, as
            // the next assertion checks.
            page.DeleteCustomUnit();
            Assert.NotNull(config.MyUnitConfig.custom_units[used]);

            page.SelectedCustomUnit = page.CustomUnitVMs[0];
            page.SelectedIndex = 0;
            Assert.True(page.CanDeleteCustomUnit);
            page.DeleteCustomUnit();

            Assert.Null(config.MyUnitConfig.custom_units[unused]);
            Assert.Equal(new[] { "gal" }, page.CustomUnitVMs.Select(u => u.Name));
            // Each of the first 30 unit slots is read from a freshly reopened copy, and empty
            // slots are dropped, so only "gal" is expected to remain in the saved data.
            Assert.Equal(new[] { "gal" }, Enumerable.Range(0, 30).Select(i => Reopened(vm).MyUnitConfig.custom_units[i]?.tag).Where(t => t != null));
        }
    }
}
