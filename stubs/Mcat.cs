// Stand-in for the controller's media catalog service (Ixvera.IFace.Mcat): media entries and
// media families with their print modes, kept in an XML file. Each connection reads the file;
// an iterator returns the entries that match every field of its query, and a commit writes
// the updated entries back to the file, so later look-ups see them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Ixvera.IFace.Devicecontrol;

namespace Ixvera.IFace.Mcat
{
    public enum CommitResult { MCatCommitOk, MCatCommitErrorOther }

    public static class MediaConstants
    {
        /// <summary>The accuracy a 40-sample thickness window gives.</summary>
        public const int MEDIUM_THICKNESS_ACCURACY = 50;
    }

    public interface IClientSession
    {
        void CatalogChanged();
        void SpecialMediaChanged(SpecialMediaId identifier);
    }

    public interface IMediaCatalog
    {
        IServerSession RegisterClient(string clientName, IClientSession client);
    }

    public interface IServerSession
    {
        IMediaIterator OpenCatalog();
        MediaFamilyManager GetMediaFamilyManager();
    }

    public interface IMediaIterator
    {
        void SetMediaQuery(MediaQuery query);
        /// <summary>Moves to the next matching entry; false when there is none.</summary>
        bool NextMedia();
        /// <summary>Moves to the next matching entry and hands out a copy of it.</summary>
        bool GetNextMedia(ref Media media);
        /// <summary>Replaces the entry the iterator stands on, once committed.</summary>
        void UpdateMedia(Media media);
        CommitResult Commit();
    }

    public class MediaQuery
    {
        public string Name;
        public string Type;
        public string ColorName;
        public int CycleLength;
        public bool IsInsert;
        public bool IsTab;
        public int PunchCount;
        public int MinLength, MaxLength;
        public int MinWidth, MaxWidth;
        public int MinWeight, MaxWeight;
    }

    public class Media
    {
        public string Name;
        public string Type;
        public string ColorName;
        public int CycleLength;
        public bool IsInsert;
        public bool IsTab;
        public int PunchCount;
        public int Length;
        public int Width;
        public int Weight;
        public int? Thickness;
        public int? ThicknessAccuracy;
        public List<string> GenericParameters = new List<string>();
        public List<string> MediaParameters = new List<string>();
        public List<string> AdjustmentParameters = new List<string>();

        internal Media(XElement e)
        {
            Name = (string)e.Attribute("Name");
            Type = (string)e.Attribute("Type");
            ColorName = (string)e.Attribute("ColorName");
            CycleLength = (int)e.Attribute("CycleLength");
            IsInsert = (bool)e.Attribute("IsInsert");
            IsTab = (bool)e.Attribute("IsTab");
            PunchCount = (int)e.Attribute("PunchCount");
            Length = (int)e.Attribute("Length");
            Width = (int)e.Attribute("Width");
            Weight = (int)e.Attribute("Weight");
            Thickness = (int?)e.Attribute("Thickness");
            ThicknessAccuracy = (int?)e.Attribute("ThicknessAccuracy");
        }

        internal void Store(XElement e)
        {
            e.SetAttributeValue("Name", Name);
            e.SetAttributeValue("Type", Type);
            e.SetAttributeValue("ColorName", ColorName);
            e.SetAttributeValue("CycleLength", CycleLength);
            e.SetAttributeValue("IsInsert", IsInsert);
            e.SetAttributeValue("IsTab", IsTab);
            e.SetAttributeValue("PunchCount", PunchCount);
            e.SetAttributeValue("Length", Length);
            e.SetAttributeValue("Width", Width);
            e.SetAttributeValue("Weight", Weight);
            e.SetAttributeValue("Thickness", Thickness);
            e.SetAttributeValue("ThicknessAccuracy", ThicknessAccuracy);
        }

