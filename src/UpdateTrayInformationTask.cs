/*
 * Queued task that delivers a tray's minimum and maximum X and Z sizes, together with its
 * separation and undefined-sheet flags, to that tray's UpdateInformation, then calls Done.
 */
using Ixvera.IFace.Dmmi;
using Ixvera.Proglibs.Dus;

namespace Ixvera.Dvcprx.Dmms.Tray
{
    internal class UpdateTrayInformationTask : ATask
    {
        internal int mTray;
        internal int mMinx;
        internal int mMinz;
        internal int mMaxx;
        internal int mMaxz;
        internal bool mSeparationEnabled;
        internal bool mSheetUndefined;

        /// <summary>
        /// Takes the minimum sizes before the maximum ones and passes them on in that same minx,
        /// minz, maxx, maxz order.
        /// </summary>
        public UpdateTrayInformationTask(int tray, int minx, int minz, int maxx, int maxz, bool separationEnabled, bool sheetUndefined)
        {
            mTray = tray;
            mMinx = minx;
            mMaxx = maxx;
            mMinz = minz;
            mMaxz = maxz;
            mSeparationEnabled = separationEnabled;
            mSheetUndefined = sheetUndefined;
        }

        internal override void Execute()
        {
            // The assertion fails if State does not know this tray id.
            Dus.Assert(State.get.IsTrayKnown(mTray));

            TrayInfo trayInfo = State.get.GetTrayInfo(mTray);
            trayInfo.UpdateInformation(mMinx, mMinz, mMaxx, mMaxz, mSeparationEnabled, mSheetUndefined);
         
            Done();
        }

        public override string ToString()
        {
            return base.ToString() + ": [tray=" + mTray + "][mMinx=" + mMinx + "][mMaxx=" + mMaxx + "][mMinz=" + mMinz + "][mMaxz=" + mMaxz + "][mSeparationEnabled=" + mSeparationEnabled + "][mMinx=" + mMinx + "][mSheetUndefined=" + mSheetUndefined + "]";
        }
    }
}
