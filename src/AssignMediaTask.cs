/*
 * Queued task that assigns a media and feed direction to one tray, then recomputes in-use statuses
 * and reports both the tray information and the paper amount as changed. It runs to the end
 * synchronously and calls Done last, so the queue starts the next task only after all reports are
 * out.
 */
using Ixvera.IFace.Dmmi;
using Ixvera.Proglibs.Dus;

namespace Ixvera.Dvcprx.Dmms.Tray
{
    internal class AssignMediaTask : ATask
    {
        private int mMediaId;
        private int mTrayId;
        private MediaInfo mMedia;
        private FeedDirection mDirection;

        public AssignMediaTask(int trayId, MediaInfo media, FeedDirection direction)
        {
            mMediaId = -1;
            mTrayId = trayId;
            mMedia = media;
            mDirection = direction;
        }
        
        internal override void Execute()
        {
            // The tray id must already be a key in the tray info data, because GetTrayInfo is
            // called with it next.
            Dus.Assert(State.InnerData.trayInfoData.ContainsKey(mTrayId), "Tray unknown in tray info data");
            State.get.GetTrayInfo(mTrayId).AssignMedia(mMedia, mDirection);
            State.get.UpdateInUseStatuses(false);
            State.get.Report_TrayInfoChanged(mTrayId);
            State.get.Report_PaperAmountChanged(mTrayId);
            Done();
        }

        public override string ToString()
        {
            return base.ToString() + ": [mediaId=" + mMediaId + "][trayId=" + mTrayId + "][media=" + mMedia + "][direction=" + mDirection + "]";
        }
    }
}
