// Stand-in for the controller's persisted item names (Ixvera.PersistItemTypeT): the resource
// and attribute names of the persisted trays. Each name's value is the name itself.
namespace Ixvera
{
    public static class PersistItemTypeT
    {
        public static class Inputs
        {
            public const string ATTR_ID = "ATTR_ID";
            public const string ATTR_SHEET_DEFINED = "ATTR_SHEET_DEFINED";
            public const string ATTR_FEED_DIRECTION = "ATTR_FEED_DIRECTION";
            public const string ATTR_MIN_X = "ATTR_MIN_X";
            public const string ATTR_MAX_X = "ATTR_MAX_X";
            public const string ATTR_MIN_Z = "ATTR_MIN_Z";
            public const string ATTR_MAX_Z = "ATTR_MAX_Z";
        }

        public static class Nodes
        {
            public const string RES_SHEET = "RES_SHEET";
        }

        public static class MediaInfo
        {
            public const string ATTR_MEDIA_TYPE_ID = "ATTR_MEDIA_TYPE_ID";
            public const string ATTR_CYCLELENGTH = "ATTR_CYCLELENGTH";
            public const string ATTR_MEDIA_DESCRIPTION = "ATTR_MEDIA_DESCRIPTION";
            public const string ATTR_LENGTH = "ATTR_LENGTH";
            public const string ATTR_WIDTH = "ATTR_WIDTH";
            public const string ATTR_MEDIA_COLOR = "ATTR_MEDIA_COLOR";
            public const string ATTR_ORIENTED = "ATTR_ORIENTED";
            public const string ATTR_WEIGHT = "ATTR_WEIGHT";
            public const string ATTR_NAME = "ATTR_NAME";
            public const string ATTR_PUNCHCOUNT = "ATTR_PUNCHCOUNT";
        }
    }
}
