using Ixvera.IFace.Dmmi;
using Ixvera.IFace.Dmmitray;
using Ixvera.Proglibs.Dus;

namespace Ixvera.Dvcprx.Dmms.Tray
{
    /// <summary>
    /// DMMI tray server. Every request is queued on the active object, so callers return before the
    /// work is done.
    /// </summary>
    public class TrayServer : ITrayServer, IServer
    {
        #region IServer Implementation
        /// <summary>
        /// Register the DMMS Tray Plugin with DMMI.
        /// Called when DMMS Tray plugin is started.
        /// <see cref="Ixvera.IFace.Dmmitray.IServer.Register"/>
        /// </summary>
        public void Register()  
        {
          StaticMethodAbstraction.Instance.Register_DmmiPlugin(this);
        }
        /// Unregister the DMMS Tray Plugin with DMMI.
        /// Called when DMMS Tray plugin is stopped.
        /// <see cref="Ixvera.IFace.Dmmitray.IServer.Unregister"/>
        public void Unregister()
        {
          StaticMethodAbstraction.Instance.Unregister_DmmiPlugin();
        }
        #endregion IServer Implementation

        #region DMMI Callback Interface Implementation
        /// <summary>
        /// Register a DMMS client (typically PJL/CSA) for notification about changes at tray level to its state.
        /// DMMS client will receive notifications for tray state changes at tray registration and also after each change. 
        /// <see cref="Ixvera.IFace.Dmmi.ITrayClient"/>
        /// </summary>
        /// <param name="clientName">Registering client name</param>
        /// <param name="client">Registering DMMI client interface</param>
        public void Subscribe(string clientName, ITrayClient client)                          
        {
            // The list is changed only on the active object, so no lock is needed.
            State.get.ActiveObject.Schedule(() => { State.InnerData.clients.Add(client); });
        }

        public void SubscribeQaMediaInfo(string clientName, IQaMediaInfoClient client) 
        {
            State.get.ActiveObject.Schedule(() => { State.InnerData.qaclients.Add(client);});
        }

        /// <summary>
        /// Assign media to tray - CSA client sets a media to a remote tray (e.g. as part of media configuration). 
        /// <remarks>Notification works asynchronously with callback function in ITrayClient interface</remarks>
        /// <see cref="Ixvera.IFace.Dmmi.ITrayClient"/>
        /// </summary>
        public void AssignMediaToTray(int trayId, MediaInfo media, FeedDirection direction)   
        {
            State.get.ActiveObject.Schedule(() => { State.InnerData.Tasks.Add(new AssignMediaTask(trayId, media, direction)); });
        }

        public void EnableSeparation(int trayId)   
        {
            State.get.ActiveObject.Schedule(() => { State.get.EiiClient.SetRequestedSeparationEnabled(trayId); });
        }

        /// <summary>
        /// Hold sheet to ensure an acceptable Punch Hole pattern. 
        /// <remarks>Notification works asynchronously with callback function in ITrayClient interface</remarks>
        /// <see cref="Ixvera.IFace.Dmmi.ITrayClient"/>
        /// </summary>
        public void HoldMedia(MediaInfo media, FeedDirection direction, IMediaHoldNotification notification)
        {
            // Calling this fails fatally. ReleaseMedia behaves the same way.
            Dus.Fatal("Not implemented");
        }
        /// <summary>
        /// Lock all the trays assigned to a specified media catalog identifier. 
        /// The lock ensures that any job featuring the same media remain at front queue until the media is unlocked (typically the job is deleted from system)
        /// <remarks>Notification works asynchronously with callback function in ITrayClient interface</remarks>
        /// <see cref="Ixvera.IFace.Dmmi.ITrayClient"/>
        /// </summary>
        public void LockTraysWithMedia(MediaInfo media, FeedDirection direction, IMediaLockNotification notification)
        {
            State.get.ActiveObject.Schedule(() => { 
                    // The lock is recorded before the client is notified, so the notification
                    // reflects a lock that is already in place.
                    State.get.addMediaLock(media, direction);
                    notification.TraysWithMediaLocked(media, direction);
        			// Clears the captured reference once notified, so the callback is released
        			// after a single use.
        			notification = null;
            });
        }
        /// <summary>
        /// Open remote tray
        /// </summary>
        /// <param name="trayId">Tray identifier (from system capability file)</param>
        public void OpenTray(int trayId)
        {
            State.get.ActiveObject.Schedule(() => { State.get.EiiClient.OpenTray(trayId); });
        }
        /// <summary>
        /// Release sheet from Punch Hole pattern.
        /// To ensure a smooth job output, HoldMedia() should have been used before this function is called
        /// </summary>
        public void ReleaseMedia(MediaInfo media, FeedDirection direction)
        {
            Dus.Fatal("Not implemented");
        }

        /// <summary>
        /// Unassign media from tray - typically as part of editing media configurations
        /// Note that you have to unassign the media in the remote tray in order to change the remote media stock. 
        /// Remote media stock is also changed manually from the remote tray panel.
        /// <remarks>Notification works asynchronously with callback function in ITrayClient interface</remarks>
        /// <see cref="Ixvera.IFace.Dmmi.ITrayClient"/>
        /// </summary>
        public void UnassignMediaToTray(int trayId)
        {
            // Goes through the task queue, like assign, so the two run in the order they were
            // requested.
            State.get.ActiveObject.Schedule(() => { State.InnerData.Tasks.Add(new UnassignMediaTask(trayId)); });
        }
        /// <summary>
        /// Unlock all the locked trays containing media with a specified media catalog identifier. 
        /// Reverts the lock done using LockTraysWithMedia()
        /// </summary>
        public void UnlockTraysWithMedia(MediaInfo media, FeedDirection direction)
        {
            // Has no notification, unlike LockTraysWithMedia.
            State.get.ActiveObject.Schedule(() => { State.get.removeMediaLock(media, direction); });
        }

        public ITrayServer Get()
        {
          // Traces an empty message, which only marks that the call happened.
          Dus.Trace2("");
          return this;
        }
        #endregion
    }
}
