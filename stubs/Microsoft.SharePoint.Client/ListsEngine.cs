// Stand-in for the SharePoint client object model: the members the migration engine calls for
// lists, their items, fields and content types, and subsites (see ClientRuntimeContext.cs). A
// list keeps Fields, ContentTypes and Items (Item elements, one attribute per field value); a
// content type its FieldRefs.
namespace Microsoft.SharePoint.Client
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Only two of the library's values are defined here; the real enum also has options such as
    /// AddToDefaultContentType and AddFieldToDefaultView.
    /// </summary>
    public enum AddFieldOptions
    {
        DefaultValue = 0,
        AddFieldInternalNameHint = 8
    }

    public partial class Web
    {
        public string Url { get { return GetString("Url"); } }
        public DateTime LastItemModifiedDate { get { return GetDate("LastItemModifiedDate"); } }
    }

    public partial class List
    {
        public string Description { get { return GetString("Description"); } }
        public int ItemCount { get { return GetInt("ItemCount"); } }
        public DateTime LastItemModifiedDate { get { return GetDate("LastItemModifiedDate"); } }

        /// <summary>Known once the list is loaded.</summary>
        public Folder RootFolder
        {
            get
            {
                // The library hands back a folder object to load even when the list is not loaded;
                // here GetString throws PropertyOrFieldNotInitializedException first.
                Folder f = Child<Folder>(GetString("RootFolder"));
                f.SetLoaded(null);
                return f;
            }
        }

        /// <summary>
        /// The CAML query is ignored and every item of the list comes back, whereas the library
        /// applies the query's view, filter and row limit.
        /// </summary>
        public ListItemCollection GetItems(CamlQuery query)
        {
            return Child<ListItemCollection>(Path + "/Items/Item");
        }

        /// <summary>The item is added by its Update.</summary>
        public ListItem AddItem(ListItemCreationInformation info)
        {
            ListItem item = Create<ListItem>(Context, WebUrl, Path + "/Items");
            item.ListRootFolder = GetString("RootFolder");
            return item;
        }

        public void DeleteObject()
        {
            Context.Queue(Operation("Delete", new XAttribute("Path", Path)), null);
        }
    }

    public partial class ListCollection
    {
        public List GetById(Guid id)
        {
            return Child<List>(Path + "[@Id='" + id.ToString("B") + "']");
        }

        /// <summary>A new list has no fields, content types or items; they are added to it.</summary>
        public List Add(ListCreationInformation info)
        {
            Guid id = Guid.NewGuid();
            string now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            XElement e = new XElement("List", new XAttribute("Id", id.ToString("B")), new XAttribute("Title", info.Title),
                new XAttribute("Description", info.Description ?? ""), new XAttribute("BaseTemplate", info.TemplateType), new XAttribute("Hidden", "false"),
                new XAttribute("RootFolder", (info.TemplateType == (int)ListTemplateType.DocumentLibrary ? "" : "Lists/") + info.Title),
                new XAttribute("Created", now), new XAttribute("LastItemModifiedDate", now),
                new XElement("Fields"), new XElement("ContentTypes"), new XElement("Items"), new XElement("WorkflowAssociations"));
            List list = GetById(id);
            Context.Queue(Operation("Add", new XAttribute("Path", Parent(Path)), e), list.SetLoaded);
            return list;
        }
    }

    public partial class ListCreationInformation
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public int TemplateType { get; set; }
    }

    public partial class Field
    {
        /// <summary>The field's element is its schema.</summary>
        public string SchemaXml
        {
            get
            {
                GetString("ID");
                return Element.ToString(SaveOptions.DisableFormatting);
            }
        }
    }

    public partial class FieldCollection
    {
        /// <summary>
        /// addToDefaultView and options are ignored here; the library uses them to put the field in
        /// the default view and in content types.
        /// </summary>
        public Field AddFieldAsXml(string schemaXml, bool addToDefaultView, AddFieldOptions options)
        {
            XElement e = XElement.Parse(schemaXml);
            if (e.Attribute("ID") == null)
                e.SetAttributeValue("ID", Guid.NewGuid().ToString("B"));
            Field f = Child<Field>(Path + "[@ID='" + (string)e.Attribute("ID") + "']");
            Context.Queue(Operation("Add", new XAttribute("Path", Parent(Path)), e), f.SetLoaded);
            return f;
        }
    }

    public partial class ContentType
    {
        public string Group { get { return GetString("Group"); } }
        public bool Hidden { get { return GetBool("Hidden"); } }
        public string Description { get { return GetString("Description"); } }

        /// <summary>The server-relative URL of the web the content type belongs to.</summary>
        public string Scope { get { return new Uri(Context.Url).AbsolutePath.TrimEnd('/') + (WebUrl ?? ""); } }

        /// <summary>The fields its FieldRefs name, from the fields of its web or list.</summary>
        public FieldCollection Fields
        {
            get { return Child<FieldCollection>(Path.Substring(0, Path.LastIndexOf("/ContentTypes/")) + "/Fields/Field[@ID=" + Path + "/FieldRefs/FieldRef/@ID]"); }
        }

        public FieldLinkCollection FieldLinks { get { return Child<FieldLinkCollection>(Path + "/FieldRefs/FieldRef"); } }

        /// <summary>Changes are stored as they are made; nothing is left to send.</summary>
        public void Update(bool updateChildren)
        {
        }

        public void DeleteObject()
        {
            Context.Queue(Operation("Delete", new XAttribute("Path", Path)), null);
        }
    }

    public partial class ContentTypeCollection
    {
        public ContentType GetById(string contentTypeId)
        {
            return Child<ContentType>(Path + "[@ID='" + contentTypeId + "']");
        }

        public ContentType Add(ContentTypeCreationInformation info)
        {
            // XAttribute throws on a null value, so info.Id must be set here; the library can
            // instead derive the id from a parent content type.
            XElement e = new XElement("ContentType", new XAttribute("ID", info.Id), new XAttribute("Name", info.Name),
                new XAttribute("Group", info.Group ?? ""), new XAttribute("Description", info.Description ?? ""), new XElement("FieldRefs"));
            ContentType ct = GetById(info.Id);
            Context.Queue(Operation("Add", new XAttribute("Path", Parent(Path)), e), ct.SetLoaded);
            return ct;
        }

        /// <summary>Adds a copy of a loaded site content type, with a list content type id under it.</summary>
        public ContentType AddExistingContentType(ContentType contentType)
        {
            XElement e = new XElement(contentType.Element);
            e.SetAttributeValue("ID", contentType.Id + "00" + Guid.NewGuid().ToString("N").ToUpperInvariant());
            ContentType ct = GetById((string)e.Attribute("ID"));
            Context.Queue(Operation("Add", new XAttribute("Path", Parent(Path)), e), ct.SetLoaded);
            return ct;
        }
    }

    public partial class ContentTypeCreationInformation
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Group { get; set; }
        public string Description { get; set; }
    }

    public partial class FieldLink : ClientObject
    {
    }

    public partial class FieldLinkCollection : ClientObjectCollection<FieldLink>
    {
        public FieldLink Add(FieldLinkCreationInformation info)
        {
            FieldLink link = Child<FieldLink>(Path + "[@ID='" + info.Field.Id.ToString("B") + "']");
            Context.Queue(Operation("Add", new XAttribute("Path", Parent(Path)),
                new XElement("FieldRef", new XAttribute("ID", info.Field.Id.ToString("B")), new XAttribute("Name", info.Field.InternalName))), link.SetLoaded);
            return link;
        }
    }

    public partial class FieldLinkCreationInformation
    {
        public Field Field { get; set; }
    }

    public partial class CamlQuery
    {
        public static CamlQuery CreateAllItemsQuery()
        {
            return new CamlQuery();
        }
    }

    public partial class ListItemCreationInformation
    {
    }

    /// <summary>A list item: its field values are the attributes of its Item element.</summary>
    public partial class ListItem : ClientObject
    {
        readonly Dictionary<string, object> _changes = new Dictionary<string, object>();

        internal string ListRootFolder { get; set; }

        public AttachmentCollection AttachmentFiles
        {
            get
            {
                AttachmentCollection c = Child<AttachmentCollection>(Path + "/Attachments/Attachment");
                c.Item = this;
                return c;
            }
        }

        public Dictionary<string, object> FieldValues
        {
            // Every value comes back as a string here; the library gives typed values such as
            // dates, numbers and lookup values.
            get { return Element.Attributes().ToDictionary(a => a.Name.LocalName, a => (object)a.Value); }
        }

        public object this[string fieldName]
        {
            // Only a setter exists here; the library's indexer also reads a field value.
            set { _changes[fieldName] = value; }
        }

        /// <summary>Adds the item made by its list's AddItem, with the next ID.</summary>
        public void Update()
        {
            // Each call queues an Add and never a change, whereas the library's Update also saves
            // new values on an existing item.
            XElement values = new XElement("Item",
                _changes.Select(c => new XAttribute(c.Key, Convert.ToString(c.Value, CultureInfo.InvariantCulture))),
                new XElement("Attachments"));
            Context.Queue(Operation("Add", new XAttribute("Path", Path), new XAttribute("AutoId", "ID"), values), r =>
            {
                SetLoaded(r);
                Path += "/Item[@ID='" + GetString("ID") + "']";
            });
            _changes.Clear();
        }
    }

    public partial class ListItemCollection : ClientObjectCollection<ListItem>
    {
    }

    public partial class Attachment : ClientObject
    {
        public string FileName { get { return GetString("FileName"); } }
    }

    /// <summary>An item's attachments: files in its list's Attachments/ID folder, named in its Attachments element.</summary>
    public partial class AttachmentCollection : ClientObjectCollection<Attachment>
    {
        internal ListItem Item { get; set; }

        protected internal override Attachment CreateItem(XElement e, int position)
        {
            return Child<Attachment>(Path + "[@FileName='" + (string)e.Attribute("FileName") + "']");
        }

        /// <summary>Attaches a file to an item added with its list's AddItem.</summary>
        public Attachment Add(AttachmentCreationInformation info)
        {
            System.IO.MemoryStream data = new System.IO.MemoryStream();
            info.ContentStream.CopyTo(data);
            Context.Queue(Operation("WriteFile", new XAttribute("Path", Item.ListRootFolder + "/Attachments/" + Item.GetString("ID") + "/" + info.FileName),
                Convert.ToBase64String(data.ToArray())), null);
            Attachment a = Child<Attachment>(Path + "[@FileName='" + info.FileName + "']");
            Context.Queue(Operation("Add", new XAttribute("Path", Parent(Path)), new XElement("Attachment", new XAttribute("FileName", info.FileName))), a.SetLoaded);
            return a;
        }
    }

    public partial class AttachmentCreationInformation
    {
        public string FileName { get; set; }
        public System.IO.Stream ContentStream { get; set; }
    }

    public partial class ClientObject
    {
        /// <summary>The path of the element that holds the ones at the given path.</summary>
        internal static string Parent(string path)
        {
            return path.Substring(0, path.LastIndexOf('/'));
        }
    }
}
