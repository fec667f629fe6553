// Stand-in for the controller's system configuration service (Ixvera.IFace.Systemconfig): the
// printer's input trays and modules, read from SystemConfig.xml beside the program. The
// engine configuration records the duo-tray flag per tray MRI, where a caller can read it back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Ixvera.IFace.Systemconfig
{
    public enum ModuleType { MODULE_TYPE_ENGINE, MODULE_TYPE_FEEDER, MODULE_TYPE_FINISHER }

    public interface ISystemConfig
    {
        IServerSession RegisterClient(string clientName);
    }

    public interface IServerSession
    {
        IPrinterConfig GetPrinterConfiguration();
        IEngineConfig UpdateEngineConfiguration();
    }

    public interface IPrinterConfig
    {
        List<InputTray> GetAvailableInputTrays();
        List<PrinterModule> GetAvailableModules();
    }

    public interface IEngineConfig
    {
        void SetDuotray(string mri, bool duotray);
        bool GetDuotray(string mri);
    }

    public class InputTray
    {
        private readonly XElement mElement;

        internal InputTray(XElement element) { mElement = element; }

        public int GetTrayNumber() { return (int)mElement.Attribute("Number"); }
        public int GetMaxSheets() { return (int)mElement.Attribute("MaxSheets"); }
        public string GetMri() { return (string)mElement.Attribute("Mri"); }
    }

    public class PrinterModule
    {
        private readonly XElement mElement;

        internal PrinterModule(XElement element) { mElement = element; }

        public ModuleType GetModuleType() { return Enum.Parse<ModuleType>((string)mElement.Attribute("Type")); }
        public int GetMaxX() { return (int)mElement.Attribute("MaxX"); }
        public int GetMaxZ() { return (int)mElement.Attribute("MaxZ"); }
    }

    public static class SystemConfigConnector
    {
        private static readonly SystemConfig sConfig = new SystemConfig(XDocument.Load(Path.Combine(AppContext.BaseDirectory, "SystemConfig.xml")));

        public static ISystemConfig Connect() { return sConfig; }

        private class SystemConfig : ISystemConfig, IServerSession, IPrinterConfig, IEngineConfig
        {
            private readonly XDocument mDocument;
            private readonly Dictionary<string, bool> mDuotrays = new Dictionary<string, bool>();

            internal SystemConfig(XDocument document) { mDocument = document; }

            public IServerSession RegisterClient(string clientName) { return this; }
            public IPrinterConfig GetPrinterConfiguration() { return this; }
            public IEngineConfig UpdateEngineConfiguration() { return this; }

            public List<InputTray> GetAvailableInputTrays()
            {
                return mDocument.Root.Elements("InputTray").Select(e => new InputTray(e)).ToList();
            }

            public List<PrinterModule> GetAvailableModules()
            {
                return mDocument.Root.Elements("Module").Select(e => new PrinterModule(e)).ToList();
            }

            public void SetDuotray(string mri, bool duotray)
            {
                lock (mDuotrays)
                    mDuotrays[mri] = duotray;
            }

            public bool GetDuotray(string mri)
            {
                lock (mDuotrays)
                    return mDuotrays.TryGetValue(mri, out bool duotray) && duotray;
            }
        }
    }
}
