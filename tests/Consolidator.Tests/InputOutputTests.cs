/*
 * Input and output pages: edits made through each page reach the saved file data, Modbus inputs
 * and outputs are added and deleted through ConfigurationVM, and a card change rebuilds the groups.
 */
using System.Collections.Generic;
using System.Linq;
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.ViewModels;
using Consolidator.ViewModels.Inputs;
using Consolidator.ViewModels.Outputs;
using Xunit;
using static Consolidator.Core.SystemBuild;

namespace Consolidator.Tests
{
    public class InputOutputTests
    {
        /// <summary>
        /// xUnit builds a new instance of the test class for each test, so every test starts from
        /// its own ConfigurationVM with no edits carried over from another test.
        /// </summary>
        readonly ConfigurationVM vm = new ConfigurationVM(ConfigurationTests.Cards, false);

        // The group of the given type under "Inputs" or "Outputs", as the navigation tree holds it.
        T Group<T>() where T : NavPageView
        {
            // Single throws unless exactly one group of type T sits under the two top pages, so a
            // test fails at once if a card change leaves a group missing or doubled.
            return vm.Pages.Where(p => p.NavMenuName == "Inputs" || p.NavMenuName == "Outputs")
                .SelectMany(p => p.ChildPages).OfType<T>().Single();
        }

        /// <summary>
        /// Returns the i-th settings page of type T across all groups, in tree order. In these
        /// tests that position is the number passed to the matching Get call on the reopened
        /// configuration, as in Page&lt;AnalogInputSettingsVM&gt;(1) and GetAnalogIn(1).
        /// </summary>
        T Page<T>(int i) where T : NavPageView
        {
            return vm.Pages.Where(p => p.NavMenuName == "Inputs" || p.NavMenuName == "Outputs")
                .SelectMany(p => p.ChildPages).SelectMany(g => g.ChildPages).OfType<T>().ElementAt(i);
        }

        // The configuration as it opens again from its saved file data.
        Configuration Reopened()
        {
            // The asserts read from a configuration rebuilt from the saved bytes, so they check
            // what the save round trip keeps rather than the live objects the pages edited.
            return new Configuration(vm.Config.GetFileData());
        }

        [Fact]
        public void AnalogInputEditIsSaved()
        {
            // Each setter below is expected to write straight into the configuration, with no
            // separate save step before Reopened.
            var page = Page<AnalogInputSettingsVM>(1);
            page.DisplayTag = "Tank";
            page.Filter = AnalogIn.FilterType.IIR16;
            // The saved field is in tenths of a second. 2.35 s is 23.5 tenths, and the assert
            // expects 23, so the half tenth is dropped rather than rounded.
            page.FilterBypass = 2.35m;
            // Saved as 3.856, so digits past the third decimal are dropped: rounding would give
            // 3.857.
            page.BreakBelowCurrent = 3.8567m;
            // Disabling the channel is expected to show up as Power_On false in the saved block.
            page.DisableInputChannel = true;
            page.GlitchFilter = true;

            AnalogIn a = Reopened().GetAnalogIn(1);
            // The menu name carries the one-based number, so channel 1 reads "AI-2.", followed by
            // the tag.
            Assert.Equal("AI-2. Tank", page.NavMenuName);
            Assert.Equal(("Tank", (int)AnalogIn.FilterType.IIR16, 23u, 3.856f, false, true),
                (a.tag, a.filter_type, a.filter_bypass_dsec, a.break_below, a.Power_On, a.glitch_filter));
        }

        [Fact]
        public void PulseInputEditIsSavedWithGatesKeptApart()
        {
            var page = Page<PulseInputSettingsVM>(0);
            page.PulseInputType = PulseIn.InputType.ReedSwitch;
            page.LowSpeed = true;
            page.ActiveLow = false;
            // The page keeps the low gate below the high gate. Asking for 150 leaves the low gate
            // at 99 and the high gate at 100.
            page.LowGate = 150;
            Assert.Equal((99, 100), (page.LowGate, page.HighGate));
            // A high gate of 0 is lifted to 2 and the low gate is pulled down to 1, keeping them
            // one apart.
            page.HighGate = 0;
            Assert.Equal((1, 2), (page.LowGate, page.HighGate));

            PulseIn p = Reopened().GetPulseIn(0);
            Assert.Equal(((int)PulseIn.InputType.ReedSwitch, true, false, 1u, 2u),
                (p.my_type, p.filter_5ms, p.active_low, p.low_gate, p.high_gate));
        }

        [Fact]
        public void DigitalInputEditIsSaved()
        {
            var page = Page<DigitalInputSettingsVM>(2);
            page.DisplayTag = "Door";
            page.ActiveLow = false;

            DigitalIn d = Reopened().GetDigitalIn(2);
            Assert.Equal(("Door", false), (d.tag, d.active_low));
        }

