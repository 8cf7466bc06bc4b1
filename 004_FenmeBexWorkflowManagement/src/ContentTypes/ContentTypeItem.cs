/*
 * Content type held as plain values, built either from a live source context or from a package
 * folder's settings XML. It can write itself back to that XML or create itself on a target site.
 * Field schemas are cached in _fields: the package path fills them at once, while the live path
 * leaves them for Fields to fetch under the source context's lock. Upload resolves clashes by id
 * or by name as the options ask, then adds any missing site fields and links them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using FenmeBex.WorkflowManagement.ZipPackage;
using SP = Microsoft.SharePoint.Client;

namespace FenmeBex.WorkflowManagement.ContentTypes
{
    /// <summary>
    /// A site content type with the schemas of its fields. Fields are read from the source site
    /// only when first needed (upload or save), unless the item came from a package.
    /// </summary>
    public class ContentTypeItem : MigrationItem
    {
        private ClientContextEx _sourceContext;
        /// <summary>
        /// Null until loaded from the source; once set, it is never reloaded.
        /// </summary>
        private List<XElement> _fields;

        public string ContentTypeId { get; private set; }
        public string Title { get; private set; }
        public string Group { get; private set; }
        public bool Hidden { get; private set; }
        /// <summary>
        /// Set by ContentTypeManager once all items exist, or read from a Parent element in package
        /// XML. It stays null when the parent is not among the loaded items.
        /// </summary>
        public ContentTypeItem Parent { get; internal set; }
        public string Scope { get; private set; }
        public string Description { get; private set; }

        internal ContentTypeItem(ClientContextEx sourceContext, SP.ContentType ct)
        {
            _sourceContext = sourceContext;
            ContentTypeId = ct.Id.ToString();
            Title = ct.Name;
            Group = ct.Group;
            Hidden = ct.Hidden;
            Scope = ct.Scope;
            Description = ct.Description;
        }

        /// <summary>
        /// Every value comes from the settings element and _fields is filled there, so Fields never
        /// needs the source context, which stays null.
        /// </summary>
        internal ContentTypeItem(PackageFolder folder)
            : this(folder.Settings)
        {
        }

        /// <summary>
        /// A Parent element written by SaveToPackage has no Field or Parent children. A parent
        /// restored from it therefore has an empty field list, no parent of its own, and a null
        /// Group and Description.
        /// </summary>
        private ContentTypeItem(XElement x)
        {
            ContentTypeId = (string)x.Attribute("Id");
            Title = (string)x.Attribute("Name");
            Group = (string)x.Attribute("Group");
            Hidden = (bool)x.Attribute("Hidden");
            Scope = (string)x.Attribute("Scope");
            Description = (string)x.Attribute("Description");
            _fields = x.Elements("Field").ToList();
            if (x.Element("Parent") != null)
                Parent = new ContentTypeItem(x.Element("Parent"));
        }

        internal string ParentId
        {
            // A parent read from a package takes precedence; otherwise the id is derived by
            // ParentIdOf.
            get { return Parent != null ? Parent.ContentTypeId : ParentIdOf(ContentTypeId); }
        }

        /// <summary>
        /// A child id is its parent's id followed by "00" and a GUID, or by two hex digits.
        /// </summary>
        internal static string ParentIdOf(string id)
        {
            // Examples: 0x0101 gives Max(2, 4) = 4 characters, 0x01; 0x01 gives 0x; 0x stays 0x.
            // For 0x0100 followed by 00 and 32 hex digits (length 40), characters 6 and 7 are
            // "00", so the 34-character tail is cut, leaving 0x0100.
            return id.Length > 36 && id.Substring(id.Length - 34, 2) == "00" ? id.Substring(0, id.Length - 34) : id.Substring(0, Math.Max(2, id.Length - 2));
        }

        /// <summary>
        /// Schemas of the fields the content type uses.
        /// </summary>
        internal IEnumerable<XElement> Fields
        {
            get
            {
                if (_fields == null)
                {
                    // The second check inside the lock returns a list another thread loaded while
                    // this one waited, so concurrent callers share one query.
                    lock (_sourceContext.SyncRoot)
                    {
                        if (_fields != null)
                            return _fields;
                        SP.FieldCollection fields = _sourceContext.Web.AvailableContentTypes.GetById(ContentTypeId).Fields;
                        _sourceContext.Load(fields);
                        _sourceContext.ExecuteQuery();
                        _fields = fields.Select(f => XElement.Parse(f.SchemaXml)).ToList();
                    }
                }
                return _fields;
            }
        }

        internal override void SaveToPackage(PackageFolder folder)
        {
            // Reading Fields here makes saving a live item query the source first. Only the
            // parent's id, name, Hidden and Scope are written.
            folder.Settings = new XElement("ContentType", new XAttribute("Id", ContentTypeId), new XAttribute("Name", Title), new XAttribute("Group", Group ?? ""),
                new XAttribute("Hidden", Hidden), new XAttribute("Scope", Scope ?? ""), new XAttribute("Description", Description ?? ""),
                Fields,
                Parent != null ? new XElement("Parent", new XAttribute("Id", Parent.ContentTypeId), new XAttribute("Name", Parent.Title),
                    new XAttribute("Hidden", Parent.Hidden), new XAttribute("Scope", Parent.Scope ?? "")) : null);
        }

        /// <summary>
        /// Creates the content type with its fields on the target site.
        /// </summary>
        public void Upload(ContentTypeUploadOptions options)
        {
            // Every path, including Skip's early return and any exception, reaches the finally
            // block that releases the context.
            ClientContextEx ctx = options.GetContext();
            try
            {
                SP.Web web = ctx.Web;
                SP.ContentTypeCollection cts = web.AvailableContentTypes;
                SP.FieldCollection fields = web.Fields;
                ctx.Load(cts);
                ctx.Load(fields);
                ctx.ExecuteQuery();
                options.OnUpdateProgress(20);

                string title = options.NewContentTypeTitle ?? Title;
                // Without IsCopyOnSameId, a fresh child id under the same parent is generated.
                string id = options.IsCopyOnSameId ? ContentTypeId : NewId();
                SP.ContentType byId = cts.FirstOrDefault(c => c.Id.ToString() == id);
                SP.ContentType byName = cts.FirstOrDefault(c => c.Name == title);
                if (byId != null || byName != null)
                {
                    switch (options.AlreadyExistsAction)
                    {
                        case MigrationItemAlreadyExists.Skip:
                            return;
                        case MigrationItemAlreadyExists.Overwrite:
                            // When a single content type matches both by id and by name, Distinct
                            // leaves one delete.
                            foreach (SP.ContentType c in new[] { byId, byName }.Where(c => c != null).Distinct())
                                cts.GetById(c.Id.ToString()).DeleteObject();
                            ctx.ExecuteQuery();
                            break;
                        case MigrationItemAlreadyExists.Rename:
                            title = UniqueName(title, cts.Select(c => c.Name));
                            id = NewId();
                            break;
                        case MigrationItemAlreadyExists.AddSuffix:
                            // A suffix solves a clash of names; one of ids still throws.
                            if (byId != null)
                                throw new MigrationItemAlreadyExistsException(title, this);
                            // Reached only on a clash of names: the id stays unchanged and only
                            // the title changes.
                            title = UniqueName(title, cts.Select(c => c.Name));
                            break;
                        default:
                            throw new MigrationItemAlreadyExistsException(title, this);
                    }
                }

                // Fields the target site lacks are added to it first, then linked to the new content type.
                Dictionary<string, SP.Field> siteFields = fields.ToDictionary(f => f.InternalName);
                // Keys are internal names. A field the site already has under that Name is reused
                // as it is, not updated.
                foreach (XElement f in Fields.Where(f => !siteFields.ContainsKey((string)f.Attribute("Name"))))
                    siteFields[(string)f.Attribute("Name")] = fields.AddFieldAsXml(f.ToString(), false, SP.AddFieldOptions.AddFieldInternalNameHint);
                SP.ContentType ct = web.ContentTypes.Add(new SP.ContentTypeCreationInformation { Id = id, Name = title, Group = Group, Description = Description });
                // One query adds the missing site fields and the new content type together.
                ctx.ExecuteQuery();
                options.OnUpdateProgress(60);

                foreach (XElement f in Fields)
                    ct.FieldLinks.Add(new SP.FieldLinkCreationInformation { Field = siteFields[(string)f.Attribute("Name")] });
                // Update(true) also pushes the new links down to content types that inherit from
                // this one.
                ct.Update(true);
                ctx.ExecuteQuery();
                options.WriteLog(String.Format("Content type '{0}' ({1}) created on {2}.", title, id, ctx.Url));
                options.OnUpdateProgress(100);
            }
            finally
            {
                options.ReleaseContext(ctx);
            }
        }

        private string NewId()
        {
            // E.g. with ParentId 0x0101, the result is 0x0101 followed by 00 and 32 upper-case hex
            // digits.
            return ParentId + "00" + Guid.NewGuid().ToString("N").ToUpper();
        }
    }

    public class ContentTypeItemCollection : List<ContentTypeItem>
    {
    }
}
