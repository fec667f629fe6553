using Ixvera.IFace.AO;
using Ixvera.IFace.Pri2;
using Ixvera.Dvcprx.Dmms.Tray;
using System;
using System.Threading.Tasks;

namespace Ixvera.Dvcprx.Dmms.Tray
{
    //This class is generated at the bootstrap of the dmms plugin
    public class Pri2Module : ForwardingModule<Module>
    {
    }

    // This class defines the life cycle of the plugin
    public class Module : ModuleRequest
    {
        State State;
        TrayServer TrayServer;

        IActiveObject ActiveObject = StaticMethodAbstraction.Instance.CreateActiveObject();

        // ao.Schedule needs something to execute.
        // Done by wrapping the action with a new TaskCompletionSource, allowing us to await it later on.
        // Code below will be executed when ao calls the action.invoke.
        private Task Schedule(Action action)
        {
            // The action runs on the active object; the returned task completes only after it
            // finishes, so callers can await each life cycle step in order.
            var source = new TaskCompletionSource<bool>();
            ActiveObject.Schedule(() =>
            {
                try
                {
                    action();
                    source.SetResult(true);
                }
                catch (Exception e)
                {
                    source.SetException(e);
                }
            });

            return source.Task;
        }

        public override Task Init()
        {
            State = new State(ActiveObject);
            TrayServer = new TrayServer();

            return Task.CompletedTask;
        }

        public override Task InfraRegister()
        {
            return Schedule(() =>
            {
                TrayServer.Register();
            });
        }

        //In Connect the clients connect to their servers. For example: the persistclient connects to the persist server
        public override Task Connect()
        {
            // Clients are created on the active object thread so they share its ordering with tray
            // tasks.
            return Schedule(() =>
            {
                State.PersistClient = new PersistClient();
                State.EiiClient = new EiiClient();
                State.PersistClient = new PersistClient();
                State.McatClient = new McatClient();
                State.SystemConfigClient = new SystemConfigClient();
            });
        }

        public override Task Prepare()
        {
            return Schedule(() =>
            {
                State.PersistClient.Init();
            });
        }

        public override Task Stop()
            //called when plugin stops
        {
            return Schedule(() =>
            {
                State.InnerData.clients.Clear();
            });
        }

        public override Task Disconnect()
            //Disconnect the clients of the plugin
        {
            // Each client is disconnected before its reference is cleared, and the tray server is
            // unregistered last.
            return Schedule(() =>
            {
                State.SystemConfigClient.Disconnect();
                State.SystemConfigClient = null;
                State.PersistClient.Disconnect();
                State.PersistClient = null;
                State.McatClient.Disconnect();
                State.McatClient = null;
                State.EiiClient.Disconnect();
                State.EiiClient = null;

                TrayServer.Unregister();
                TrayServer = null;
            });
        }

        // This method is called when the plugin is destroyed.
        public override Task Terminate()
        {
            // State is disposed on the active object so no queued work runs against disposed
            // state.
            return Schedule(() =>
            {
                State.Dispose();
                State = null;
                ActiveObject = null;
            });
        }
    }
}
