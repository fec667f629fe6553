/*
 * Mirrors one persisted input tray resource. The constructor reads the tray's sheet child and the
 * tray's own attributes into a MediaInfo and a feed direction. It then registers itself in the
 * owning PersistClient and creates the TrayInfo that publishes the tray to State.
 * PersistAssignedState later writes the current assignment from that TrayInfo back to the same
 * resource in one batch, using paths relative to the tray resource.
 */
namespace Ixvera.Dvcprx.Dmms.Tray
{
    using Ixvera.Proglibs.Dus;
    using System;
    using System.Collections.Generic;

    internal class PersistTray
    {
        private Ixvera.IFace.Persisti.IResource mResTray;
        /// <summary>
        /// Set last in the constructor and read by PersistAssignedState; it is null after Dispose.
        /// </summary>
        private TrayInfo mTrayState;

        internal PersistTray(PersistClient client, Ixvera.IFace.Persisti.IResource tray, int id, int capacity)
        {
            mResTray = tray;

            Ixvera.IFace.Persisti.IResource sheetResource = mResTray.GetChildResource(PersistItemTypeT.Nodes.RES_SHEET);

            bool sheetDefined = mResTray.GetBooleanAttribute(PersistItemTypeT.Inputs.ATTR_SHEET_DEFINED);
            // This one stored media type produces both InsertType and Tab through the Convert
            // tables. PersistAssignedState reverses the mapping from the whole MediaInfo.
            Ixvera.ctlrsvc.Persist.Types.RemSheetMediaTypeEnum mediaType = (Ixvera.ctlrsvc.Persist.Types.RemSheetMediaTypeEnum)sheetResource.GetIntAttribute(PersistItemTypeT.MediaInfo.ATTR_MEDIA_TYPE_ID);

            Ixvera.IFace.Dmmi.MediaInfo media = new Ixvera.IFace.Dmmi.MediaInfo();
            media.CycleCount = sheetResource.GetIntAttribute(PersistItemTypeT.MediaInfo.ATTR_CYCLELENGTH);
            media.Description = sheetResource.GetStringAttribute(PersistItemTypeT.MediaInfo.ATTR_MEDIA_DESCRIPTION);
            media.InsertType = Convert.remMediaTypeToInsertType[mediaType];
            media.Length = sheetResource.GetIntAttribute(PersistItemTypeT.MediaInfo.ATTR_LENGTH);
            media.Width = sheetResource.GetIntAttribute(PersistItemTypeT.MediaInfo.ATTR_WIDTH);
            media.MediaColor = sheetResource.GetStringAttribute(PersistItemTypeT.MediaInfo.ATTR_MEDIA_COLOR);
            media.Oriented = sheetResource.GetBooleanAttribute(PersistItemTypeT.MediaInfo.ATTR_ORIENTED);
            media.Tab = Convert.remMediaTypeToTab[mediaType];
            media.Weight = sheetResource.GetIntAttribute(PersistItemTypeT.MediaInfo.ATTR_WEIGHT);
            media.Name = sheetResource.GetStringAttribute(PersistItemTypeT.MediaInfo.ATTR_NAME);
            media.Punchcount = sheetResource.GetIntAttribute(PersistItemTypeT.MediaInfo.ATTR_PUNCHCOUNT);

            Ixvera.ctlrsvc.Persist.Types.RemSheetFeedEdgeEnum remDirection = (Ixvera.ctlrsvc.Persist.Types.RemSheetFeedEdgeEnum)mResTray.GetIntAttribute(PersistItemTypeT.Inputs.ATTR_FEED_DIRECTION);
            Ixvera.IFace.Dmmi.FeedDirection feedDirection =   Convert.remSheetFeedEdgeToFeedDirection[remDirection];

            Dus.Trace2("Added tray " + id);

            // Registered before TrayInfo exists, because TrayInfo.AssignMedia and UnassignMedia
            // look this object up in client.Trays by the same id. Dictionary.Add throws if the id
            // is already present.
            client.Trays.Add(id, this);

            mTrayState = new TrayInfo(id, sheetDefined, media, feedDirection, capacity, mResTray.GetIntAttribute(PersistItemTypeT.Inputs.ATTR_MIN_X),
                mResTray.GetIntAttribute(PersistItemTypeT.Inputs.ATTR_MAX_X),
                mResTray.GetIntAttribute(PersistItemTypeT.Inputs.ATTR_MIN_Z),
                mResTray.GetIntAttribute(PersistItemTypeT.Inputs.ATTR_MAX_Z));
        }

        /// <summary>
        /// Only drops the references; the persisted resource and the TrayInfo's entry in State are
        /// left as they are.
        /// </summary>
        public void Dispose()
        {
            mResTray = null;
            mTrayState = null;
        }

        /// <summary>
        /// Renders the value with System.Convert.ToString, so a weight of 80 becomes "80".
        /// </summary>
        private Ixvera.IFace.Persisti.AttributeItemByPath AddAttribute<T>(string path, T value)
        {
            return new Ixvera.IFace.Persisti.AttributeItemByPath { Path = path, Value = System.Convert.ToString(value) };
        }

        /// <summary>
        /// Writes every sheet attribute the constructor reads, plus the feed direction and the
        /// sheet-defined flag, in one SetMultipleAttributeByPath call. Values come from TrayInfo,
        /// so an unassigned tray still writes its last media together with ATTR_SHEET_DEFINED "0".
        /// </summary>
        internal void PersistAssignedState()
        {
            Ixvera.IFace.Dmmi.MediaInfo media = mTrayState.Tray.Media;
            List <Ixvera.IFace.Persisti.AttributeItemByPath> attributeItems = new List<Ixvera.IFace.Persisti.AttributeItemByPath>();


            // Booleans are passed as "1"/"0" because ToString on a bool gives "True"/"False".
            attributeItems.Add(AddAttribute(
                "RES_SHEET/ATTR_ORIENTED", media.Oriented ? "1" : "0"));
            attributeItems.Add(AddAttribute("RES_SHEET/ATTR_WEIGHT", media.Weight));
            attributeItems.Add(AddAttribute("RES_SHEET/ATTR_PUNCHCOUNT", media.Punchcount));
            attributeItems.Add(AddAttribute("RES_SHEET/ATTR_CYCLELENGTH", media.CycleCount));
            attributeItems.Add(AddAttribute("RES_SHEET/ATTR_MEDIA_DESCRIPTION", media.Description));
            attributeItems.Add(AddAttribute("RES_SHEET/ATTR_MEDIA_TYPE_ID", (int)Convert.mediaToRemSheetMediaType(media)));
            attributeItems.Add(AddAttribute("RES_SHEET/ATTR_MEDIA_COLOR", media.MediaColor));
            attributeItems.Add(AddAttribute("RES_SHEET/ATTR_NAME", media.Name));
            attributeItems.Add(AddAttribute("RES_SHEET/ATTR_WIDTH", media.Width));
            attributeItems.Add(AddAttribute("RES_SHEET/ATTR_LENGTH", media.Length));
            // No RES_SHEET prefix here: these attributes belong to the tray resource itself, which
            // is where the constructor read them.
            attributeItems.Add(AddAttribute("ATTR_FEED_DIRECTION",
                (int)Convert.feedDirectionToRemSheetFeedEdge[mTrayState.Tray.Direction]));
            attributeItems.Add(AddAttribute("ATTR_SHEET_DEFINED", mTrayState.SheetDefined ? "1" : "0"));
            mResTray.SetMultipleAttributeByPath(attributeItems);
        }
    }
}
