using System;
using System.Linq;
using System.Xml.Linq;
using Ixvera.IFace.Dmmi;
using Xunit;

namespace DmmsTray.Tests
{
    /// <summary>The DMMI jobs, through the tray server that the plug-in registered.</summary>
    public class DmmiTests
    {
        [Fact]
        public void SubscriberHearsOfEveryTrayAtPrepareAndOfLaterChanges()
        {
            using var run = new PluginRun();
            // Prepare reports each tray in Mri (1, 2, 3 and 91) once as info and once as amount.
            foreach (int tray in PluginRun.Mri.Keys)
            {
                Assert.Equal(1, run.Client.Count("info " + tray));
                Assert.Equal(1, run.Client.Count("amount " + tray));
            }

            // A subscriber added after Prepare gets only later changes, so its events hold just
            // the one unassign.
            var later = new Client();
            run.Server.Subscribe("later", later);
            run.Server.UnassignMediaToTray(1);
            run.Flush();

            // Two info events: one from Prepare and one from the unassign.
            Assert.Equal(2, run.Client.Count("info 1"));
            Assert.Equal(new[] { "info 1" }, later.Events);
        }

        [Fact]
        public void AssignDefinesTheTrayFromTheCatalogAndPersistsIt()
        {
            using var run = new PluginRun();
            // Tray 3 starts with its undefined switch lit (see EngineTests), so this assignment is
            // what turns it off.
            run.Server.AssignMediaToTray(3, PluginRun.A4Plain(), FeedDirection.ShortEdgeFirst);
            run.Flush();

            TrayInfo tray = run.Client.Trays[3];
            Assert.Equal(PluginRun.A4Plain(), tray.Media);
            Assert.Equal(AssignState.MediaDetectable, tray.AssignState);
            Assert.Equal(new[] { "Standard" }, tray.MediaPrintModes.Select(mode => mode.Name));
            // 110 is A4 Plain's thickness in the catalog.
            Assert.Equal(110, run.Client.Amounts[3].PaperThickness);
            Assert.Equal(0, run.Light(3, "undefinedSwitchStatus"));
            Assert.Equal(2, run.Client.Count("info 3"));
            Assert.Equal(2, run.Client.Count("amount 3"));
            XElement persisted = run.PersistedTray(3);
            Assert.Equal("1", (string)persisted.Attribute("ATTR_SHEET_DEFINED"));
            Assert.Equal("A4 Plain", (string)persisted.Element("RES_SHEET").Attribute("ATTR_NAME"));

            // The copy has a name the catalog lacks, and tray 1 then reports 102, the same
            // thickness tray 91 reports.
            run.Server.AssignMediaToTray(1, PluginRun.A4Plain() with { Name = "Not in the catalog" }, FeedDirection.ShortEdgeFirst);
            run.Flush();
            Assert.Equal(102, run.Client.Amounts[1].PaperThickness);
        }

        [Fact]
        public void UnassignUndefinesTheTrayAndPersistsIt()
        {
            using var run = new PluginRun();
            run.Server.UnassignMediaToTray(1);
            run.Flush();

            // After an unassign the tray is SheetUndefined, its undefined switch is lit and
            // ATTR_SHEET_DEFINED is persisted as "0".
            Assert.Equal(AssignState.SheetUndefined, run.Client.Trays[1].AssignState);
            Assert.Equal(2, run.Client.Count("info 1"));
            Assert.Equal(1, run.Light(1, "undefinedSwitchStatus"));
            Assert.Equal("0", (string)run.PersistedTray(1).Attribute("ATTR_SHEET_DEFINED"));
        }

        [Fact]
        public void RestartReadsTheAssignmentBack()
        {
            using var run = new PluginRun();
            run.Server.AssignMediaToTray(3, PluginRun.A4Plain(), FeedDirection.LongEdgeFirst);
            // No Flush is needed because Shutdown, which Restart calls first, lets queued work
            // run.
            run.Restart();

            TrayInfo tray = run.Client.Trays[3];
            Assert.Equal(PluginRun.A4Plain(), tray.Media);
            Assert.Equal(FeedDirection.LongEdgeFirst, tray.Direction);
            Assert.Equal(AssignState.MediaDetectable, tray.AssignState);
        }

        [Fact]
        public void LockPutsDefinedTraysWithAnEqualMediaInUseUntilUnlocked()
        {
            using var run = new PluginRun();
            // Tray 2 holds A4 Plain too but is unassigned first, so tray 1 is the only defined
            // tray with that media and the only one put in use.
            run.Server.UnassignMediaToTray(2);
            run.Server.LockTraysWithMedia(PluginRun.A4Plain(), FeedDirection.ShortEdgeFirst, run.Client);
            run.Flush();

            // The lock is reported once, to the notification object passed in.
            Assert.Equal(1, run.Client.Count("locked A4 Plain ShortEdgeFirst"));
            Assert.Equal(new[] { 1 }, run.Client.Trays.Where(tray => tray.Value.InUse).Select(tray => tray.Key));
            Assert.Equal(1, run.Light(1, "inUseLedStatus"));
            Assert.Equal(0, run.Light(2, "inUseLedStatus"));

            run.Server.UnlockTraysWithMedia(PluginRun.A4Plain(), FeedDirection.ShortEdgeFirst);
            run.Flush();
            Assert.False(run.Client.Trays[1].InUse);
            Assert.Equal(0, run.Light(1, "inUseLedStatus"));
        }