        internal bool Matches(MediaQuery q)
        {
            return Name == q.Name && Type == q.Type && ColorName == q.ColorName && CycleLength == q.CycleLength
                && IsInsert == q.IsInsert && IsTab == q.IsTab && PunchCount == q.PunchCount
                && q.MinLength <= Length && Length <= q.MaxLength
                && q.MinWidth <= Width && Width <= q.MaxWidth
                && q.MinWeight <= Weight && Weight <= q.MaxWeight;
        }
    }

    public class MediaPrintModeDescriptor
    {
        public string Name;
        public bool Enabled;
    }

    public class MediaPrintMode
    {
        public MediaPrintModeDescriptor Descriptor;
    }

    public class MediaFamilyInfo
    {
        public List<MediaPrintMode> MediaPrintModes;
    }

    public class MediaFamilyInterface
    {
        private readonly XElement mFamily;

        internal MediaFamilyInterface(XElement family) { mFamily = family; }

        public MediaFamilyInfo GetMediaFamilyInfo()
        {
            return new MediaFamilyInfo
            {
                MediaPrintModes = mFamily.Elements("PrintMode").Select(p => new MediaPrintMode
                {
                    Descriptor = new MediaPrintModeDescriptor { Name = (string)p.Attribute("Name"), Enabled = (bool)p.Attribute("Enabled") }
                }).ToList()
            };
        }
    }

    public class MediaFamilyInterfaceResult
    {
        public MediaFamilyInterface MediaFamilyInterface;
    }

    public class MediaFamilyManager
    {
        private readonly XElement mCatalog;

        internal MediaFamilyManager(XElement catalog) { mCatalog = catalog; }

        public MediaFamilyInterfaceResult GetMediaFamilyInterface(string name)
        {
            XElement family = mCatalog.Elements("MediaFamily").Single(f => (string)f.Attribute("Name") == name);
            return new MediaFamilyInterfaceResult { MediaFamilyInterface = new MediaFamilyInterface(family) };
        }
    }

    public static class MediaCatalogConnector
    {
        /// <summary>The catalog; by default the copy of MediaCatalog.xml beside the program.</summary>
        public static string File = System.IO.Path.Combine(AppContext.BaseDirectory, "MediaCatalog.xml");

        public static IMediaCatalog Connect() { return new MediaCatalog(File); }

        /// <summary>Nothing is held per connection.</summary>
        public static void Disconnect(IMediaCatalog server) { }

        private class MediaCatalog : IMediaCatalog, IServerSession
        {
            private readonly string mFile;
            private readonly XDocument mDocument;

            internal MediaCatalog(string file)
            {
                mFile = file;
                mDocument = XDocument.Load(file);
            }

            public IServerSession RegisterClient(string clientName, IClientSession client) { return this; }

            public IMediaIterator OpenCatalog() { return new MediaIterator(this); }

            public MediaFamilyManager GetMediaFamilyManager() { return new MediaFamilyManager(mDocument.Root); }

            internal IEnumerable<XElement> Entries() { return mDocument.Root.Elements("Media"); }

            internal void Save() { mDocument.Save(mFile); }
        }

        private class MediaIterator : IMediaIterator
        {
            private readonly MediaCatalog mCatalog;
            private readonly Dictionary<XElement, Media> mUpdates = new Dictionary<XElement, Media>();
            private IEnumerator<XElement> mMatches;

            internal MediaIterator(MediaCatalog catalog) { mCatalog = catalog; }

            public void SetMediaQuery(MediaQuery query)
            {
                mMatches = mCatalog.Entries().Where(e => new Media(e).Matches(query)).GetEnumerator();
            }

            public bool NextMedia() { return mMatches.MoveNext(); }

            public bool GetNextMedia(ref Media media)
            {
                if (!NextMedia())
                    return false;
                media = new Media(mMatches.Current);
                return true;
            }

            public void UpdateMedia(Media media) { mUpdates[mMatches.Current] = media; }

            public CommitResult Commit()
            {
                foreach (KeyValuePair<XElement, Media> update in mUpdates)
                    update.Value.Store(update.Key);
                mUpdates.Clear();
                mCatalog.Save();
                return CommitResult.MCatCommitOk;
            }
        }
    }
}