        [Fact]
        public void AnalogOutputEditIsSaved()
        {
            var page = Page<AnalogOutputSettingsVM>(4);
            page.ScaleIn_1 = 10;
            page.ScaleIn_2 = 90;
            page.ScaleOut_1 = 4;
            page.ScaleOut_2 = 20;
            page.EnableSlewRate = true;
            page.SlewRateOption = 3;
            // The second option of -1 is expected to leave the saved slew rate at 3 rather than
            // overwrite it.
            page.SlewRateOption = -1;
            page.EnableMaximum = true;
            page.Maximum = 18;
            page.BreakOutput = 3.5f;

            AnalogOut o = Reopened().GetAnalogOut(4);
            Assert.Equal((10f, 90f, 4f, 20f, true, 3, true, 18f, 3.5f),
                (o.scale_in[0], o.scale_in[1], o.scale_out[0], o.scale_out[1], o.slew_rate_enable, o.slew_rate,
                 o.maximum_enable, o.maximum, o.break_output));
        }

        [Fact]
        public void RelayPointsAddEditAndRemoveAreSaved()
        {
            var page = Page<RelayOutputSettingsVM>(1);
            // With nothing selected, InsertItem places the pair at the given position. Relay 1
            // starts with one pair, so the first call appends at index 1 and the second puts 90/85
            // at index 1.
            page.SelectedIndex = -1;
            page.InsertItem(page.Items.Count, 60, 50);
            page.InsertItem(1, 90, 85);
            // Label numbers are redone after each insert, so they stay 1, 2, 3 in list order.
            Assert.Equal(new[] { 1, 2, 3 }, page.Items.Select(i => i.LabelIndex));

            page.SelectedIndex = 2;
            // Changes the pair at index 2, which is the 60/50 pair appended first.
            page.UpdateItem(65, 55);
            page.SelectedIndex = 0;
            // Deleting the first pair leaves 90/85 and 65/55. The saved set and reset arrays keep
            // the same order, and the labels are redone as 1 and 2.
            page.DeleteItemCommand.Execute(null);
            // 2.57 s is 25.7 tenths, and the assert expects 25, so the fraction is dropped.
            page.PulseOnTime = 2.57m;
            page.EnableFailSafe = true;

            RelayOut r = Reopened().GetRelayOut(1);
            Assert.Equal(new[] { 90f, 65f }, r.set_pt);
            Assert.Equal(new[] { 85f, 55f }, r.reset_pt);
            Assert.Equal((25u, true), (r.pulse_output_on_dsec, r.is_fail_safe));
            Assert.Equal(new[] { (1, 90f, 85f), (2, 65f, 55f) }, page.Items.Select(i => (i.LabelIndex, i.SetPoint, i.ResetPoint)));
        }

        [Fact]
        public void RelayKeepsItsLastPointAndMovesPointsInStep()
        {
            var page = Page<RelayOutputSettingsVM>(0);
            page.SelectedIndex = 0;
            // Relay 0 holds a single pair, and deleting it is expected to be refused, so one pair
            // always remains.
            page.DeleteItemCommand.Execute(null);
            Assert.Single(page.Items);

            page.InsertItem(1, 90, 85);
            page.SelectedIndex = 1;
            // Moving the 90/85 pair up also moves its reset point, as the arrays below show, and
            // the selection follows it to index 0.
            page.MoveUpCommand.Execute(null);

            RelayOut r = Reopened().GetRelayOut(0);
            Assert.Equal(new[] { 90f, 80f }, r.set_pt);
            Assert.Equal(new[] { 85f, 70f }, r.reset_pt);
            Assert.Equal(0, page.SelectedIndex);

            // Adding stops at the eight pairs the block holds, and all of them read back.
            while (page.CanAddItem)
                page.InsertItem(page.Items.Count, 100, 95);
            // After the two pairs already there, six 95s fill the block to eight pairs.
            Assert.Equal(Enumerable.Repeat(95f, 6), Reopened().GetRelayOut(0).reset_pt.Skip(2));
        }

        [Fact]
        public void RelayInputOfAnotherKindResetsThePointsItShows()
        {
            var page = Page<RelayOutputSettingsVM>(1);
            page.InsertItem(1, 90, 85);
            page.SelectedIndex = 1;
            page.EnableFailSafe = true;
            var raised = new List<string>();
            // Records every property name the page raises from here on, so the input change below
            // can be checked for refreshing the fields it shows.
            page.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            // The channel must exist in the configuration before the page can take it as its
            // input.
            vm.Config.SetChannel(new Channel(0), 0);

            page.SetInputSource(new SourceID(Source.Channel, 0));
            // After the input change, this delete leaves one pair of 80/70. The saved set points
            // hold only that value.
            page.DeleteItemCommand.Execute(null);

            Assert.Equal(new[] { (1, 80f, 70f) }, page.Items.Select(i => (i.LabelIndex, i.SetPoint, i.ResetPoint)));
            Assert.Equal(new[] { 80f }, Reopened().GetRelayOut(1).set_pt);
            // xUnit's Subset checks that the second set lies within the first, so each listed name
            // must have been raised at least once.
            Assert.Subset(raised.ToHashSet(), new HashSet<string> { "SetPoint", "ResetPoint", "BreakOption", "EnableFailSafe",
                "EnablePulseOutput", "PulseOnTime", "PulseOffTime", "InputUnitText" });
        }

