/*
 * Queued task that passes a new lift state to the matching tray's UpdateLift and then calls Done
 * so the queue continues.
 */
using Ixvera.IFace.Dmmi;
using Ixvera.Proglibs.Dus;

namespace Ixvera.Dvcprx.Dmms.Tray
{
	internal class UpdateTrayLiftTask : ATask
	{
		internal int mTray;
		internal TrayLiftState mLift;

		public UpdateTrayLiftTask(int tray, TrayLiftState lift)
		{
			mTray = tray;
			mLift = lift;
		}
			
		internal override void Execute()
		{
			Dus.Assert(State.get.IsTrayKnown(mTray));

			State.get.GetTrayInfo(mTray).UpdateLift(mLift);
			Done();
		}

		public override string ToString ()
		{
			return base.ToString() + ": [tray=" + mTray + "][mLift=" + mLift + "]";
		}
	}
}
