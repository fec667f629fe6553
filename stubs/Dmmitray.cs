// Stand-in for the controller's DMMI tray registry (Ixvera.IFace.Dmmitray): it keeps the tray
// server that a plug-in registers and hands it to DMMI clients, which call Get() on it.
using Ixvera.IFace.Dmmi;

namespace Ixvera.IFace.Dmmitray
{
    public interface IServer
    {
        void Register();
        void Unregister();
        ITrayServer Get();
    }

    public static class ServerConnector
    {
        /// <summary>The registered tray server, or null when none is registered.</summary>
        public static IServer Server { get; private set; }

        public static void RegisterServer(IServer server) { Server = server; }

        public static void UnregisterServer() { Server = null; }
    }
}
