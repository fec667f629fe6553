using Ixvera.IFace.Dmmi;
using Xunit;

namespace DmmsTray.Tests
{
    /// <summary>
    /// The rules of PaperThicknessCalculator, through paper amounts sent by the engine to tray 1,
    /// which holds "A4 Plain" (110 in the catalog, at the medium accuracy a 40-sample window gives).
    /// </summary>
    public class PaperThicknessTests
    {
        private static int CatalogThickness(PluginRun run, string media) { return (int)run.CatalogEntry(media).Attribute("Thickness"); }

        /// <summary>With samples fed up to 38 separations, only the one at 39 fills the 40-sample window.</summary>
        private static void AssertFittedAtSeparation39(PluginRun run, int height, int thickness)
        {
            run.Flush();
            Assert.Equal(110, CatalogThickness(run, "A4 Plain"));

            run.Feed(1, 39, 39, height, thickness);
            run.Flush();
            Assert.Equal(thickness, CatalogThickness(run, "A4 Plain"));
        }

        [Fact]
        public void ZeroSeparationsRestartTheWindow()
        {
            using var run = new PluginRun();
            run.Feed(1, 0, 20, 50000, 95);
            run.Feed(1, 0, 38, 40000, 80);
            AssertFittedAtSeparation39(run, 40000, 80);
        }

        [Fact]
        public void ASampleWithAnUnchangedSeparationCountIsIgnored()
        {
            using var run = new PluginRun();
            run.Feed(1, 0, 5, 50000, 95);
            run.Feed(1, 5, 38, 50000, 95);
            AssertFittedAtSeparation39(run, 50000, 95);
        }

        [Fact]
        public void AWindowLessAccurateThanTheCatalogAsksKeepsTheCatalogThickness()
        {
            using var run = new PluginRun();
            // "A4 Card" asks for the full accuracy of an 80-sample window.
            var card = PluginRun.A4Plain() with { Name = "A4 Card", Description = "Card", Weight = 250, InsertType = InsertType.CardStock };
            run.Server.AssignMediaToTray(1, card, FeedDirection.ShortEdgeFirst);
            run.Feed(1, 0, 39, 100000, 240);
            run.Flush();
            Assert.Equal(250, CatalogThickness(run, "A4 Card"));
            Assert.Equal(250, run.Client.Amounts[1].PaperThickness);

            run.Feed(1, 40, 79, 100000, 240);
            run.Flush();
            Assert.Equal(240, CatalogThickness(run, "A4 Card"));
        }

        [Theory]
        [InlineData(2000, 1000)]
        [InlineData(5, 10)]
        public void TheFittedThicknessIsClampedTo10To1000(int thickness, int fitted)
        {
            using var run = new PluginRun();
            run.Feed(1, 0, 39, 100000, thickness);
            run.Flush();
            Assert.Equal(fitted, CatalogThickness(run, "A4 Plain"));
        }
    }
}
