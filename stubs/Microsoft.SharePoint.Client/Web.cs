// Stand-in for the SharePoint client object model: webs, site, users, lists, content types and
// fields, read from the stand-in server's web XML (see ClientRuntimeContext.cs).
namespace Microsoft.SharePoint.Client
{
    using System;
    using System.Xml.Linq;

    /// <summary>
    /// Only three of the client library's ListTemplateType members are here, with the same numbers;
    /// other templates, such as GenericList, have no name in this stub.
    /// </summary>
    public enum ListTemplateType
    {
        DocumentLibrary = 101,
        Tasks = 107,
        WorkflowHistory = 140
    }

    public partial class Web : ClientObject
    {
        public string Title { get { return GetString("Title"); } }
        public string ServerRelativeUrl { get { return GetString("ServerRelativeUrl"); } }

        public WebCollection Webs { get { return Child<WebCollection>(null); } }
        public User CurrentUser { get { return Child<User>(null); } }
        public ListCollection Lists { get { return Child<ListCollection>(Path + "/Lists/List"); } }
        public FieldCollection Fields { get { return Child<FieldCollection>(Path + "/Fields/Field"); } }
        public ContentTypeCollection ContentTypes { get { return Child<ContentTypeCollection>(Path + "/ContentTypes/ContentType"); } }

        /// <summary>The content types of this web and of the webs above it.</summary>
        public ContentTypeCollection AvailableContentTypes
        {
            get
            {
                ContentTypeCollection c = Child<ContentTypeCollection>(Path + "/ContentTypes/ContentType");
                c.Inherit = true;
                return c;
            }
        }
    }

    /// <summary>The child webs; each item is the root of its own web.</summary>
    public partial class WebCollection : ClientObjectCollection<Web>
    {
        protected internal override XElement CreateLoadOperation()
        {
            return Operation("Webs");
        }

        protected internal override Web CreateItem(XElement e, int position)
        {
            return Create<Web>(Context, (string)e.Attribute("ServerRelativeUrl"), "/Web");
        }
    }

    public partial class Site : ClientObject
    {
        public string Url { get { return GetString("Url"); } }

        protected internal override XElement CreateLoadOperation()
        {
            return Operation("Site");
        }
    }

    public partial class User : ClientObject
    {
        public string LoginName { get { return GetString("LoginName"); } }

        protected internal override XElement CreateLoadOperation()
        {
            return Operation("CurrentUser");
        }
    }

    public partial class List : ClientObject
    {
        public Guid Id { get { return GetGuid("Id"); } }
        public string Title { get { return GetString("Title"); } }
        public bool Hidden { get { return GetBool("Hidden"); } }
        public DateTime Created { get { return GetDate("Created"); } }
        public int BaseTemplate { get { return GetInt("BaseTemplate"); } }

        public FieldCollection Fields { get { return Child<FieldCollection>(Path + "/Fields/Field"); } }
        public ContentTypeCollection ContentTypes { get { return Child<ContentTypeCollection>(Path + "/ContentTypes/ContentType"); } }
    }

    public partial class ListCollection : ClientObjectCollection<List>
    {
    }

    public partial class ContentTypeId
    {
        /// <summary>
        /// Unlike the client library's ContentTypeId, this one has no StringValue property;
        /// ToString gives the ID string, as there.
        /// </summary>
        readonly string _value;

        public ContentTypeId(string value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return _value;
        }
    }

    /// <summary>A content type, as SharePoint's ContentType element (ID, Name, FieldRefs).</summary>
    public partial class ContentType : ClientObject
    {
        protected internal override int LoadDepth
        {
            get { return -1; }
        }

        public ContentTypeId Id { get { return new ContentTypeId(GetString("ID")); } }
        public string Name { get { return GetString("Name"); } }
    }

    public partial class ContentTypeCollection : ClientObjectCollection<ContentType>
    {
        internal bool Inherit { get; set; }

        protected internal override XElement CreateLoadOperation()
        {
            XElement op = base.CreateLoadOperation();
            if (Inherit)
                op.SetAttributeValue("Inherit", "true");
            return op;
        }
    }

    /// <summary>A field; its element is the field's schema (SharePoint's Field element).</summary>
    public partial class Field : ClientObject
    {
        protected internal override int LoadDepth
        {
            get { return -1; }
        }

        public Guid Id { get { return GetGuid("ID"); } }
        public string InternalName { get { return GetString("Name"); } }
        public string Title { get { return GetString("DisplayName"); } }
    }

    public partial class FieldCollection : ClientObjectCollection<Field>
    {
    }
}

namespace Microsoft.SharePoint.Client.Utilities
{
    using System;
    using System.Globalization;
    using System.Xml.Linq;

    public enum DateTimeFormat
    {
        ISO8601
    }

    public static partial class Utility
    {
        /// <summary>The web formats the date; the value is there after ExecuteQuery.</summary>
        public static ClientResult<string> FormatDateTime(ClientRuntimeContext context, Web web, DateTime datetime, DateTimeFormat format)
        {
            ClientResult<string> result = new ClientResult<string>();
            // The format argument is ignored, and this stub's DateTimeFormat has only ISO8601,
            // where the client library's enum also has DateOnly, DateTime and others; the answer
            // is always the server's UTC form.
            XElement op = web.Operation("FormatDateTime", new XAttribute("Value", datetime.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture)));
            context.Queue(op, r => result.Value = r.Value);
            return result;
        }
    }
}
