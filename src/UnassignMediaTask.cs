/*
 * Queued task that removes the media from one tray, recomputes in-use statuses and reports the
 * tray information as changed, then calls Done; unlike assigning, it reports no paper amount
 * change.
 */
using Ixvera.Proglibs.Dus;

namespace Ixvera.Dvcprx.Dmms.Tray
{
    internal class UnassignMediaTask : ATask
    {
        private int mTrayId;

        public UnassignMediaTask(int trayId)
        {
            mTrayId = trayId;
        }

        internal override void Execute()
        {
            Dus.Assert(State.InnerData.trayInfoData.ContainsKey(mTrayId), "Tray unknown in tray info data");
            State.get.GetTrayInfo(mTrayId).UnassignMedia();
            State.get.UpdateInUseStatuses(false);
            State.get.Report_TrayInfoChanged(mTrayId);

            Done();
        }

        public override string ToString()
        {
            return base.ToString() + ": [trayId=" + mTrayId + "]";
        }
    }

}
