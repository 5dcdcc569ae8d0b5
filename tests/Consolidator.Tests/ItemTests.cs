/*
 * Totals, timers, alarms and screens as their pages handle them: each page is built, edited and
 * handed to ConfigurationVM as the program does after its dialogs, then read back from the
 * configuration's file data.
 */
using System.Linq;
using Consolidator.Core;
using Consolidator.ViewModels;
using Consolidator.ViewModels.Alarms;
using Consolidator.ViewModels.Screens;
using Consolidator.ViewModels.Timers;
using Consolidator.ViewModels.Totals;
using Xunit;
using static Consolidator.Core.Configuration.FileData;

namespace Consolidator.Tests
{
    public class ItemTests
    {
        static ConfigurationVM NewConfig()
        {
            // Every slot is empty, so only the items these tests add appear in the configuration.
            var vm = new ConfigurationVM(Enumerable.Repeat(SystemBuild.Card.Type.Empty, SystemBuild.SlotCount).ToList());
            // Tags A, B and C on channels 0 to 2 give the source names "1. A", "2. B" and "3. C"
            // that the asserts read. The shown number is the channel number plus one.
            vm.Config.SetChannel(new Channel(0) { tag = "A" }, 0);
            vm.Config.SetChannel(new Channel(1) { tag = "B" }, 1);
            vm.Config.SetChannel(new Channel(2) { tag = "C" }, 2);
            return vm;
        }

        static byte[] Saved(ConfigurationVM vm, Item kind, int id)
        {
            // Finds the saved bytes of one item by kind and number. Single throws if the item was
            // never saved or appears twice.
            return vm.Config.GetFileData().itemList.Single(i => i.Item1 == kind && i.Item2 == id).Item3;
        }

        [Fact]
        public void TotalIsAddedAndEdited()
        {
            var vm = NewConfig();
            var added = new TotalSettingsVM(vm);
            // Choosing number 4 sets the index the total is added under. The menu name shows it as
            // T5.
            added.SelectedNumber = 4;
            added.DisplayTag = "Flow";
            vm.OnNewTotal(added.total, added.index, true);

            // Adding selects the new item's page, and that page's setters write into the
            // configuration from then on.
            var page = (TotalSettingsVM)vm.SelectedPage;
            Assert.Equal("T5. Flow", page.NavMenuName);
            page.Decimals = 2;
            page.PresetEnable = true;
            page.PresetValue = 250;
            page.NonResettable = true;

            var saved = new Total(4, Saved(vm, Item.Total, 4));
            Assert.Equal(("Flow", 2, true, 250.0, true),
                (saved.tag, saved.decimals, saved.preset_enable, saved.preset_value, saved.non_resettable));
        }

        [Fact]
        public void TimerIsAddedAndEdited()
        {
            var vm = NewConfig();
            var added = new TimerSettingsVM(vm);
            added.DisplayTag = "Run";
            vm.OnNewTimer(added.timer, added.index, true);

            var page = (TimerSettingsVM)vm.SelectedPage;
            page.PowerUp = TimerSettingsVM.PowerUpType.ResetAndStart;
            page.StartOption = TimerSettingsVM.RSSType.Rising;
            page.StartSetPoint = 3;
            page.Decimals = 2;
            page.EnableCountDown = true;
            // 5400 seconds is 90 minutes, shown as 01:30:00.
            page.CountDownTime = 5400;   // what the time dialog hands back
            Assert.Equal("01:30:00", page.CountDownTimeString);
            // A rising start option is expected to enable the start set point field.
            Assert.True(page.StartSPEnabled);

            var saved = new Timer(0, Saved(vm, Item.Timer, 0));
            // The saved block holds the power-up choice as 2 and the start option as 1, and the
            // count-down time lands in preset_value.
            Assert.Equal(("Run", 2, 1, 3f, 2, true, 5400f),
                (saved.tag, saved.power_up_option, saved.start_option, saved.setpt_start, saved.decimals, saved.count_down, saved.preset_value));
        }

