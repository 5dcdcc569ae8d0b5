/*
 * Tests of the main window's jobs through the view models it binds: a new configuration with and
 * without the default colours, choosing a page, and the debug log.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Consolidator.Core;
using Consolidator.ViewModels;
using Xunit;
using static Consolidator.Core.SystemBuild;

namespace Consolidator.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// Seven empty slots, so the configurations here hold no card items.
        /// </summary>
        static readonly List<Card.Type> Cards = Enumerable.Repeat(Card.Type.Empty, 7).ToList();

        [Fact]
        public void NewConfigurationHasTheDefaultColoursOnlyWithUseDefaults()
        {
            // Passing true fills the colour and alarm colour settings with three default profiles
            // each.
            var vm = new ConfigurationVM(Cards, true);
            Assert.Equal(new[] { "Colors 1", "Colors 2", "Colors 3" }, vm.ColorSettings.ColorProfiles.Select(c => c.Name));
            Assert.Equal(new[] { "Alarm 1", "Alarm 2", "Alarm 3" }, vm.AlarmColorSettings.AlarmColorProfiles.Select(c => c.Name));
            Assert.Equal(3, vm.Config.MyAlarmColorSettings.color_count);

            vm = new ConfigurationVM(Cards, false);
            Assert.Equal(0, vm.Config.MyColorSettings.color_count);
            Assert.Equal(0, vm.Config.MyAlarmColorSettings.color_count);
            // With no colours saved, the profile list shows only a "None" entry.
            Assert.Equal(new[] { "None" }, vm.ColorSettings.ColorProfiles.Select(c => c.Name));
        }

        [Fact]
        public void ChoosingAPageUpdatesTheOverviewFlags()
        {
            var vm = new ConfigurationVM(Cards, false);
            // No page is chosen when the configuration opens.
            Assert.Null(vm.SelectedPage);
            var raised = new List<string>();
            vm.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            vm.SelectedPage = vm.Pages.Single(p => p.NavMenuName == "Channels");
            Assert.True(vm.IsOverview);
            Assert.True(vm.IsNewCmdOverview);
            // The names must be raised in exactly this order, with SelectedPage first.
            Assert.Equal(new[] { "SelectedPage", "IsNewCmdOverview", "IsOverview" }, raised);

            vm.SelectedPage = vm.Pages.Single(p => p.NavMenuName == "Inputs");
            Assert.True(vm.IsOverview);
            // Inputs is an overview, but it has no new command.
            Assert.False(vm.IsNewCmdOverview);

            vm.SelectedPage = vm.GeneralSettings;
            Assert.False(vm.IsOverview);
            Assert.False(vm.IsNewCmdOverview);
        }

        [Fact]
        public void DebugLogWritesTheConfigurationItems()
        {
            var vm = new ConfigurationVM(Cards, true);
            vm.Config.SetChannel(new Channel(3) { tag = "Flow" }, 3);
            var log = new StringWriter();
            var listener = new TextWriterTraceListener(log);
            // Trace listeners are global, so this one is removed right after the call. Flush
            // pushes any buffered text into the writer before it is read.
            Trace.Listeners.Add(listener);
            vm.DebugLog();
            Trace.Listeners.Remove(listener);
            listener.Flush();

            // Splitting on '\n' may leave a '\r' at each line end, which the StartsWith checks
            // ignore.
            string[] lines = log.ToString().Split('\n');
            Assert.Contains(lines, l => l.StartsWith("Channel 3 ["));
            Assert.Contains(lines, l => l.StartsWith("Colors 0 ["));
        }
    }
}
