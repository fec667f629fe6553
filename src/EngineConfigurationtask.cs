using Ixvera.Proglibs.Dus;
using Ixvera.IFace.Dmmi;
using Ixvera.IFace.Eii;
using Ixvera.IFace.Systemconfig;

namespace Ixvera.Dvcprx.Dmms.Tray
{
    internal class EngineConfigurationtask : ATask
    {
        private IClientDoneNotification mOnDone;

        public EngineConfigurationtask(IClientDoneNotification onDone)
        {
            mOnDone = onDone;
        }

        internal override void Execute()
        {
            // Every known tray gets its engine LEDs updated before the caller is told
            // configuration is done.
            foreach (var track in State.InnerData.trayInfoData)
            {
                track.Value.UpdateEngineLeds(true);
            }

            mOnDone.SignalDone();
            Done();
        }
    }
}