        [Fact]
        public void MultiSourceAlarmKeepsItsSourceListInStep()
        {
            var vm = NewConfig();
            var added = new AlarmSettingsVM(vm);
            vm.OnNewAlarm(added.alarm, added.index, true);
            var page = (AlarmSettingsVM)vm.SelectedPage;
            page.AlarmTypeSelection = Alarm.Type.MULTISOURCE;
            // Choosing multisource shows the input box, hides the single input and is expected to
            // leave the list disabled.
            Assert.True(page.InputBoxVisible && !page.SingleInputVisible && !page.IsListEnabled);
            var a = new SourceID(Source.Channel, 0);
            var b = new SourceID(Source.Channel, 1);
            var c = new SourceID(Source.Channel, 2);

            page.InsertSource(a);                                 // replaces the None row
            page.InsertSource(c);                                 // goes below the selection
            page.SelectedSourceIndex = 0;
            page.InsertSource(b);                                 // A B C, B selected
            page.MoveSourceDown();                                // A C B
            page.SelectedSourceIndex = 1;
            page.MoveSourceUp();                                  // C A B, C selected
            page.NotSource();                                     // not C
            page.SelectedSourceIndex = 2;
            page.RemoveSource();                                  // not C, A

            Assert.Equal(new[] { "3. C", "1. A" }, page.SourceList.Select(r => r.SourceText));
            Assert.Equal(new[] { true, false }, page.SourceList.Select(r => r.Not));
            // The saved source list keeps the page's order and the not flag of each row.
            var saved = new Alarm(0, Saved(vm, Item.Alarm, 0));
            Assert.Equal(Alarm.Type.MULTISOURCE, saved.alarm_type);
            Assert.Equal(new[] { (Source.Channel, (byte)2, true), (Source.Channel, (byte)0, false) },
                saved.sources.Select(s => (s.Item1.SOURCE, s.Item1.ID, s.Item2)));
        }

        [Fact]
        public void AlarmTimesAreKeptByItsType()
        {
            var vm = NewConfig();
            var page = new AlarmSettingsVM(vm);
            // The interval type shows the interval field and is expected to hide the
            // auto-acknowledge side and the set and reset points.
            page.AlarmTypeSelection = Alarm.Type.TIME_INTERVAL;
            Assert.True(page.IsInterval && page.HideSideAutoAck && !page.SetResetPtVisible);
            page.IntervalSeconds = 3725;                           // what the time dialog hands back
            // 3725 seconds is one hour, two minutes and five seconds.
            Assert.Equal("01:02:05", page.IntervalSecondsString);
            // The page was edited before it was added, and adding saves what the draft holds.
            vm.OnNewAlarm(page.alarm, page.index, true);
            Assert.Equal(3725u, new Alarm(0, Saved(vm, Item.Alarm, 0)).interval_seconds);

            page = (AlarmSettingsVM)vm.SelectedPage;
            page.AlarmTypeSelection = Alarm.Type.DAY_TIME;
            page.Day = 8;
            page.TimeButtonPressedCommand.Execute("2");           // hour down from 0 wraps to 23
            page.TimeButtonPressedCommand.Execute("4");           // minute down from 0 wraps to 59
            page.TimeButtonPressedCommand.Execute("3");           // and up again wraps to 0
            var saved = new Alarm(0, Saved(vm, Item.Alarm, 0));
            // The wraps traced in the comments above give hour 23 and minute 0 in the saved block.
            Assert.Equal((Alarm.Type.DAY_TIME, 8, 23, 0), (saved.alarm_type, saved.set_day, saved.set_hour, saved.set_minute));
        }

        [Fact]
        public void AlarmCopyTakesAFreeNumberAndItsOwnSourceList()
        {
            var vm = NewConfig();
            var page = new AlarmSettingsVM(vm);
            page.AlarmTypeSelection = Alarm.Type.MULTISOURCE;
            page.InsertSource(new SourceID(Source.Channel, 0));
            page.InsertSource(new SourceID(Source.Channel, 1));
            vm.OnNewAlarm(page.alarm, page.index, true);

            var original = (AlarmSettingsVM)vm.SelectedPage;
            // The copy is built from the original's alarm at the next number, 1.
            var copy = new AlarmSettingsVM(vm, original.index + 1, original.alarm);
            vm.OnNewAlarm(copy.alarm, copy.index, false);
            var copied = (AlarmSettingsVM)vm.SelectedPage;
            // Removing a source from the copy is expected to leave the original's two sources in
            // place, so the two lists are not shared.
            copied.RemoveSource();

            Assert.Equal(1, copied.index);
            Assert.Equal(2, new Alarm(0, Saved(vm, Item.Alarm, 0)).sources.Count);
            Assert.Single(new Alarm(1, Saved(vm, Item.Alarm, 1)).sources);
        }

