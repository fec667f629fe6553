// Stand-in for the controller's plug-in host interface (Ixvera.IFace.Pri2). The host creates
// the plug-in's module class and walks it through these seven life cycle steps in order.
using System.Threading.Tasks;

namespace Ixvera.IFace.Pri2
{
    public abstract class ModuleRequest
    {
        public abstract Task Init();
        public abstract Task InfraRegister();
        public abstract Task Connect();
        public abstract Task Prepare();
        public abstract Task Stop();
        public abstract Task Disconnect();
        public abstract Task Terminate();
    }

    /// <summary>Creates one T and forwards each life cycle step to it.</summary>
    public class ForwardingModule<T> : ModuleRequest where T : ModuleRequest, new()
    {
        private readonly T mModule = new T();

        public override Task Init() { return mModule.Init(); }
        public override Task InfraRegister() { return mModule.InfraRegister(); }
        public override Task Connect() { return mModule.Connect(); }
        public override Task Prepare() { return mModule.Prepare(); }
        public override Task Stop() { return mModule.Stop(); }
        public override Task Disconnect() { return mModule.Disconnect(); }
        public override Task Terminate() { return mModule.Terminate(); }
    }
}
