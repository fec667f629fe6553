/*
 * Routes each static connector and factory call through virtual methods on one replaceable
 * instance. Module and SystemConfigClient go through Instance, so assigning a subclass to it
 * changes how every connection is made without touching those callers.
 */
using Ixvera.IFace.AO;
using Ixvera.IFace.Persisti;
using Ixvera.IFace.Systemconfig;
using Ixvera.IFace.Mcat;
using Ixvera.IFace.Eii;
using Ixvera.IFace.Dmmitray;

namespace Ixvera.Dvcprx.Dmms.Tray
{
    public class StaticMethodAbstraction
    {
        /// <summary>
        /// Public and writable, so it must be replaced before Module's field initializer calls
        /// CreateActiveObject.
        /// </summary>
        public static StaticMethodAbstraction Instance = new StaticMethodAbstraction();

        public virtual IActiveObject CreateActiveObject()
        {
            return ActiveObjectFactory.CreateActiveObject();
        }

        public virtual IPersist ConnectPersist()
        {
            return PersistConnector.Connect();
        }

        public virtual ISystemConfig ConnectSystemConfig()
        {
            return SystemConfigConnector.Connect();
        }

        public virtual IMediaCatalog Connect_Mcat()
        {
            return MediaCatalogConnector.Connect();
        }

        public virtual void Disconnect_Mcat(IMediaCatalog server)
        {
            MediaCatalogConnector.Disconnect(server);
        }

        public virtual IEngineInformationInterface Connect_Eii()
        {
            return EngineInformationInterfaceConnector.Connect();
        }

        public virtual void Register_DmmiPlugin(IServer server)
        {
            ServerConnector.RegisterServer(server);
        }

        public virtual void Unregister_DmmiPlugin()
        {
            ServerConnector.UnregisterServer();
        }
    }
}