        [Fact]
        public void ScreenIsAddedMovedAndEdited()
        {
            var vm = NewConfig();
            var main = new ScreenSettingsVM(vm);
            main.DisplayTag = "Main";
            vm.OnNewScreen(main, main.index, true);
            var tanks = new ScreenSettingsVM(vm);
            tanks.DisplayTag = "Tanks";
            // Position 0 puts Tanks ahead of Main, as the title order below shows.
            tanks.ScreenIndex = 0;                                // the new dialog's position
            vm.OnNewScreen(tanks, tanks.index, true);
            Assert.Equal(new[] { "Tanks", "Main" }, vm.Config.MyScreens.Select(s => s.title));

            var page = (ScreenSettingsVM)vm.SelectedPage;
            // A new screen starts with these function key texts.
            Assert.Equal(("Silence Horn", "Scan / Stop"), (page.F1_Text, page.F4_Text));
            page.ShowTitle = false;
            page.DwellTimeSecond = 12;
            page.screen.sources.AddRange(new[] { new SourceID(Source.Channel, 0), new SourceID(Source.Channel, 1), new SourceID(Source.Channel, 2) });
            // The sources were added to the screen behind the page's back, so Initialize is needed
            // to rebuild the list the page shows before it can be edited.
            page.Initialize();
            page.SelectedIndex = 0;
            page.MoveSourceDown();                                // B A C
            page.SelectedIndex = 2;
            page.RemoveSource();                                  // B A
            Assert.Equal(new[] { "2. B", "1. A" }, page.SourceList);
            page.ScreenIndex = 1;                                 // after Main
            // Moving Tanks after Main renumbers its menu name to "2." and also changes the number
            // it is saved under.
            Assert.Equal("2. Tanks", page.NavMenuName);

            // Screen numbers follow position, so after the move Tanks is saved as 1 and Main as 0.
            var saved = new Screen(Saved(vm, Item.Screen, 1));
            Assert.Equal(("Tanks", false, 12), (saved.title, saved.show_title, saved.dwell_time_seconds));
            Assert.Equal(new byte[] { 1, 0 }, saved.sources.Select(s => s.ID));
            Assert.Equal("Main", new Screen(Saved(vm, Item.Screen, 0)).title);
        }

        [Fact]
        public void DeletingOneFreesItsNumberForTheNextAdd()
        {
            var vm = NewConfig();
            // Adds three totals, timers, alarms and screens, which take numbers 0, 1 and 2 in
            // turn.
            for (int i = 0; i < 3; i++)
            {
                var total = new TotalSettingsVM(vm);
                vm.OnNewTotal(total.total, total.index, true);
                var timer = new TimerSettingsVM(vm);
                vm.OnNewTimer(timer.timer, timer.index, true);
                var alarm = new AlarmSettingsVM(vm);
                vm.OnNewAlarm(alarm.alarm, alarm.index, true);
                var screen = new ScreenSettingsVM(vm);
                vm.OnNewScreen(screen, screen.index, true);
            }

            // Number 1 of 0, 1, 2, with the next one shown at its place in the used list.
            vm.OnDeleteTotal(1, 1, false);
            Assert.Equal(2, ((TotalSettingsVM)vm.SelectedPage).index);
            // A new total takes the freed number 1 rather than 3.
            Assert.Equal(1, new TotalSettingsVM(vm).index);
            vm.OnDeleteTimer(1, 1, false);
            Assert.Equal(2, ((TimerSettingsVM)vm.SelectedPage).index);
            Assert.Equal(1, new TimerSettingsVM(vm).index);
            vm.OnDeleteAlarm(1, 1, false);
            Assert.Equal(2, ((AlarmSettingsVM)vm.SelectedPage).index);
            Assert.Equal(1, new AlarmSettingsVM(vm).index);
            // The pattern applies to Item1 only: no total, timer or alarm is left saved under
            // number 1.
            Assert.DoesNotContain(vm.Config.GetFileData().itemList, i => i.Item2 == 1 && i.Item1 is Item.Total or Item.Timer or Item.Alarm);

            // Screens close up instead: the later ones move down a place and a new one goes last.
            vm.OnDeleteScreen(0, 0, false);
            var first = (ScreenSettingsVM)vm.SelectedPage;
            Assert.Equal((0, "1."), (first.index, first.PrefixTag));
            // Three screens less one leaves two, so a new one takes number 2.
            Assert.Equal(2, new ScreenSettingsVM(vm).index);
        }
    }
}