        [Fact]
        public void DigitalOutputEditIsSaved()
        {
            var page = Page<DigitalOutputSettingsVM>(3);
            page.DisplayTag = "Pump";
            page.BreakOption = 1;
            // Inverting the output is expected to be saved as fail_safe true.
            page.InvertOutput = true;

            DigitalOut d = Reopened().GetDigitalOut(3);
            Assert.Equal(("Pump", 1, true), (d.tag, d.break_option, d.fail_safe));
        }

        [Fact]
        public void ModbusInputsAreAddedCopiedAndDeleted()
        {
            // A draft page that is not yet in the tree. Index 0 and a null source give a fresh
            // input, and choosing number 4 moves it to slot 4.
            var draft = new ModbusInputSettingsVM(vm, 0, null);
            draft.SelectedNumber = 4;
            draft.DisplayTag = "Level";
            draft.Data = ModbusIn.DataType.BIT;
            // Hands the draft to the configuration as the dialog would, which adds its page under
            // the Modbus inputs group.
            vm.OnNewModbusIn(draft.modbusIn, draft.Index, true);

            var page = Assert.IsType<ModbusInputSettingsVM>(Assert.Single(Group<ModbusInputsOverviewVM>().ChildPages));
            // The copy is made from the existing input at the next number, 5. The reopened data
            // shows that it keeps the tag and type.
            var copy = new ModbusInputSettingsVM(vm, page.Index + 1, page.modbusIn);
            vm.OnNewModbusIn(copy.modbusIn, copy.Index);
            // Adding the copy selects its page.
            Assert.Equal(5, ((ModbusInputSettingsVM)vm.SelectedPage).Index);

            ModbusIn m = Reopened().GetModbusIn(5);
            // The BIT data type is expected to save with no decimals and logic units.
            Assert.Equal(("Level", (int)ModbusIn.DataType.BIT, 0, Units.Type.LOGIC), (m.tag, m.data_type, m.decimals, m.units.type));

            vm.OnDeleteModbusIn(5, 0);
            // Deleting number 5 moves the selection to the group's remaining first page, the one
            // for number 4.
            Assert.Same(Group<ModbusInputsOverviewVM>().ChildPages[0], vm.SelectedPage);
            vm.OnDeleteModbusIn(4, 0, true);
            Assert.Empty(Reopened().GetModbusIn_Used());
            // Once the last input is gone, nothing is marked used and the selection falls back to
            // the group overview.
            Assert.Same(Group<ModbusInputsOverviewVM>(), vm.SelectedPage);
        }

        [Fact]
        public void ModbusOutputsAreAddedCopiedAndDeleted()
        {
            var draft = new ModbusOutputSettingsVM(vm, 0, null);
            draft.SelectedNumber = 2;
            draft.DisplayTag = "Out";
            draft.DataType = 0;
            vm.OnNewModbusOut(draft.modbusOut, draft.Index, true);

            var page = Assert.IsType<ModbusOutputSettingsVM>(Assert.Single(Group<ModbusOutputsOverviewVM>().ChildPages));
            var copy = new ModbusOutputSettingsVM(vm, page.Index + 1, page.modbusOut);
            // The copy takes number 3, which is why GetModbusOut(3) reads it back below.
            vm.OnNewModbusOut(copy.modbusOut, copy.Index, false);

            ModbusOut m = Reopened().GetModbusOut(3);
            Assert.Equal(("Out", 0, 0), (m.tag, m.data_type, m.decimals));
            // Data type 0 leaves the copy with decimals switched off.
            Assert.False(copy.EnableDecimals);

            vm.OnDeleteModbusOut(3, 0, false);
            vm.OnDeleteModbusOut(2, 0, true);
            Assert.Empty(Reopened().GetModbusOut_Used());
            Assert.Empty(Group<ModbusOutputsOverviewVM>().ChildPages);
        }

        [Fact]
        public void CardChangeShowsTheNewCardsOutputs()
        {
            // The slot card is replaced in the system build only. The view model's groups change
            // only when CardChangeCommand runs.
            vm.Config.GetSystemBuild().ReplaceSlotCard(2, Card.NewCard(Card.Type.RelayOut, 2));
            vm.CardChangeCommand.Execute(null);

            Assert.Empty(Group<AnalogOutputsOverviewVM>().ChildPages);
            // The relay card in slot 2 brings ten relay pages, and the analog output pages of the
            // earlier card are gone.
            Assert.Equal(10, Group<RelayOutputsOverviewVM>().ChildPages.Count);
            var page = Page<RelayOutputSettingsVM>(0);
            // Slot index 2 appears as 3 in the page title.
            Assert.Equal("3a : Relay Output", page.PageTitleName);
            // An edit on a rebuilt page reaches relay 0 in the saved data, so the new pages are
            // tied to the new card.
            page.DisplayTag = "New";
            Assert.Equal("New", Reopened().GetRelayOut(0).tag);
        }
    }
}
