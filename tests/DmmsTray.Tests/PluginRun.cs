using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ixvera.Dvcprx.Dmms.Tray;
using TrayInfo = Ixvera.IFace.Dmmi.TrayInfo;
using Ixvera.IFace.Dmmi;
using Ixvera.IFace.Dmmitray;
using Ixvera.IFace.Eii;
using Ixvera.IFace.Mcat;
using Ixvera.IFace.Persisti;
using Xunit;

// The plug-in keeps static state (State.get, the tray maps, the registered server).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DmmsTray.Tests
{
    /// <summary>
    /// A plug-in started as the controller starts it: Pri2Module walked through Init and
    /// InfraRegister, a DMMI client subscribed through the registered server, then Connect and
    /// Prepare, on the stand-ins, with the persisted trays and the catalog on temporary copies.
    /// Dispose stops it.
    /// </summary>
    sealed class PluginRun : IDisposable
    {
        public static readonly Dictionary<int, string> Mri = new Dictionary<int, string>
        {
            { 1, "engine/input/tray1" }, { 2, "engine/input/tray2" }, { 3, "engine/input/tray3" }, { 91, "engine/rollfeeder" }
        };

        public readonly Client Client = new Client();
        public readonly EngineInformationServer Engine = (EngineInformationServer)EngineInformationInterfaceConnector.Connect().GetEngineInformationServer("DmmsTray");
        public ITrayServer Server;
        private readonly string mFolder = Directory.CreateTempSubdirectory("dmms").FullName;
        private Pri2Module mModule;

        public PluginRun()
        {
            PersistConnector.File = Copy("Persist.xml");
            MediaCatalogConnector.File = Copy("MediaCatalog.xml");
            Engine.Items.Clear();
            Start();
        }

        /// <summary>The media that trays 1 and 2 hold, as persisted and in the catalog.</summary>
        public static MediaInfo A4Plain()
        {
            return new MediaInfo { Name = "A4 Plain", Description = "Plain", MediaColor = "White", Width = 210, Length = 297, Weight = 80, InsertType = InsertType.Normal };
        }

        private string Copy(string name)
        {
            string file = Path.Combine(mFolder, name);
            File.Copy(Path.Combine(AppContext.BaseDirectory, name), file);
            return file;
        }

        private static void Step(Task step) { Assert.True(step.Wait(TimeSpan.FromSeconds(10)), "timed out"); }

        private void Start()
        {
            mModule = new Pri2Module();
            Step(mModule.Init());
            Step(mModule.InfraRegister());
            Server = ServerConnector.Server.Get();
            Server.Subscribe("test", Client);
            Step(mModule.Connect());
            Step(mModule.Prepare());
        }

        /// <summary>Stop, Disconnect and Terminate; what was queued before them has run.</summary>
        public void Shutdown()
        {
            Step(mModule.Stop());
            Step(mModule.Disconnect());
            Step(mModule.Terminate());
            mModule = null;
        }

        public void Restart()
        {
            Shutdown();
            Client.Clear();
            Start();
        }

        public void Dispose()
        {
            if (mModule != null)
                Shutdown();
            Directory.Delete(mFolder, true);
        }

        /// <summary>
        /// The engine runs its configure actions, which the plug-in queues behind all earlier
        /// work, so everything asked before has been done when they are.
        /// </summary>
        public void Flush() { Step(Engine.ExecuteConfigureActions()); }

        public void Send(int tray, string item, params int[] values) { Engine.SendUpdate(Mri[tray] + "/" + item, values); }

        /// <summary>Paper samples whose stack loses the given thickness at each separation.</summary>
        public void Feed(int tray, int from, int to, int height, int thickness)
        {
            for (int separations = from; separations <= to; separations++)
                Send(tray, "paperAmount", 50, separations, height - thickness * separations);
        }

        /// <summary>A light's last value on the engine; 0 when the plug-in never set it.</summary>
        public int Light(int tray, string name)
        {
            return Engine.Items.TryGetValue(Mri[tray] + "/" + name, out List<int> values) ? values.Single() : 0;
        }

        public XElement PersistedTray(int id)
        {
            return XDocument.Load(PersistConnector.File).Descendants("RES_INPUT").Single(e => (int)e.Attribute("ATTR_ID") == id);
        }

        public XElement CatalogEntry(string name)
        {
            return XDocument.Load(MediaCatalogConnector.File).Root.Elements("Media").Single(e => (string)e.Attribute("Name") == name);
        }
    }

    /// <summary>A DMMI client that keeps what it was told, as it was told.</summary>
    sealed class Client : ITrayClient, IMediaLockNotification, IQaMediaInfoClient
    {
        public readonly List<string> Events = new List<string>();
        public readonly Dictionary<int, TrayInfo> Trays = new Dictionary<int, TrayInfo>();
        public readonly Dictionary<int, PaperAmount> Amounts = new Dictionary<int, PaperAmount>();

        public void TrayInfoChanged(int trayId, TrayInfo info)
        {
            Events.Add("info " + trayId);
            Trays[trayId] = info with { };
        }

        public void PaperAmountChanged(int trayId, PaperAmount amount)
        {
            Events.Add("amount " + trayId);
            Amounts[trayId] = amount with { };
        }

        public void TraysWithMediaLocked(MediaInfo media, FeedDirection direction) { Events.Add("locked " + media.Name + " " + direction); }

        public int Count(string item) { return Events.Count(e => e == item); }

        public void Clear()
        {
            Events.Clear();
            Trays.Clear();
            Amounts.Clear();
        }
    }
}
