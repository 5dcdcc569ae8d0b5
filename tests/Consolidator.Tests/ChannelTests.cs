/*
 * Checks that channel pages built through ConfigurationVM stay in step with the Configuration
 * beneath them. A channel added or copied through the view models must reach the configuration and
 * its file data, every Math function must get an editor, and the list editors must keep their rows
 * and the function's lists together. The source, unit and user-function dialog view models are
 * driven directly, by setting their selected indexes and running their commands, with no window
 * shown. Each test builds its own ConfigurationVM on Cards, so no state passes from one test to
 * another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Consolidator.Core;
using Consolidator.ViewModels;
using Consolidator.ViewModels.Channels;
using Consolidator.ViewModels.Channels.Functions;
using Xunit;
using static Consolidator.Core.SystemBuild;
using Math = Consolidator.Core.Math;

namespace Consolidator.Tests
{
    public class ChannelTests
    {
        /// <summary>
        /// Seven slots: a pulse-input card in slot 0, an analog-input card in slot 1, the rest
        /// empty.
        /// </summary>
        static readonly List<Card.Type> Cards = new List<Card.Type>
        {
            Card.Type.PulseIn, Card.Type.AnalogIn, Card.Type.Empty, Card.Type.Empty,
            Card.Type.Empty, Card.Type.Empty, Card.Type.Empty
        };

        // As the overview's New command does after NewChannelDialog: the page built for the slot
        // the dialog picked is handed to ConfigurationVM.
        static ChannelSettingsVM AddChannel(ConfigurationVM vm, int number, Math function = Math.NONE)
        {
            var dialogPage = new ChannelSettingsVM(vm, 0);
            // Setting SelectedNumber must move the page's index as well, since OnNewChannel gets
            // dialogPage.index and the page is then looked up by index == number.
            dialogPage.SelectedNumber = number;
            dialogPage.channel.MyMath = Math_.New(function);
            vm.OnNewChannel(dialogPage.channel, dialogPage.index, true);
            // The page returned is the one ConfigurationVM placed under the channels overview, not
            // dialogPage; Single throws if no page, or more than one, has that index.
            return vm.ChannelsOverview.ChildPages.OfType<ChannelSettingsVM>().Single(p => p.index == number);
        }

        [Fact]
        public void AddedChannelKeepsItsTagAndFunctionParametersInTheFileData()
        {
            var vm = new ConfigurationVM(Cards, false);
            var page = AddChannel(vm, 4, Math.KFACTOR);

            page.DisplayTag = "Flow";
            var kfactor = Assert.IsType<MathVM_KFactor>(page.MathFunctionVM);
            kfactor.KFactor = 12.5;
            kfactor.CutoffEnable = true;
            // Decimals is set on the K-factor editor but read back from the channel's own decimals
            // below, so the editor must write it through to the channel.
            kfactor.Decimals = 3;

            // The menu name numbers the slot one above its index: index 4 reads "5.".
            Assert.Equal("5. Flow", page.NavMenuName);
            // The channel is read back after a round trip through GetFileData into a new
            // Configuration, so only what the file data keeps can pass.
            Channel saved = new Configuration(vm.Config.GetFileData()).GetChannel(4);
            Assert.Equal("Flow", saved.tag);
            Assert.Equal(4, saved.ID);
            Assert.Equal(3, saved.decimals);
            var math = Assert.IsType<Math_KFactor>(saved.MyMath);
            Assert.Equal(12.5, math.KFactor);
            Assert.True(math.CutoffEnable);
        }

        [Fact]
        public void CopyTakesTheNextFreeSlotAndDeleteRemovesOnlyTheOriginal()
        {
            var vm = new ConfigurationVM(Cards, false);
            var page = AddChannel(vm, 0);
            page.DisplayTag = "Flow";

            // As ChannelSettingsVM.OnCopyCommand and OnDeleteCommand do after their dialogs.
            var copy = new ChannelSettingsVM(vm, page.index + 1, page.channel);
            // The copy page takes the index before the channel, the reverse of the overload that
            // reopens a page, and holds the copied channel under index 1.
            vm.OnNewChannel(copy.channel, copy.index, false);
            // Deleting slot 0 after the copy must leave the copy in slot 1 untouched, with the
            // copied tag.
            vm.OnDeleteChannel(0);

            Assert.Equal(new List<int> { 1 }, vm.Config.GetChannels_Used());
            Assert.Equal("Flow", vm.Config.GetChannel(1).tag);
            // The copy takes its ID from its new slot, not from the channel it was copied from.
            Assert.Equal(1, vm.Config.GetChannel(1).ID);
            Assert.Equal(1, vm.ChannelsOverview.ChildPages.OfType<ChannelSettingsVM>().Single().index);
        }

        // A channel page opened on any function gets the editor that casts the channel's Math_
        // object; a missing case or a wrong editor throws here.
        [Fact]
        public void EveryFunctionGetsItsEditor()
        {
            var vm = new ConfigurationVM(Cards, false);
            var page = AddChannel(vm, 0);

            // Every value of the Math enum is tried, so a function added to the enum without an
            // editor fails here.
            foreach (Math function in Enum.GetValues(typeof(Math)))
            {
                page.channel.MyMath = Math_.New(function);
                // Reopening a page means building a new page on the existing channel; the editor
                // it gets depends on the channel's MyMath.
                var reopened = new ChannelSettingsVM(vm, page.channel, page.index);
                Assert.NotNull(reopened.MathFunctionVM);
                Assert.Equal(Math_.GetString(function), reopened.FunctionText);
            }
            // Beyond not being null, one function is also checked for its exact editor type.
            page.channel.MyMath = Math_.New(Math.SCALE_LINEAR_MLTPT);
            Assert.IsType<MathVM_ScaleLinearMultiPt>(new ChannelSettingsVM(vm, page.channel, page.index).MathFunctionVM);
        }

        [Fact]
        public void ChangingTheFunctionGivesItsEditorAndResetsSourceAndUnits()
        {
            var vm = new ConfigurationVM(Cards, false);
            var page = AddChannel(vm, 0, Math.SCALE_FACTOR);
            // A source and units are set first so that their reset by ChangeFunction can be seen.
            page.channel.input_source = new SourceID(Source.AnalogIn, 0x20);
            page.channel.units = new Units(Units.Type.VOLUME, 2);
            page.channel.per_units = new Units(Units.Type.TIME, 1);

            page.ChangeFunction(Math.AVERAGE);

            Assert.IsType<MathVM_Average>(page.MathFunctionVM);
            Assert.IsType<Math_Average>(page.channel.MyMath);
            // Neither the old input source nor the old units are carried into the new function.
            Assert.Equal(Source.None, page.channel.input_source.SOURCE);
            Assert.Equal((Units.Type.NONE, Units.Type.NONE), (page.channel.units.type, page.channel.per_units.type));
        }

        [Fact]
        public void MultiPointRowsStayInStepWithThePoints()
        {
            var vm = new ConfigurationVM(Cards, false);
            var page = AddChannel(vm, 0);
            // The two points are appended to whatever a new Math_LinearMltpt already holds, so the
            // expected lists also contain a 4 / 0 point that is not added here.
            var points = new Math_LinearMltpt();
            points.Input.AddRange(new[] { 30.0, 40.0 });
            points.Output.AddRange(new[] { 150.0, 200.0 });
            page.channel.MyMath = points;
            // The editor works on the same lists as points, so its commands change points
            // directly, and the asserts read them from points.
            var editor = (MathVM_ScaleLinearMultiPt)new ChannelSettingsVM(vm, page.channel, page.index).MathFunctionVM;

            editor.SelectedIndex = 1;
            editor.DeleteItemCommand.Execute(null);
            editor.MoveUpCommand.Execute(null);
            // With Decimals at 1, an output of 150 is shown as "150.0".
            editor.Decimals = 1;

            Assert.Equal(new List<double> { 30, 4, 40 }, points.Input);
            Assert.Equal(new List<double> { 150, 0, 200 }, points.Output);
            Assert.Equal(points.Input, editor.Items.Select(i => i.Input));
            // Row labels count from 1 and are renumbered after each change, as the four labels
            // after the insert show.
            Assert.Equal(new[] { "1.", "2.", "3." }, editor.Items.Select(i => i.LabelIndex));
            Assert.Equal("150.0", editor.Items[0].OutputString);
            // The selection follows the moved row up to row 0, the top, so CanMoveUp turns false.
            Assert.Equal(0, editor.SelectedIndex);
            Assert.False(editor.CanMoveUp);

            // As AddNewItem and EditItem do after MultiPointItemDialog: a point after row 0, edited.
            editor.InsertItem(0, 35, 175);
            // UpdateItem takes no row, so it edits the selected one; 36 lands in second place, so
            // InsertItem must have selected the new row 1.
            editor.UpdateItem(36, 180);
            Assert.Equal(new List<double> { 30, 36, 4, 40 }, points.Input);
            Assert.Equal(new List<double> { 150, 180, 0, 200 }, points.Output);
            Assert.Equal(new[] { "1.", "2.", "3.", "4." }, editor.Items.Select(i => i.LabelIndex));
        }

        // The editors that keep a list of sources offer Move Down only for a selected row with one below.
        [Fact]
        public void SourceListsMoveDownOnlyFromASelectedRow()
        {
            var vm = new ConfigurationVM(Cards, false);
            var page = AddChannel(vm, 0);
            var weighted = new Math_WAverage();
            weighted.weights.AddRange(new[] { 1.0, 2.0 });
            // The five functions that keep a list of sources are tried in turn, each with channel
            // 1 and channel 2 as sources.
            foreach (Math_ math in new Math_[] { new Math_Sum(), new Math_Average(), weighted, new Math_Greatest(), new Math_Least() })
            {
                // dynamic reaches SourceIDs and the editor's members by name, because each
                // function and each editor is a type of its own.
                dynamic list = math;
                list.SourceIDs.AddRange(new[] { new SourceID(Source.Channel, 1), new SourceID(Source.Channel, 2) });
                page.channel.MyMath = math;
                dynamic editor = new ChannelSettingsVM(vm, page.channel, page.index).MathFunctionVM;

                editor.SelectedIndex = -1;
                // With no row selected, Move Down is not offered; the function's Type names the
                // failing case in the message.
                Assert.False(editor.CanMoveDown, math.Type.ToString());
                editor.SelectedIndex = 0;
                editor.MoveDownCommand.Execute(null);
                // Moving row 0 down swaps the two sources, giving IDs 2 then 1; the selection
                // follows to the last row, where Move Down is no longer offered.
                Assert.Equal(new byte[] { 2, 1 }, ((List<SourceID>)list.SourceIDs).Select(s => s.ID));
                Assert.False(editor.CanMoveDown);
            }
        }

        // Input B of a difference is offered with the units of input A and without the channel
        // itself, as MathVM_Diff hands them to the source dialog.
        [Fact]
        public void SecondInputOffersOnlySourcesWithTheUnitsOfTheFirst()
        {
            var vm = new ConfigurationVM(Cards, false);
            Configuration cfg = vm.Config;
            // Channels 0 and 2 share VOLUME units with different picks, channel 1 has TEMPERATURE,
            // and channel 3 is the difference itself.
            cfg.SetChannel(new Channel(0) { units = new Units(Units.Type.VOLUME, 0) }, 0);
            cfg.SetChannel(new Channel(1) { units = new Units(Units.Type.TEMPERATURE, 0) }, 1);
            cfg.SetChannel(new Channel(2) { units = new Units(Units.Type.VOLUME, 1) }, 2);
            var diff = new Channel(3) { units = new Units(Units.Type.VOLUME, 0), MyMath = Math_.New(Math.DIFF) };
            cfg.SetChannel(diff, 3);
            SourceID a = new SourceID(Source.Channel, 0);

            // The dialog gets input A's unit and per-unit types as the allowed lists, and the
            // difference's own source as the one to leave out.
            var dialog = new SourceSelectionDialogVM(cfg, null, null, new SourceID(),
                new[] { cfg.GetSourceID_Units(a).type }, new[] { cfg.GetSourceID_PerUnits(a).type },
                new[] { new SourceID(Source.Channel, diff.ID) });
            dialog.LHS_SelectedIndex = Array.IndexOf(Src.Sources(), Source.Channel);
            // Right-hand row 1 is channel 2, because channels 1 and 3 are not offered; only the
            // unit type is matched, not its pick.
            dialog.RHS_SelectedIndex = 1;
            dialog.Clicked_Ok();

            Assert.Equal(new[] { cfg.GetSourceItem_Text(Source.Channel, 0), cfg.GetSourceItem_Text(Source.Channel, 2) }, dialog.RightListBox);
            Assert.Equal(Source.Channel, dialog.sourceID.SOURCE);
            Assert.Equal(2, dialog.sourceID.ID);
        }

        // The units dialog a channel opens: LOGIC units take LOGIC per-units and give them up
        // again, and a custom unit is kept as type NONE with its custom pick.
        [Fact]
        public void UnitsDialogKeepsUnitsAndPerUnitsInStep()
        {
            var cfg = new ConfigurationVM(Cards, false).Config;
            var types = Units.TypesList();
            // The dialog starts from VOLUME per TIME.
            var dialog = new UnitSelectionDialogVM(cfg, new Units(Units.Type.VOLUME, 1), new Units(Units.Type.TIME, 1));

            // Choosing LOGIC units also sets the per-units to LOGIC with pick 0.
            dialog.LHS_SelectedIndex = types.IndexOf(Units.Type.LOGIC);
            Assert.Equal((Units.Type.LOGIC, 0), (dialog.sel_per_units.type, dialog.sel_per_units.pick));
            // Leaving LOGIC for VOLUME drops the per-units to NONE, not back to TIME.
            dialog.LHS_SelectedIndex = types.IndexOf(Units.Type.VOLUME);
            Assert.Equal(Units.Type.NONE, dialog.sel_per_units.type);

            // With no custom units, CUSTOM shows only its No Selection line.
            dialog.LHS_SelectedIndex = types.IndexOf(Units.Type.CUSTOM);
            dialog.RHS_SelectedIndex = 0;
            Assert.Equal((Units.Type.NONE, 0), (dialog.sel_units.type, dialog.sel_units.pick));

            // A new dialog is built on the configuration, which now holds two custom units.
            cfg.MyUnitConfig.AddCustomUnit(new CustomUnit { tag = "bbl" });
            int drum = cfg.MyUnitConfig.AddCustomUnit(new CustomUnit { tag = "drum" });
            dialog = new UnitSelectionDialogVM(cfg, new Units(Units.Type.VOLUME, 1), new Units());
            dialog.LHS_SelectedIndex = types.IndexOf(Units.Type.CUSTOM);
            dialog.RHS_SelectedIndex = 1;
            // Switching to the per-units side and back must keep the custom pick made on the units
            // side.
            dialog.ClickedRightLabel.Execute(null);
            dialog.ClickedLeftLabel.Execute(null);
            // A custom pick is kept as type NONE, with the custom unit's number ORed with 128 as
            // its pick, and the caption shows its tag.
            Assert.Equal((Units.Type.NONE, drum | 128), (dialog.sel_units.type, dialog.sel_units.pick));
            Assert.Equal("drum", dialog.txt_units);
        }

        [Fact]
        public void UserFunctionDialogBuildsTheFunctionFromGroupFunctionAndTarget()
        {
            var vm = new ConfigurationVM(Cards, false);
            vm.Config.SetTimer(new Timer(2), 2);
            // The timer group's key in Groups is GRP_0 plus Group.TIMER; plain functions such as
            // BUTTON are keyed by their Func value in the same dictionary.
            int timers = UserFunction.GRP_0 + (int)UserFunction.Group.TIMER;

            // An existing TIMER_STOP on timer 2 opens with the timer group and target 2 already
            // selected.
            var kept = new UserFunctionDialogVM(vm.Config, new UserFunction((int)UserFunction.Func.TIMER_STOP, 2), true, true);
            Assert.Equal(timers, kept.SelectedGroup);
            Assert.Equal(2, kept.SelectedTarget);

            var dialog = new UserFunctionDialogVM(vm.Config, new UserFunction(), true, true);
            Assert.Contains(timers, dialog.Groups.Keys);
            Assert.Contains((int)UserFunction.Func.BUTTON, dialog.Groups.Keys);
            dialog.SelectedGroup = timers;
            dialog.SelectedFunction = (int)UserFunction.Func.TIMER_RESET;

            // Only timer 2 exists, so the targets are 255, listed first, and 2; 255 is shown as
            // "All" and is stored in ext.
            Assert.Equal(new[] { 255, 2 }, dialog.Targets.Keys);
            dialog.SelectedTarget = 255;
            Assert.Equal("Reset - All", dialog.FullText);
            Assert.Equal(UserFunction.Func.TIMER_RESET, dialog.user_function.func);
            Assert.Equal(255, dialog.user_function.ext);
        }
    }
}
