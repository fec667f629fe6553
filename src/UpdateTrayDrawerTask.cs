/*
 * Queued task that passes a new drawer state to the matching tray's UpdateDrawer and then calls
 * Done so the queue continues.
 */
using Ixvera.IFace.Dmmi;
using Ixvera.Proglibs.Dus;

namespace Ixvera.Dvcprx.Dmms.Tray
{
	internal class UpdateTrayDrawerTask : ATask
	{
		internal int mTray;
		internal TrayDrawerState mDrawer;

		public UpdateTrayDrawerTask(int tray, TrayDrawerState drawer)
		{
			mTray = tray;
			mDrawer = drawer;
		}
			
		internal override void Execute()
		{
             Dus.Assert(State.get.IsTrayKnown(mTray));

			State.get.GetTrayInfo(mTray).UpdateDrawer (mDrawer);
			Done();
		}

		public override string ToString ()
		{
            return base.ToString() + ": [tray=" + mTray + "][drawer=" + mDrawer + "]";
		}
	}
}
