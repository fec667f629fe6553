/*
 * Queued task that refreshes the engine LEDs of every known tray, signals the waiting client, and
 * then calls Done so the queue moves on.
 */
using Ixvera.Proglibs.Dus;
using Ixvera.IFace.Dmmi;
using Ixvera.IFace.Eii;
using Ixvera.IFace.Systemconfig;

namespace Ixvera.Dvcprx.Dmms.Tray
{
    internal class EngineConfigurationTask : ATask
    {
        private IClientDoneNotification mOnDone;

        public EngineConfigurationTask(IClientDoneNotification onDone)
        {
            mOnDone = onDone;
        }

        internal override void Execute()
        {
            foreach (var tray in State.InnerData.trayInfoData)
            {
                tray.Value.UpdateEngineLeds(true);
            }

            // The client is signalled only after every tray's LEDs have been updated.
            mOnDone.SignalDone();
            Done();
        }
    }
}