        [Fact]
        public void OpenTrayAndEnableSeparationCommandTheEngine()
        {
            using var run = new PluginRun();
            run.Server.OpenTray(2);
            run.Server.EnableSeparation(2);
            run.Flush();

            // Engine items hold lists of the values sent: OpenTray sends openInputTray 0 and
            // EnableSeparation sends enabledInputTrayStatus 1.
            Assert.Equal(new[] { 0 }, run.Engine.Items["engine/input/tray2/openInputTray"]);
            Assert.Equal(new[] { 1 }, run.Engine.Items["engine/input/tray2/enabledInputTrayStatus"]);
        }

        [Fact]
        public void HoldAndReleaseFailFatallyAndAQaSubscriberOnlyIsRecorded()
        {
            using var run = new PluginRun();
            // Both calls throw at once, so no Flush is involved.
            Assert.Throws<InvalidOperationException>(() => run.Server.HoldMedia(PluginRun.A4Plain(), FeedDirection.ShortEdgeFirst, null));
            Assert.Throws<InvalidOperationException>(() => run.Server.ReleaseMedia(PluginRun.A4Plain(), FeedDirection.ShortEdgeFirst));

            var qa = new Client();
            run.Server.SubscribeQaMediaInfo("qa", qa);
            run.Server.UnassignMediaToTray(1);
            run.Flush();
            // A QA subscriber gets no tray info or amount events.
            Assert.Empty(qa.Events);
        }

        /// <summary>Tray 1's sliders span x 148..297 and z 210..420; the engine detects up to x 330, z 488.</summary>
        [Theory]
        [InlineData(148, 210, FeedDirection.ShortEdgeFirst, true)]
        [InlineData(297, 420, FeedDirection.ShortEdgeFirst, true)]
        [InlineData(147, 297, FeedDirection.ShortEdgeFirst, false)]
        [InlineData(298, 297, FeedDirection.ShortEdgeFirst, false)]
        [InlineData(210, 209, FeedDirection.ShortEdgeFirst, false)]
        [InlineData(210, 421, FeedDirection.ShortEdgeFirst, false)]
        [InlineData(200, 300, FeedDirection.LongEdgeFirst, false)]
        [InlineData(331, 297, FeedDirection.ShortEdgeFirst, true)]
        [InlineData(210, 489, FeedDirection.ShortEdgeFirst, true)]
        public void MediaIsDetectableWithinTheSlidersOrBeyondTheEngine(int width, int length, FeedDirection direction, bool detectable)
        {
            // Width is checked against x and length against z. A value beyond the engine's limit
            // (331 or 489) makes the media detectable even outside the sliders. 200 x 300 fits
            // short edge first but is not detectable long edge first.
            using var run = new PluginRun();
            run.Server.AssignMediaToTray(1, PluginRun.A4Plain() with { Width = width, Length = length }, direction);
            run.Flush();

            Assert.Equal(detectable ? AssignState.MediaDetectable : AssignState.MediaNotDetectable, run.Client.Trays[1].AssignState);
            // The error light is lit exactly when the media is not detectable.
            Assert.Equal(detectable ? 0 : 1, run.Light(1, "errorLedStatus"));
        }

        [Fact]
        public void MediaTypeIsPersistedByTabFirstThenInsertAndReadBackAsItsType()
        {
            // Each row gives a tab and insert combination, the ATTR_MEDIA_TYPE_ID stored for it,
            // and the InsertType read back. Tab media reads back as Normal whatever was assigned,
            // and CardStock without a tab reads back as Color.
            var cases = new[]
            {
                (tray: 1, tab: true, insert: InsertType.CardStock, stored: 7, read: InsertType.Normal),
                (tray: 2, tab: true, insert: InsertType.Normal, stored: 9, read: InsertType.Normal),
                (tray: 3, tab: false, insert: InsertType.CardStock, stored: 2, read: InsertType.Color),
                (tray: 91, tab: false, insert: InsertType.Normal, stored: 1, read: InsertType.Normal),
            };
            using var run = new PluginRun();
            foreach (var c in cases)
                run.Server.AssignMediaToTray(c.tray, PluginRun.A4Plain() with { Tab = c.tab, InsertType = c.insert }, FeedDirection.ShortEdgeFirst);
            // Restart makes the checks below read what was persisted.
            run.Restart();

            foreach (var c in cases)
            {
                Assert.Equal(c.stored, (int)run.PersistedTray(c.tray).Element("RES_SHEET").Attribute("ATTR_MEDIA_TYPE_ID"));
                Assert.Equal((c.tab, c.read), (run.Client.Trays[c.tray].Media.Tab, run.Client.Trays[c.tray].Media.InsertType));
            }
        }
    }
}
