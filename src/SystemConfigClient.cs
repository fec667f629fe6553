/*
 * Connects to the system configuration service at construction and reads the printer setup once.
 * The first engine module found supplies the maximum detectable X and Z sizes. Every input tray is
 * entered in the two Convert maps that link resource identifiers and tray numbers. Afterwards, the
 * class only forwards duo-tray settings through the same session.
 */
using System;
using Ixvera.IFace.Systemconfig;
using Ixvera.Proglibs.Dus;

namespace Ixvera.Dvcprx.Dmms.Tray
{
    /*
   * This class is the system config part of the dmms plugin.
   */
    public class SystemConfigClient
    {
        ISystemConfig mServer;
        IServerSession mSession;
        IPrinterConfig mPrinter;
        /// <summary>
        /// Both sizes stay at int.MaxValue when the configuration lists no engine module.
        /// </summary>
        public int MaxDetectableXSize = int.MaxValue;
        public int MaxDetectableZSize = int.MaxValue;

        public SystemConfigClient()
        {
            mServer = StaticMethodAbstraction.Instance.ConnectSystemConfig();
            mSession = mServer.RegisterClient("MediaLibrary");
            mPrinter = mSession.GetPrinterConfiguration();
            foreach (var module in mPrinter.GetAvailableModules())
            {
                if (module.GetModuleType() == ModuleType.MODULE_TYPE_ENGINE)
                {
                    MaxDetectableXSize = module.GetMaxX();
                    MaxDetectableZSize = module.GetMaxZ();
                    break;
                }
            }
            Dus.Trace2($"Max detectable size (x={MaxDetectableXSize}, z={MaxDetectableZSize})");


            // Both maps are cleared first, so each construction rebuilds them from the current
            // configuration.
            Convert.MapMriToTrayId.Clear();
            Convert.MapTrayIdToMri.Clear();
            foreach (var inputTray in mPrinter.GetAvailableInputTrays())
            {
                // Roll feeder identifiers are shortened, so "/rollfeeder/tray" is stored as
                // "/rollfeeder".
                var mri = inputTray.GetMri().Replace("/rollfeeder/tray", "/rollfeeder");
                Dus.Trace2(mri);
                Convert.MapMriToTrayId.Add(mri, inputTray.GetTrayNumber());
                Convert.MapTrayIdToMri.Add(inputTray.GetTrayNumber(), mri);
            }
        }

        internal void SetDuoTray(string mri, bool value)
        {
            mSession.UpdateEngineConfiguration().SetDuotray(mri, value);
        }

        /// <summary>
        /// Only clears the references to the printer configuration, session and server.
        /// </summary>
        public void Disconnect()
        {
            mPrinter = null;
            mSession = null;
            mServer = null;
        }
    }
}
