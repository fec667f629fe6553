// Stand-in for the print engine's information interface (Ixvera.IFace.Eii). The engine is a
// device and is not rebuilt: each named server keeps the latest registered client and the last
// values the client set for each item (lights, open tray, separation), and its device side
// sends item updates to the client and runs the configure and unconfigure actions.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixvera.IFace.Eii
{
    /// <summary>The plug-in ignores engine states, so none is listed here.</summary>
    public enum EngineState { }

    public interface IClientDoneNotification
    {
        void SignalDone();
    }

    public interface IEngineInformationClient
    {
        void Connected();
        void Disconnected();
        void EngineInformationUpdate(string item, List<int> values);
        void EngineStateUpdate(EngineState state);
        void ExecuteConfigureActions(IClientDoneNotification onDone);
        void ExecuteUnconfigureActions(IClientDoneNotification onDone);
    }

    public interface IEngineInformationServer
    {
        void RegisterClient(IEngineInformationClient client);
        void SetInformatonItemValue(string item, List<int> values);
    }

    public interface IEngineInformationInterface
    {
        IEngineInformationServer GetEngineInformationServer(string name);
    }

    public static class EngineInformationInterfaceConnector
    {
        private static readonly Engine sEngine = new Engine();

        public static IEngineInformationInterface Connect() { return sEngine; }

        private class Engine : IEngineInformationInterface
        {
            private readonly ConcurrentDictionary<string, EngineInformationServer> mServers = new ConcurrentDictionary<string, EngineInformationServer>();

            public IEngineInformationServer GetEngineInformationServer(string name)
            {
                return mServers.GetOrAdd(name, _ => new EngineInformationServer());
            }
        }
    }

    public class EngineInformationServer : IEngineInformationServer
    {
        private IEngineInformationClient mClient;

        /// <summary>The last values the client set, by item name.</summary>
        public ConcurrentDictionary<string, List<int>> Items { get; } = new ConcurrentDictionary<string, List<int>>();

        /// <summary>One client per server: a newly registered client replaces the previous one.</summary>
        public void RegisterClient(IEngineInformationClient client)
        {
            mClient = client;
            client.Connected();
        }

        public void SetInformatonItemValue(string item, List<int> values) { Items[item] = values; }

        // The device side.

        public void SendUpdate(string item, params int[] values) { mClient.EngineInformationUpdate(item, new List<int>(values)); }

        /// <summary>The returned task completes when the client signals done.</summary>
        public Task ExecuteConfigureActions()
        {
            var done = new DoneNotification();
            mClient.ExecuteConfigureActions(done);
            return done.Source.Task;
        }

        public Task ExecuteUnconfigureActions()
        {
            var done = new DoneNotification();
            mClient.ExecuteUnconfigureActions(done);
            return done.Source.Task;
        }

        private class DoneNotification : IClientDoneNotification
        {
            internal readonly TaskCompletionSource<bool> Source = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            public void SignalDone() { Source.SetResult(true); }
        }
    }
}
