// Stand-in for the SharePoint client object model: the base of the client objects and
// collections, and the exceptions the library throws. See ClientRuntimeContext.cs for the protocol.
namespace Microsoft.SharePoint.Client
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Xml.Linq;

    /// <summary>
    /// A thin wrapper of one element of a web's XML: WebUrl names the web (null for the context's
    /// own), Path is the XPath of the element in it, Element its copy after a load.
    /// </summary>
    public partial class ClientObject
    {
        protected internal ClientObject()
        {
        }

        public ClientRuntimeContext Context { get; private set; }
        internal string WebUrl { get; set; }
        internal string Path { get; set; }
        internal XElement Element { get; set; }

        internal static T Create<T>(ClientRuntimeContext context, string webUrl, string path) where T : ClientObject, new()
        {
            T o = new T();
            o.Context = context;
            o.WebUrl = webUrl;
            o.Path = path;
            return o;
        }

        readonly Dictionary<string, ClientObject> _children = new Dictionary<string, ClientObject>();

        /// <summary>
        /// An object under this one, on the same web; the same one each time a property asks,
        /// so what a load fills is what the caller reads.
        /// </summary>
        protected internal T Child<T>(string path, [CallerMemberName] string property = null) where T : ClientObject, new()
        {
            string key = property + "|" + path;
            ClientObject o;
            if (!_children.TryGetValue(key, out o) || !(o is T))
                _children[key] = o = Create<T>(Context, WebUrl, path);
            return (T)o;
        }

        /// <summary>The operation with this object's web and the given attributes and content.</summary>
        protected internal XElement Operation(string name, params object[] content)
        {
            XElement op = new XElement(name, content);
            if (WebUrl != null)
                op.SetAttributeValue("Web", WebUrl);
            return op;
        }

        /// <summary>How many levels of child elements a load brings (-1 all, 0 attributes only).</summary>
        protected internal virtual int LoadDepth
        {
            get { return 0; }
        }

        protected internal virtual XElement CreateLoadOperation()
        {
            return Operation("Query", new XAttribute("Path", Path), new XAttribute("Depth", LoadDepth));
        }

        /// <summary>Takes the first loaded element; a collection overrides this.</summary>
        protected internal virtual void SetLoaded(XElement result)
        {
            XElement e = result.Elements().FirstOrDefault();
            if (e == null)
                throw new ServerException("The object at " + Path + " does not exist.");
            Element = e;
        }

        /// <summary>A load brings all of an object's properties.</summary>
        public bool IsPropertyAvailable(string propertyName)
        {
            return Element != null;
        }

        XElement Loaded
        {
            get
            {
                if (Element == null)
                    throw new PropertyOrFieldNotInitializedException();
                return Element;
            }
        }

        protected internal string GetString(string name)
        {
            return (string)Loaded.Attribute(name);
        }

        protected internal bool GetBool(string name)
        {
            return string.Equals(GetString(name), "true", StringComparison.OrdinalIgnoreCase);
        }

        protected internal int GetInt(string name)
        {
            string s = GetString(name);
            return string.IsNullOrEmpty(s) ? 0 : int.Parse(s, CultureInfo.InvariantCulture);
        }

        protected internal Guid GetGuid(string name)
        {
            string s = GetString(name);
            return string.IsNullOrEmpty(s) ? Guid.Empty : new Guid(s);
        }

        /// <summary>Dates are kept in UTC, as the real library returns them.</summary>
        protected internal DateTime GetDate(string name)
        {
            string s = GetString(name);
            return string.IsNullOrEmpty(s) ? DateTime.MinValue : DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
    }

    /// <summary>
    /// Path selects the items; after a load each item is an object on its own element, reached by
    /// its Id (or ID) attribute where it has one.
    /// </summary>
    public partial class ClientObjectCollection<T> : ClientObject, IEnumerable<T> where T : ClientObject, new()
    {
        List<T> _items;

        protected internal override int LoadDepth
        {
            get { return new T().LoadDepth; }
        }

        protected internal override void SetLoaded(XElement result)
        {
            Element = result;
            _items = new List<T>();
            int i = 0;
            foreach (XElement e in result.Elements())
            {
                i++;
                T item = CreateItem(e, i);
                item.Element = e;
                _items.Add(item);
            }
        }

        protected internal virtual T CreateItem(XElement e, int position)
        {
            foreach (string name in new[] { "Id", "ID" })
                if (e.Attribute(name) != null)
                    return Child<T>(Path + "[@" + name + "='" + (string)e.Attribute(name) + "']");
            return Child<T>("(" + Path + ")[" + position + "]");
        }

        List<T> Items
        {
            get
            {
                if (_items == null)
                    throw new CollectionNotInitializedException();
                return _items;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public partial class ClientRequestException : Exception
    {
        public ClientRequestException(string message) : base(message)
        {
        }
    }

    public partial class PropertyOrFieldNotInitializedException : ClientRequestException
    {
        public PropertyOrFieldNotInitializedException()
            : base("The property or field has not been initialized. It has not been requested or the request has not been executed. It may need to be explicitly requested.")
        {
        }
    }

    public partial class CollectionNotInitializedException : ClientRequestException
    {
        public CollectionNotInitializedException()
            : base("The collection has not been initialized. It has not been requested or the request has not been executed. It may need to be explicitly requested.")
        {
        }
    }

    public partial class ServerException : Exception
    {
        public ServerException(string message) : base(message)
        {
        }
    }

    public partial class ServerUnauthorizedAccessException : ServerException
    {
        public ServerUnauthorizedAccessException(string message) : base(message)
        {
        }
    }
}
