using System.Linq;
using Ixvera.IFace.Dmmi;
using Ixvera.IFace.Systemconfig;
using Xunit;

namespace DmmsTray.Tests
{
    /// <summary>The engine jobs: items sent from the engine's device side, seen by a DMMI client.</summary>
    public class EngineTests
    {
        [Fact]
        public void TrayInformationSetsSlidersAndSeparationAndCanClearTheDefinition()
        {
            using var run = new PluginRun();
            // In the order EiiClient reads them (sizeX, sizeY, orientation, state, trayType, duo),
            // the values become min z, max z, min x, max x, sheet undefined and separation.
            run.Send(1, "trayInformation", 200, 430, 220, 300, 0, 1);
            run.Flush();

            TrayInfo tray = run.Client.Trays[1];
            Assert.Equal((220, 300, 200, 430, true), (tray.SliderMinX, tray.SliderMaxX, tray.SliderMinZ, tray.SliderMaxZ, tray.SeparationEnabled));
            // The x sliders now span 220..300. A4 Plain's width of 210 is below 220 and under the
            // engine's 330, so the media is not detectable and the error light comes on.
            Assert.Equal(AssignState.MediaNotDetectable, tray.AssignState);
            Assert.Equal(1, run.Light(1, "errorLedStatus"));

            // A sheet-undefined value of 1 clears the definition. The error light goes off and the
            // undefined switch comes on.
            run.Send(1, "trayInformation", 200, 430, 220, 300, 1, 1);
            run.Flush();
            Assert.Equal(AssignState.SheetUndefined, run.Client.Trays[1].AssignState);
            Assert.Equal((0, 1), (run.Light(1, "errorLedStatus"), run.Light(1, "undefinedSwitchStatus")));
            // Three info events: one from Prepare and one from each update.
            Assert.Equal(3, run.Client.Count("info 1"));
        }

        [Fact]
        public void PaperAmountCountsSheetsUpToTheCapacityAndReportsOnlyChanges()
        {
            using var run = new PluginRun();
            run.Send(2, "paperAmount", 40, 0, 10285);
            run.Send(2, "paperAmount", 40, 0, 10285);
            run.Flush();
            // 10285 over the catalog's 110 is 93.5, rounded up.
            Assert.Equal(new PaperAmount { FillPercentage = 40, NumberOfSheets = 94, PaperThickness = 110 }, run.Client.Amounts[2]);
            // Two amount events, one from Prepare and one from the first send; the identical
            // second send is not reported.
            Assert.Equal(2, run.Client.Count("amount 2"));

            run.Send(2, "paperAmount", 100, 0, 500000);
            run.Flush();
            // 500000 over 110 is about 4546 sheets, capped at tray 2's capacity of 1000.
            Assert.Equal(1000, run.Client.Amounts[2].NumberOfSheets);

            run.Send(91, "paperAmount", 50, 0, -1);
            run.Flush();
            // With a negative height, 300 sheets is 50 percent of tray 91's capacity of 600.
            Assert.Equal(new PaperAmount { FillPercentage = 50, NumberOfSheets = 300, PaperThickness = 102 }, run.Client.Amounts[91]);
        }

        [Fact]
        public void AFullWindowFitsTheThicknessIntoTheCatalogAndTheTraysWithThatMedia()
        {
            using var run = new PluginRun();
            // Separations 0 to 39 give 40 samples, each 95 thinner, which fills the window.
            run.Feed(1, 0, 39, 50000, 95);
            run.Flush();

            Assert.Equal((95, 50), ((int)run.CatalogEntry("A4 Plain").Attribute("Thickness"), (int)run.CatalogEntry("A4 Plain").Attribute("ThicknessAccuracy")));
            Assert.Equal(95, run.Client.Amounts[1].PaperThickness);
            // Trays 1 and 2 both hold A4 Plain, so both take the fitted 95. Tray 91 keeps 102.
            Assert.Equal(95, run.Client.Amounts[2].PaperThickness);
            Assert.Equal(102, run.Client.Amounts[91].PaperThickness);
        }

        [Fact]
        public void LiftAndDrawerStatesAreMappedAndAnUnchangedDrawerIsNotReported()
        {
            using var run = new PluginRun();
            run.Send(1, "liftStatus", 4);
            run.Send(1, "drawerStatus", 2);
            run.Flush();
            Assert.Equal((TrayLiftState.TrayLiftSlidIn, TrayDrawerState.TrayDrawerOpen), (run.Client.Trays[1].LiftState, run.Client.Trays[1].DrawerState));
            // Three info events, from Prepare and from each of the two updates.
            Assert.Equal(3, run.Client.Count("info 1"));

            run.Send(1, "drawerStatus", 2);
            run.Flush();
            Assert.Equal(3, run.Client.Count("info 1"));
        }

        [Fact]
        public void DetectedTrayTypeSetsTheDuoTrayFlagOnlyForOne()
        {
            using var run = new PluginRun();
            // Reads the duo-tray flag that the detectedTrayType update writes.
            IEngineConfig config = SystemConfigConnector.Connect().RegisterClient("test").UpdateEngineConfiguration();
            run.Send(1, "detectedTrayType", 1);
            run.Flush();
            Assert.True(config.GetDuotray("engine/input/tray1"));

            run.Send(1, "detectedTrayType", 2);
            run.Flush();
            Assert.False(config.GetDuotray("engine/input/tray1"));
        }

        [Fact]
        public void ConfigureSendsEveryLightBeforeDoneAndUnconfigureIsDoneAtOnce()
        {
            using var run = new PluginRun();
            // Clearing first leaves only the items sent by the configure actions that Flush runs.
            run.Engine.Items.Clear();
            run.Flush();

            // 12 matches three lights for each of the four trays.
            Assert.Equal(12, run.Engine.Items.Count);
            Assert.Equal((0, 0, 0), (run.Light(1, "inUseLedStatus"), run.Light(1, "errorLedStatus"), run.Light(1, "undefinedSwitchStatus")));
            Assert.Equal(1, run.Light(3, "undefinedSwitchStatus"));
            // Unconfigure returns a task that is already complete.
            Assert.True(run.Engine.ExecuteUnconfigureActions().IsCompleted);
        }

        [Fact]
        public void UpdatesForAnUnknownTrayOrItemChangeNothing()
        {
            using var run = new PluginRun();
            // The items are sorted by key so the two snapshots can be compared as strings.
            string Items() => string.Join(";", run.Engine.Items.OrderBy(item => item.Key).Select(item => item.Key + "=" + item.Value.Single()));
            string before = Items();
            // tray9 is not a known tray and paperLevel is not a handled item.
            run.Engine.SendUpdate("engine/input/tray9/paperAmount", 50, 0, 10000);
            run.Engine.SendUpdate("engine/input/tray1/paperLevel", 50, 0, 10000);
            // Shutdown lets the queued work run, taking the place of Flush.
            run.Shutdown();

            // Eight events are Prepare's info and amount for each of the four trays; the two
            // updates added none.
            Assert.Equal(8, run.Client.Events.Count);
            Assert.Equal(before, Items());
        }
    }
}
