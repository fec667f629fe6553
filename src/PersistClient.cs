/*
 * Connects to the persistence service as the client "MediaLibrary" when constructed. Init then
 * creates one PersistTray for each persisted input tray that the system configuration also
 * reports, and passes that tray's maximum sheet count as its capacity. Each PersistTray adds
 * itself to Trays. Disconnect disposes and clears Trays, then unregisters the session.
 */
namespace Ixvera.Dvcprx.Dmms.Tray
{
    using Ixvera.Proglibs.Dus;
    using System;
    using System.Collections.Generic;

    public class PersistClient
    {
        private Ixvera.IFace.Persisti.IPersist mServer;
        private Ixvera.IFace.Persisti.IServerSession mServerSession;
        /// <summary>
        /// Keyed by tray id and filled only by PersistTray's constructor. TrayInfo looks entries up
        /// here when it writes media assignments back.
        /// </summary>
        internal Dictionary<int, PersistTray> Trays = new Dictionary<int, PersistTray>();

        public PersistClient()
        {
            mServer = StaticMethodAbstraction.Instance.ConnectPersist();
            mServerSession = mServer.RegisterClient("MediaLibrary");
        }

        public void Disconnect()
        {
            foreach (KeyValuePair<int, PersistTray> pair in Trays)
            {
                pair.Value.Dispose();
            }
            Trays.Clear();
            mServerSession.UnregisterClient();
            mServerSession = null;
            mServer = null;
        }

        internal void Init()
        {
            Dus.Trace2("Reading persisted data");
            // Maps tray number to maximum sheets. Because it uses Add, a tray number reported
            // twice by the configuration raises an exception.
            Dictionary<int, int> maxSheets = new Dictionary<int, int>();
            var inputTrays = StaticMethodAbstraction.Instance.ConnectSystemConfig().RegisterClient("MediaLibrary").GetPrinterConfiguration().GetAvailableInputTrays();
            inputTrays.ForEach(tray => {
                maxSheets.Add(tray.GetTrayNumber(), tray.GetMaxSheets());
                Dus.Trace2(string.Format("Capacity for tray {0}: {1}", tray.GetTrayNumber(), tray.GetMaxSheets()));
            });

            IFace.Persisti.IResource resInputList = mServerSession.GetResourceByPath("RES_PRINT_ENGINE/RES_LIST_INPUTS", out bool success);
            Dus.Assert(success, "Could not find RES_LIST_INPUTS");
            resInputList.GetAllChildResources().ForEach(trayResource =>
            {
                Dus.Assert(trayResource.HasAttribute(PersistItemTypeT.Inputs.ATTR_ID), String.Empty);
                int trayId = trayResource.GetIntAttribute(PersistItemTypeT.Inputs.ATTR_ID);
              
                // A persisted tray that the configuration does not report gets no PersistTray, so
                // it never reaches Trays or State.
                if (maxSheets.ContainsKey(trayId))
                {
                    new PersistTray(this, trayResource, trayId, maxSheets[trayId]);
                }
            });
        }
    }
}
