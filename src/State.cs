/*
 * Holds the tray module's shared state as a single instance reachable through State.get, with its
 * mutable data kept in an Inner object created by the active object. Media locks are stored as
 * RegisteredMedia pairs of media and feed direction, and each lock change recomputes every tray's
 * in-use flag. The Report methods deliver tray and paper-amount changes to registered clients.
 * When called outside the active object, they reschedule themselves on it.
 */
namespace Ixvera.Dvcprx.Dmms.Tray
{
    using Ixvera.IFace.AO;
    using Ixvera.Proglibs.Dus;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Value key for the lock set: two instances are equal when both Media and Direction are equal.
    /// This relies on MediaInfo's own Equals and GetHashCode.
    /// </summary>
    public class RegisteredMedia
    {
        public Ixvera.IFace.Dmmi.MediaInfo Media;
        public Ixvera.IFace.Dmmi.FeedDirection Direction;
        public RegisteredMedia(Ixvera.IFace.Dmmi.MediaInfo media, Ixvera.IFace.Dmmi.FeedDirection feedDirection)
        {
            Media = media;
            Direction = feedDirection;
        }
        public override bool Equals(object obj)
        {
            Dus.Assert(obj != null, "");
            RegisteredMedia cmp = (RegisteredMedia) obj;
            return cmp.Media.Equals(this.Media) && cmp.Direction.Equals(this.Direction);
        }
        public override int GetHashCode()
        {
            // Adds the two hashes, which stays consistent with Equals, so equal pairs land in the
            // same HashSet bucket.
            return Media.GetHashCode() + Direction.GetHashCode();
        }
    }

    public class State : IDisposable
    {
        private Ixvera.IFace.AO.Inner<Inner> inner;
        internal static State get { get; private set; }
        internal IActiveObject ActiveObject { get; private set; }

        internal static Inner InnerData { get { return get.inner.Value; } }

        internal EiiClient EiiClient;
        internal PersistClient PersistClient;

        internal McatClient McatClient;
        internal SystemConfigClient SystemConfigClient;

        public State(IActiveObject activeobject)
        {
            ActiveObject = activeobject;
            inner = ActiveObject.CreateInner(new Inner());
            // Only one State may exist at a time; Dispose clears the slot so that a new one can be
            // constructed.
            Dus.Assert(State.get == null, "State already set");
            State.get = this;

        }

        public void Dispose()
        {
            State.get = null;
        }

        internal void addMediaLock(Ixvera.IFace.Dmmi.MediaInfo media, Ixvera.IFace.Dmmi.FeedDirection feedDirection)
        {
            // lockedMedia is a HashSet, so locking the same media and direction twice stores one
            // entry, and a single removeMediaLock releases it.
            InnerData.lockedMedia.Add(new RegisteredMedia(media,feedDirection));
            UpdateInUseStatuses();
        }

        internal void removeMediaLock(Ixvera.IFace.Dmmi.MediaInfo media, Ixvera.IFace.Dmmi.FeedDirection feedDirection)
        {
            InnerData.lockedMedia.Remove(new RegisteredMedia(media,feedDirection));
            UpdateInUseStatuses();
        }


        internal void UpdateInUseStatuses(bool notify = true)
        {
            foreach (TrayInfo info in InnerData.trayInfoData.Values)
            {
                // A tray counts as in use only if it has a defined sheet and its current media and
                // direction match a lock. With notify false, flags and LEDs still update but
                // clients receive no report.
                info.UpdateInUse(info.SheetDefined && InnerData.lockedMedia.Contains(new RegisteredMedia(info.Tray.Media, info.Tray.Direction)), notify);
            }
        }

        internal bool IsTrayKnown(int trayId)
        {
            return InnerData.trayInfoData.ContainsKey(trayId);
        }

        public TrayInfo GetTrayInfo(int trayId)
        {
            Dus.Assert(InnerData.trayInfoData.ContainsKey(trayId), "Tray not found");
            return InnerData.trayInfoData[trayId];
        }

        internal void Report_TrayInfoChanged(int trayId)
        {
            // Outside the active object's scheduled context, the call reposts itself. The tray
            // info is read when the scheduled call runs, so clients get the state current at
            // delivery, not at the time of the report.
            if (ActiveObject.IsScheduled)
            {
                TrayInfo info = null;
                Dus.Assert(InnerData.trayInfoData.TryGetValue(trayId, out info), "Tray id " + trayId + " not found");
                InnerData.clients.ForEach((c) => { c.TrayInfoChanged(trayId, info.Tray); });
            }
            else
            {
                ActiveObject.Schedule(() => { Report_TrayInfoChanged(trayId); });
            }
        }

        internal void Report_PaperAmountChanged(int trayId)
        {
            if (ActiveObject.IsScheduled)
            {
                TrayInfo info = null;
                Dus.Assert(InnerData.trayInfoData.TryGetValue(trayId, out info), "Tray id " + trayId + " not found");
                InnerData.clients.ForEach((c) => { c.PaperAmountChanged(trayId, info.Amount); });
            }
            else
            {
                ActiveObject.Schedule(() => { Report_PaperAmountChanged(trayId); });
            }
        }


        internal class Inner
        {
            internal TaskQueue Tasks = new TaskQueue();
            public List<Ixvera.IFace.Dmmi.ITrayClient> clients = new List<Ixvera.IFace.Dmmi.ITrayClient>();
            public List<Ixvera.IFace.Dmmi.IQaMediaInfoClient> qaclients = new List<Ixvera.IFace.Dmmi.IQaMediaInfoClient>();

            public Dictionary<int, TrayInfo> trayInfoData = new Dictionary<int, TrayInfo>();
            public HashSet<RegisteredMedia> lockedMedia = new HashSet<RegisteredMedia>();
        }
    }
}
