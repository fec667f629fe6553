// Stand-in for the controller's persistence service (Ixvera.IFace.Persisti): a resource tree
// kept in an XML file. A resource is an element, its attributes are the element's attributes
// and a path is element names joined by '/'. Each connection reads the file; each change is
// written to it at once, so it survives a restart. Booleans are stored as "1" and "0".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Ixvera.IFace.Persisti
{
    public interface IPersist
    {
        IServerSession RegisterClient(string clientName);
    }

    public interface IServerSession
    {
        void UnregisterClient();
        IResource GetResourceByPath(string path, out bool success);
    }

    public interface IResource
    {
        List<IResource> GetAllChildResources();
        IResource GetChildResource(string name);
        bool HasAttribute(string name);
        int GetIntAttribute(string name);
        bool GetBooleanAttribute(string name);
        string GetStringAttribute(string name);
        void SetMultipleAttributeByPath(List<AttributeItemByPath> items);
    }

    public class AttributeItemByPath
    {
        /// <summary>Element names below the resource, then the attribute name, joined by '/'.</summary>
        public string Path;
        public string Value;
    }

    public static class PersistConnector
    {
        /// <summary>The persisted data; by default the copy of Persist.xml beside the program.</summary>
        public static string File = System.IO.Path.Combine(AppContext.BaseDirectory, "Persist.xml");

        public static IPersist Connect() { return new PersistServer(File); }

        private class PersistServer : IPersist, IServerSession
        {
            private readonly string mFile;
            private readonly XDocument mDocument;

            internal PersistServer(string file)
            {
                mFile = file;
                mDocument = XDocument.Load(file);
            }

            public IServerSession RegisterClient(string clientName) { return this; }

            /// <summary>Nothing is held per client.</summary>
            public void UnregisterClient() { }

            public IResource GetResourceByPath(string path, out bool success)
            {
                XElement element = Find(mDocument.Root, path);
                success = element != null;
                return success ? new Resource(this, element) : null;
            }

            internal static XElement Find(XElement element, string path)
            {
                foreach (string name in path.Split('/'))
                    element = element?.Element(name);
                return element;
            }

            internal void Save() { mDocument.Save(mFile); }
        }

        private class Resource : IResource
        {
            private readonly PersistServer mServer;
            private readonly XElement mElement;

            internal Resource(PersistServer server, XElement element)
            {
                mServer = server;
                mElement = element;
            }

            public List<IResource> GetAllChildResources()
            {
                return mElement.Elements().Select(e => (IResource)new Resource(mServer, e)).ToList();
            }

            public IResource GetChildResource(string name)
            {
                XElement child = mElement.Element(name);
                return child == null ? null : new Resource(mServer, child);
            }

            public bool HasAttribute(string name) { return mElement.Attribute(name) != null; }

            public int GetIntAttribute(string name) { return (int)mElement.Attribute(name); }

            public bool GetBooleanAttribute(string name) { return (string)mElement.Attribute(name) == "1"; }

            public string GetStringAttribute(string name) { return (string)mElement.Attribute(name); }

            public void SetMultipleAttributeByPath(List<AttributeItemByPath> items)
            {
                foreach (AttributeItemByPath item in items)
                {
                    int split = item.Path.LastIndexOf('/');
                    XElement element = split < 0 ? mElement : PersistServer.Find(mElement, item.Path.Substring(0, split));
                    element.SetAttributeValue(item.Path.Substring(split + 1), item.Value);
                }
                mServer.Save();
            }
        }
    }
}
