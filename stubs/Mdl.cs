// Stand-in for the DMMS media model library (Ixvera.Dvcprx.Dmms.Mdl): the catalog
// recommendation the tray plug-in falls back on.
namespace Ixvera.Dvcprx.Dmms.Mdl
{
    public static class McatRecommendationSettings
    {
        /// <summary>The sheet thickness, in micrometres, used when the catalog has none.</summary>
        public const int DefaultSheetCaliper = 102;
    }
}
