/*
 * Wraps a media catalog session for the tray plugin. It looks up a MediaInfo's thickness and
 * thickness accuracy, stores new values, tests whether the media exists, and lists the enabled
 * print modes of the Uncoated family. Each query opens a fresh catalog iterator filtered by
 * getQuery and uses only the first match. The session is opened in the constructor and released by
 * Disconnect, so no call may follow Disconnect.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Ixvera.Proglibs.Dus;
using Ixvera.IFace.Mcat;
using Ixvera.IFace.Devicecontrol;
using Ixvera.IFace.Dmmi;
using Ixvera.Dvcprx.Dmms.Mdl;

namespace Ixvera.Dvcprx.Dmms.Tray
{
    public class McatClient : IClientSession
    {
        private IMediaCatalog mServer;
        private IServerSession mServerSession;

        public McatClient()
        {
            mServer = StaticMethodAbstraction.Instance.Connect_Mcat();
            // Registers under the name MediaLibrary and passes itself for the catalog callbacks,
            // which are left empty below.
            mServerSession = mServer.RegisterClient("MediaLibrary", this);
        }

        internal void Disconnect()
        {
            mServerSession = null;
            // The session reference is dropped before the catalog is disconnected. The server
            // reference is cleared only afterwards, because Disconnect_Mcat receives it.
            StaticMethodAbstraction.Instance.Disconnect_Mcat(mServer);
            mServer = null;
        }

        #region Mcat Callback Interface Implementation

        public void CatalogChanged() { }
        public void SpecialMediaChanged(SpecialMediaId identifier) { }

        #endregion

        /// <summary>
        /// Copies only the name; no other descriptor field is carried over.
        /// </summary>
        private PrintMode ConvertPrintMode(MediaPrintModeDescriptor descriptor) { return new PrintMode { Name = descriptor.Name }; }

        internal List<PrintMode> GetDefaultMediaPrintModesFromCatalog()
        {
          Dus.Trace2("Retrieve printmodes from the default (Uncoated) media family!!");
          // Keeps the descriptors flagged Enabled, in catalog order, and converts each one.
          return mServerSession.GetMediaFamilyManager().GetMediaFamilyInterface("Uncoated").MediaFamilyInterface.GetMediaFamilyInfo().MediaPrintModes.Where(m => m.Descriptor.Enabled).Select(m => ConvertPrintMode(m.Descriptor)).ToList<PrintMode>();
        }

        internal int GetThicknessFromCatalog(MediaInfo media)
        {
          IMediaIterator itr = mServerSession.OpenCatalog(); itr.SetMediaQuery(getQuery(media));
          Media m = null;
          // Falls back to DefaultSheetCaliper when nothing matches or the match has no thickness
          // set.
          if (itr.GetNextMedia(ref m) && m != null && m.Thickness != null) { return m.Thickness.Value; }
          return McatRecommendationSettings.DefaultSheetCaliper;
        }

        internal int GetAccuracyFromCatalog(MediaInfo media)
        {
          IMediaIterator itr = mServerSession.OpenCatalog(); itr.SetMediaQuery(getQuery(media));
          Media m = null;
          if (itr.GetNextMedia(ref m) && m != null && m.ThicknessAccuracy != null) { return m.ThicknessAccuracy.Value; }
          return MediaConstants.MEDIUM_THICKNESS_ACCURACY;
        }

        internal void SetThicknessInCatalog(MediaInfo media, int thickness, int accuracy)
        {
          IMediaIterator itr = mServerSession.OpenCatalog(); itr.SetMediaQuery(getQuery(media));
          Media m = null;
          // If no media matches, nothing is written and no error is reported.
          if (itr.GetNextMedia(ref m) && m != null)
          {
            m.Thickness = thickness; m.ThicknessAccuracy = accuracy;
            m.GenericParameters.Clear(); // Otherwise we'll get error
            m.MediaParameters.Clear();
            m.AdjustmentParameters.Clear();
            itr.UpdateMedia(m);
            // Only MCatCommitErrorOther counts as failure; any other commit result passes the
            // assert.
            Dus.Assert(itr.Commit() != CommitResult.MCatCommitErrorOther, "Unable to store thickness in catalog");
          }
        }

        internal bool MediaKnownInCatalog(MediaInfo media)
        {
          IMediaIterator itr = mServerSession.OpenCatalog(); itr.SetMediaQuery(getQuery(media));
          // Returns what NextMedia reports for the query without reading the media itself.
          return itr.NextMedia();
        }


        private MediaQuery getQuery(MediaInfo media) {
            // Min and max of length, weight and width are set equal, so only media with exactly
            // these values match. Any non-Normal insert type is queried as an insert.
            return new MediaQuery
            {
                ColorName = media.MediaColor,
                CycleLength = media.CycleCount,
                IsInsert = media.InsertType != InsertType.Normal,
                IsTab = media.Tab,
                MaxLength = media.Length,
                MaxWeight = media.Weight,
                MaxWidth = media.Width,
                MinLength = media.Length,
                MinWeight = media.Weight,
                MinWidth = media.Width,
                Name = media.Name,
                PunchCount = media.Punchcount,
                Type = media.Description
            };
        }

    }
}
