/*
 * Builds configurations through ConfigurationVM and checks two things: the chosen cards reach the
 * system build and the navigation pages, and a configuration saved to a file and loaded again
 * gives the same items. Saving goes through GetFileData and FileData.Save, and opening goes
 * through FileData.Load and the Configuration constructor. Lines turns a configuration's item list
 * into text so that two configurations can be compared item by item.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Consolidator.Core;
using Consolidator.ViewModels;
using Consolidator.ViewModels.Inputs;
using Consolidator.ViewModels.Outputs;
using Xunit;
using static Consolidator.Core.SystemBuild;

namespace Consolidator.Tests
{
    public class ConfigurationTests
    {
        // One card of each kind, in the first four slots; the other test classes use it too.
        internal static readonly List<Card.Type> Cards = new List<Card.Type>
        {
            Card.Type.PulseIn, Card.Type.AnalogIn, Card.Type.AnalogOut, Card.Type.RelayOut,
            Card.Type.Empty, Card.Type.Empty, Card.Type.Empty
        };

        [Fact]
        public void NewConfigurationHasTheCardsAndTheirPages()
        {
            var vm = new ConfigurationVM(Cards, false);

            SystemBuild build = vm.Config.GetSystemBuild();
            // Every slot must hold the card asked for, Empty included.
            for (int slot = 0; slot < SlotCount; slot++)
                Assert.Equal(Cards[slot], build.GetSlotCard(slot).MyType);

            var inputs = vm.Pages.Single(p => p.NavMenuName == "Inputs").ChildPages;
            var outputs = vm.Pages.Single(p => p.NavMenuName == "Outputs").ChildPages;
            // The pulse and analog input cards each get four pages under Inputs; the analog and
            // relay output cards each get five under Outputs.
            Assert.Equal(4, inputs.OfType<PulseInputsOverviewVM>().Single().ChildPages.Count);
            Assert.Equal(4, inputs.OfType<AnalogInputsOverviewVM>().Single().ChildPages.Count);
            Assert.Equal(5, outputs.OfType<AnalogOutputsOverviewVM>().Single().ChildPages.Count);
            Assert.Equal(5, outputs.OfType<RelayOutputsOverviewVM>().Single().ChildPages.Count);
        }

        [Fact]
        public void SavedConfigurationOpensWithTheSameItems()
        {
            var config = new ConfigurationVM(Cards, true).Config;
            config.SetChannel(new Channel(3) { tag = "Flow" }, 3);
            // Tags that fill their field, or whose letters encode to more bytes than it holds.
            config.SetTotal(new Total(1) { tag = "Débit très haut" }, 1);
            config.GetDigitalIn(0).tag = config.GetDigitalOut(0).tag = "Débit très haut";
            config.AddScreen(new Screen { title = "Températures à l’entrée" });
            config.MyUnitConfig.AddCustomUnit(new CustomUnit { tag = "µµµµµµµµ", type = Units.Type.VOLUME, base_pick = 1, factor = 2 });
            config.MyGeneralSettings.device_tag = "Multivariable Controller Line 12";
            // GetTempFileName creates the file, and it is deleted at the end.
            string path = Path.GetTempFileName();

            config.GetFileData().Save(path);
            var opened = new Configuration(Configuration.FileData.Load(path));

            // Equal lines mean the bytes saved and the bytes loaded match, so the cutting of long
            // tags happens before saving.
            Assert.Equal(Lines(config), Lines(opened));
            Assert.Equal("Flow", opened.GetChannel(3).tag);
            // Long tags come back cut at whole letters, never halfway through a multibyte letter;
            // the 32-letter device tag comes back whole.
            Assert.Equal(new[] { "Débit très ha", "Débit très ha", "Débit très ha", "Températures à l’en", "µµµµ", "Multivariable Controller Line 12" },
                new[] { opened.GetTotal(1).tag, opened.GetDigitalIn(0).tag, opened.GetDigitalOut(0).tag, opened.GetScreen(0).title, opened.MyUnitConfig.GetCustomUnit(0).tag, opened.MyGeneralSettings.device_tag });
            // A newline left after the last line, as an editor may add, ends the data.
            File.AppendAllText(path, "\n");
            Assert.Equal(Lines(config), Lines(new Configuration(Configuration.FileData.Load(path))));
            // Plain text with no brackets is no configuration: Load fails, so Open says so.
            File.WriteAllText(path, "this is not a configuration\n");
            Assert.ThrowsAny<System.Exception>(() => Configuration.FileData.Load(path));
            File.Delete(path);
        }

        static string[] Lines(Configuration config)
        {
            // Each item becomes its first two fields plus its bytes in hex, so byte arrays are
            // compared by content and a mismatch prints readably.
            return config.GetFileData().itemList.Select(i => $"{i.Item1} {i.Item2} {System.Convert.ToHexString(i.Item3)}").ToArray();
        }
    }
}
