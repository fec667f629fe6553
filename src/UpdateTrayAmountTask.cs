/*
 * Queued task that passes one reading for a tray, with its fill percentage, separation count and
 * stack height, to that tray's UpdateAmount and then calls Done so the queue continues.
 */
using Ixvera.IFace.Dmmi;
using Ixvera.Proglibs.Dus;

namespace Ixvera.Dvcprx.Dmms.Tray
{
    internal class UpdateTrayAmountTask : ATask
    {
        internal int mTray;
        internal int mPercentage;
        internal int mSeparations;
        internal int mStackHeight;

        public UpdateTrayAmountTask(int tray, int percentage, int separations, int stackheight)
        {
            mTray = tray;
            mPercentage = percentage;
            mSeparations = separations;
            mStackHeight = stackheight;
        }

        internal override void Execute()
        {
            // The tray must be known to State before GetTrayInfo is used with this id.
            Dus.Assert(State.get.IsTrayKnown(mTray));

            State.get.GetTrayInfo(mTray).UpdateAmount(mPercentage, mSeparations, mStackHeight);
            Done();
        }

        public override string ToString()
        {
            return base.ToString() + ": [tray=" + mTray + "][percentage=" + mPercentage + "][separations = " + mSeparations + "][stackheight = " + mStackHeight + "]";
        }
    }
}
