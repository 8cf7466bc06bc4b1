/*
 * A list or library held as plain values, built from a live source context or a package folder. It
 * can save itself to a package or recreate itself on a target site. Item data sits in one Items
 * XML element, filled lazily from the source under its lock. ReadFile fetches each document or
 * attachment by the same relative Url from either place. Upload creates the list, adds the fields
 * it lacks with lookups remapped to target list ids, and attaches the already uploaded site
 * content types. It then adds items in batches of 50, together with their files and attachments.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FenmeBex.WorkflowManagement.ContentTypes;
using FenmeBex.WorkflowManagement.Workflows;
using FenmeBex.WorkflowManagement.ZipPackage;
using FenmeBex.WorkflowMigrator.Common;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using SP = Microsoft.SharePoint.Client;

namespace FenmeBex.WorkflowManagement.Lists
{
    /// <summary>
    /// List and GenericList share one value, so either name parses to the same member.
    /// </summary>
    public enum ListItemType
    {
        GenericList,
        List = GenericList,
        DocumentLibrary,
        /// <summary>
        /// Given to every hidden list, whatever its template.
        /// </summary>
        Other,
    }

    /// <summary>
    /// A list or library of a site: its settings, the schemas of its fields and the site content
    /// types of its own. Items (with their documents and attachments) and workflows are read from
    /// the source site only when needed (upload or save), unless the list came from a package.
    /// </summary>
    public class ListItem : MigrationItem
    {
        /// <summary>
        /// Null for a list read from a package, where _folder is set instead. ReadFile and
        /// GetAssociatedWorkflows test _folder first, and Items tests _items first.
        /// </summary>
        private ClientContextEx _sourceContext;
        /// <summary>
        /// Set only by the package constructor; its Files subfolder holds the item documents and
        /// attachments.
        /// </summary>
        private PackageFolder _folder;
        /// <summary>
        /// Null until Items first reads from the source; the package constructor fills it from the
        /// saved Items element.
        /// </summary>
        private XElement _items;
        /// <summary>
        /// Server-relative root folder of the source list; the file Urls in the item XML are
        /// relative to it.
        /// </summary>
        private string _rootFolderUrl;

        public Guid Id { get; private set; }
        public string Title { get; private set; }
        public ListItemType Type { get; private set; }
        public int ItemCount { get; private set; }
        public DateTime TimeLastModified { get; private set; }
        public string Description { get; private set; }
        public string ItemSourceDisplayName { get; private set; }
        public ContentTypeItemCollection ContentTypes { get; private set; }

        internal int BaseTemplate { get; private set; }
        /// <summary>
        /// Upload and LookupListTitles read the Name, DisplayName, ReadOnly, Type and ListTitle
        /// attributes of these schemas.
        /// </summary>
        internal List<XElement> Fields { get; private set; }

        /// <summary>
        /// How many lookups deep the list is: 0 when it looks up no other list.
        /// </summary>
        internal int Depth { get; set; }

        internal ListItem(ClientContextEx sourceContext, SP.List list, SP.FieldCollection fields, IEnumerable<ContentTypeItem> contentTypes)
        {
            _sourceContext = sourceContext;
            ItemSourceDisplayName = sourceContext.Url;
            _rootFolderUrl = list.RootFolder.ServerRelativeUrl;
            Id = list.Id;
            Title = list.Title;
            // Hidden is tested first, so a hidden library is Other too. Only base template
            // DocumentLibrary counts as a library; any other visible template becomes GenericList.
            Type = list.Hidden ? ListItemType.Other : list.BaseTemplate == (int)SP.ListTemplateType.DocumentLibrary ? ListItemType.DocumentLibrary : ListItemType.GenericList;
            ItemCount = list.ItemCount;
            TimeLastModified = list.LastItemModifiedDate;
            Description = list.Description;
            BaseTemplate = list.BaseTemplate;
            ContentTypes = new ContentTypeItemCollection();
            ContentTypes.AddRange(contentTypes);
            // Schemas are parsed once here, from fields the caller has already loaded.
            Fields = fields.Select(f => XElement.Parse(f.SchemaXml)).ToList();
        }

        internal ListItem(PackageFolder folder)
        {
            _folder = folder;
            XElement x = folder.Settings;
            ItemSourceDisplayName = (string)x.Attribute("Source");
            Id = (Guid)x.Attribute("Id");
            Title = (string)x.Attribute("Title");
            // Type is stored as an enum name; a name the enum lacks makes Enum.Parse throw.
            Type = (ListItemType)Enum.Parse(typeof(ListItemType), (string)x.Attribute("Type"));
            ItemCount = (int)x.Attribute("ItemCount");
            TimeLastModified = (DateTime)x.Attribute("Modified");
            Description = (string)x.Attribute("Description");
            BaseTemplate = (int)x.Attribute("BaseTemplate");
            Fields = x.Element("Fields").Elements().ToList();
            _items = x.Element("Items");
            ContentTypes = new ContentTypeItemCollection();
            // The text of each ContentType element names the subfolder that SaveToPackage wrote
            // that content type into.
            ContentTypes.AddRange(x.Elements("ContentType").Select(c => new ContentTypeItem(folder.GetFolder((string)c))));
        }

        /// <summary>
        /// Titles of the lists that the list's lookup fields point at.
        /// </summary>
        internal IEnumerable<string> LookupListTitles
        {
            // Schemas without ListTitle are skipped, so a list with no lookups yields nothing.
            get { return Fields.Select(f => (string)f.Attribute("ListTitle")).Where(t => t != null); }
        }

        /// <summary>
        /// The list's items as field values, read from the source on first use.
        /// </summary>
        private XElement Items
        {
            get
            {
                if (_items == null)
                {
                    // Same double-checked lock as ContentTypeItem.Fields, on the SyncRoot that
                    // ReadFile and GetAssociatedWorkflows also take.
                    lock (_sourceContext.SyncRoot)
                    {
                        if (_items != null)
                            return _items;
                        // CreateAllItemsQuery returns the items of every folder of the list.
                        SP.ListItemCollection items = _sourceContext.Web.Lists.GetById(Id).GetItems(SP.CamlQuery.CreateAllItemsQuery());
                        _sourceContext.Load(items);
                        _sourceContext.ExecuteQuery();
                        // The attachment collections of all items load in one further query. The
                        // dictionary keys them by item so the XML below can find them.
                        Dictionary<SP.ListItem, SP.AttachmentCollection> attachments = items.ToDictionary(i => i, i => i.AttachmentFiles);
                        foreach (SP.AttachmentCollection a in attachments.Values)
                            _sourceContext.Load(a);
                        _sourceContext.ExecuteQuery();
                        // A library item's file and an item's attachments are named by their URL under the list's root folder.
                        string[] names = ItemFieldNames.ToArray();
                        // E.g. item 7 with attachment a.txt gives an Attachment with FileName
                        // a.txt and Url Attachments/7/a.txt. A library document gets a File whose
                        // Url is its FileLeafRef, carrying Author, Editor and Modified when those
                        // values exist.
                        _items = new XElement("Items", items.Select(i => new XElement("Item",
                            names.Where(n => i.FieldValues.ContainsKey(n) && i.FieldValues[n] != null)
                                .Select(n => new XElement("Value", new XAttribute("Field", n), ToText(i.FieldValues[n]))),
                            Type == ListItemType.DocumentLibrary && i.FieldValues.ContainsKey("FileLeafRef") ? new XElement("File", new XAttribute("Url", i.FieldValues["FileLeafRef"]),
                                new[] { "Author", "Editor", "Modified" }.Where(n => i.FieldValues.ContainsKey(n)).Select(n => new XAttribute(n, i.FieldValues[n]))) : null,
                            attachments[i].Select(a => new XElement("Attachment", new XAttribute("FileName", a.FileName),
                                new XAttribute("Url", "Attachments/" + i.FieldValues["ID"] + "/" + a.FileName))))));
                    }
                }
                return _items;
            }
        }

        private IEnumerable<string> ItemFieldNames
        {
            // Title, FileLeafRef and ContentTypeId come first. They are followed by the Name of
            // each schema whose ReadOnly isn't "TRUE" and whose Type isn't Computed.
            get { return new[] { "Title", "FileLeafRef", "ContentTypeId" }.Concat(Fields.Where(f => (string)f.Attribute("ReadOnly") != "TRUE" && (string)f.Attribute("Type") != "Computed").Select(f => (string)f.Attribute("Name"))); }
        }

        /// <summary>
        /// A file under the list's root folder, from the package or the source site.
        /// </summary>
        private byte[] ReadFile(string url)
        {
            // A packaged list reads from its Files folder, under the same relative url
            // SaveToPackage stored the file as.
            if (_folder != null)
                return _folder.GetFolder("Files").ReadFile(url);
            // The download holds the source lock, so it never overlaps other queries made through
            // these methods on the same context.
            lock (_sourceContext.SyncRoot)
            {
                using (Stream s = AuthorDll.GetDocument(_sourceContext, _rootFolderUrl + "/" + url))
                using (MemoryStream ms = new MemoryStream())
                {
                    s.CopyTo(ms);
                    return ms.ToArray();
                }
            }
        }

        private static string ToText(object value)
        {
            // Dates are stored in UTC in the round-trip "o" format, and other values in the
            // invariant culture, so the text does not depend on the machine's culture.
            if (value is DateTime)
                return ((DateTime)value).ToUniversalTime().ToString("o");
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Workflows associated with the list on the source site, reusable ones included.
        /// </summary>
        public WorkflowItemCollection GetAssociatedWorkflows()
        {
            WorkflowItemCollection items = new WorkflowItemCollection();
            // A packaged list returns the workflows saved with it. A live list fetches every
            // workflow of the source and keeps those that IsAssociatedWith matches by the list's
            // title.
            if (_folder != null)
            {
                items.AddRange(_folder.Settings.Elements("Workflow").Select(w => new WorkflowItem(_folder.GetFolder((string)w))));
            }
            else
            {
                lock (_sourceContext.SyncRoot)
                {
                    items.AddRange(WorkflowManager.GetWorkflows(_sourceContext, null).Where(w => w.IsAssociatedWith(Title)));
                }
            }
            return items;
        }

        internal override void SaveToPackage(PackageFolder folder)
        {
            // Reading Items here makes saving a live list query its items first.
            XElement x = new XElement("List", new XAttribute("Source", ItemSourceDisplayName), new XAttribute("Id", Id), new XAttribute("Title", Title),
                new XAttribute("Type", Type), new XAttribute("ItemCount", ItemCount), new XAttribute("Modified", TimeLastModified),
                new XAttribute("Description", Description ?? ""), new XAttribute("BaseTemplate", BaseTemplate),
                new XElement("Fields", Fields), Items);
            // Every Url attribute in the item XML, whether on a File or an Attachment, is copied
            // into the Files folder, which is where ReadFile looks for a packaged list.
            foreach (string url in Items.Descendants().Attributes("Url").Select(a => a.Value))
                folder.GetFolder("Files").AddFile(url, ReadFile(url));
            // One counter numbers content type and workflow subfolders alike. E.g. two content
            // types and one workflow give ContentType0, ContentType1 and Workflow2, so no two
            // names collide.
            int i = 0;
            foreach (ContentTypeItem ct in ContentTypes)
            {
                string name = "ContentType" + i++;
                ct.SaveToPackage(folder.GetFolder(name));
                x.Add(new XElement("ContentType", name));
            }
            foreach (WorkflowItem wi in GetAssociatedWorkflows())
            {
                string name = "Workflow" + i++;
                wi.SaveToPackage(folder.GetFolder(name));
                x.Add(new XElement("Workflow", name));
            }
            folder.Settings = x;
        }

        /// <summary>
        /// Creates the list on the target site under NewListTitle with its fields and, as the
        /// options ask, its content types and items. Returns the new list's id.
        /// </summary>
        public Guid Upload(ListItemUploadOptions options)
        {
            // With IsCopyListItems on, the items are read, from the source if not yet cached,
            // before the target context is taken.
            XElement items = options.IsCopyListItems ? Items : null;
            ClientContextEx ctx = options.GetContext();
            try
            {
                SP.Web web = ctx.Web;
                SP.ListCollection all = web.Lists;
                ctx.Load(web);
                ctx.Load(all);
                ctx.ExecuteQuery();
                options.OnUpdateProgress(5);

                string title = options.NewListTitle ?? Title;
                List<SP.List> lists = all.ToList();
                // The clash test is by title, ignoring case. Skip returns the id of the list that
                // is already there.
                SP.List existing = lists.FirstOrDefault(l => String.Equals(l.Title, title, StringComparison.OrdinalIgnoreCase));
                if (existing != null)
                {
                    switch (options.AlreadyExistsAction)
                    {
                        case MigrationItemAlreadyExists.Skip:
                            return existing.Id;
                        case MigrationItemAlreadyExists.Overwrite:
                            existing.DeleteObject();
                            ctx.ExecuteQuery();
                            // Dropped from the local list as well, so the lookup search below
                            // cannot resolve to the deleted list.
                            lists.Remove(existing);
                            break;
                        case MigrationItemAlreadyExists.Rename:
                        case MigrationItemAlreadyExists.AddSuffix:
                            // Rename and AddSuffix behave the same here: both pick a title that no
                            // existing list uses.
                            title = UniqueName(title, lists.Select(l => l.Title));
                            break;
                        default:
                            throw new MigrationItemAlreadyExistsException(title, this);
                    }
                }

                // The template is the source's base template number, so a library is recreated as
                // a library.
                SP.List list = all.Add(new SP.ListCreationInformation { Title = title, Description = Description, TemplateType = BaseTemplate });
                SP.FieldCollection fields = list.Fields;
                ctx.Load(fields);
                ctx.ExecuteQuery();
                options.WriteLog(String.Format("List '{0}' created on {1}.", title, ctx.Url));
                options.OnUpdateProgress(20);

                // Internal names of the fields the new list already has from its template. Only
                // source fields missing from it are added, and only names in this set receive item
                // values later.
                HashSet<string> created = new HashSet<string>(fields.Select(f => f.InternalName));
                foreach (XElement f in Fields.Where(f => !created.Contains((string)f.Attribute("Name"))))
                {
                    // A copy is edited, so Fields keeps its ListTitle for any later upload.
                    XElement schema = new XElement(f);
                    string displayName = (string)schema.Attribute("DisplayName");
                    string lookupTitle = (string)schema.Attribute("ListTitle");
                    // ListTitle is removed before sending; the target list's id goes into List as
                    // a braced GUID instead.
                    schema.SetAttributeValue("ListTitle", null);
                    try
                    {
                        if (lookupTitle != null)
                        {
                            // A lookup points at the target list of the same title, one of itself at the new list.
                            SP.List lookup = lookupTitle == Title ? list : lists.FirstOrDefault(l => l.Title == lookupTitle);
                            // A lookup is searched only among the lists loaded before this one was
                            // created, so it must already exist on the target. The lookupTitle ==
                            // Title test compares against the source title, not the new one.
                            if (lookup == null)
                                throw new InvalidOperationException(String.Format("the list '{0}' it looks up is not on the target site.", lookupTitle));
                            schema.SetAttributeValue("List", lookup.Id.ToString("B"));
                        }
                        // Each field is added and sent in its own query, so one failure costs only
                        // that field. The true argument adds it to the default view.
                        fields.AddFieldAsXml(schema.ToString(), true, SP.AddFieldOptions.AddFieldInternalNameHint);
                        ctx.ExecuteQuery();
                        created.Add((string)schema.Attribute("Name"));
                    }
                    catch (Exception ex)
                    {
                        // The failed field is recorded by display name and the loop goes on.
                        // Because its Name never enters created, its item values are dropped
                        // later.
                        options.FieldsNotCreated.Add(displayName);
                        options.AddMessage(String.Format("Field '{0}' was not created: {1}", displayName, ex.Message));
                    }
                }
                options.OnUpdateProgress(40);

                // The site content types were uploaded before the list (under their own or a new id);
                // each item takes the list content type made from its own.
                Dictionary<ContentTypeItem, SP.ContentType> listTypes = new Dictionary<ContentTypeItem, SP.ContentType>();
                // When copying content types is off or the list has none of its own, listTypes
                // stays empty and no item's content type is set from it.
                if (options.IsCopyContentTypes && ContentTypes.Count > 0)
                {
                    SP.ContentTypeCollection cts = web.AvailableContentTypes;
                    ctx.Load(cts);
                    ctx.ExecuteQuery();
                    foreach (ContentTypeItem ct in ContentTypes)
                    {
                        // Looked up by the source id first, which matches a copy made on the same
                        // id, and by title otherwise.
                        SP.ContentType found = cts.FirstOrDefault(c => c.Id.ToString() == ct.ContentTypeId) ?? cts.FirstOrDefault(c => c.Name == ct.Title);
                        if (found == null)
                        {
                            options.AddMessage(String.Format("Content type '{0}' was not found on the target site.", ct.Title));
                            continue;
                        }
                        // A loaded instance fetched by id is what AddExistingContentType receives;
                        // all the adds are sent together in the query after the loop.
                        SP.ContentType target = cts.GetById(found.Id.ToString());
                        ctx.Load(target);
                        ctx.ExecuteQuery();
                        listTypes[ct] = list.ContentTypes.AddExistingContentType(target);
                    }
                    ctx.ExecuteQuery();
                }
                options.OnUpdateProgress(60);

                if (items != null)
                {
                    string root = list.RootFolder.ServerRelativeUrl;
                    List<XElement> rows = items.Elements("Item").ToList();
                    // Items added since the last query, each paired with its XML, waiting for
                    // their attachments.
                    List<KeyValuePair<SP.ListItem, XElement>> added = new List<KeyValuePair<SP.ListItem, XElement>>();
                    for (int i = 0; i < rows.Count; i++)
                    {
                        // A document is uploaded before its item row is added, to the new root
                        // folder plus the saved relative Url.
                        foreach (XElement file in rows[i].Elements("File"))
                        {
                            // The document keeps its author, editor and time.
                            MetaInfoDictionary meta = new MetaInfoDictionary();
                            if (file.Attribute("Author") != null)
                                meta[MetaInfoProperty.Author] = MetaInfoProperty.FromString((string)file.Attribute("Author"));
                            if (file.Attribute("Editor") != null)
                                meta[MetaInfoProperty.ModifiedBy] = MetaInfoProperty.FromString((string)file.Attribute("Editor"));
                            if (file.Attribute("Modified") != null)
                                meta[MetaInfoProperty.TimeLastModified] = MetaInfoProperty.FromDateTime((DateTime)file.Attribute("Modified"));
                            using (MemoryStream ms = new MemoryStream(ReadFile((string)file.Attribute("Url"))))
                                AuthorDll.PutDocument(ctx, root + "/" + (string)file.Attribute("Url"), ms, meta);
                        }
                        SP.ListItem li = list.AddItem(new SP.ListItemCreationInformation());
                        // Only values for fields the new list has are written, except FileLeafRef,
                        // which always passes.
                        foreach (XElement v in rows[i].Elements("Value").Where(v => created.Contains((string)v.Attribute("Field")) || (string)v.Attribute("Field") == "FileLeafRef"))
                            li[(string)v.Attribute("Field")] = v.Value;
                        string typeId = rows[i].Elements("Value").Where(v => (string)v.Attribute("Field") == "ContentTypeId").Select(v => v.Value).FirstOrDefault();
                        // Among mapped source content types whose id is a prefix of the item's
                        // ContentTypeId, the longest wins, as the nearest ancestor. E.g. keys
                        // 0x0101 and 0x010100AB both match item 0x010100AB01, and 0x010100AB is
                        // chosen. With no match, LastOrDefault gives a default pair whose Value is
                        // null.
                        KeyValuePair<ContentTypeItem, SP.ContentType> type = listTypes.Where(t => typeId != null && typeId.StartsWith(t.Key.ContentTypeId)).OrderBy(t => t.Key.ContentTypeId.Length).LastOrDefault();
                        if (type.Value != null)
                            li["ContentTypeId"] = type.Value.Id.ToString();
                        li.Update();
                        added.Add(new KeyValuePair<SP.ListItem, XElement>(li, rows[i]));
                        // A query runs after every 50th item and after the last one; e.g. 120 rows
                        // are sent at i = 49, 99 and 119.
                        if (i % 50 == 49 || i == rows.Count - 1)
                        {
                            ctx.ExecuteQuery();
                            // Attachments go to items that exist, so after each batch.
                            foreach (KeyValuePair<SP.ListItem, XElement> a in options.IsCopyAttachments ? added : added.Take(0))
                                foreach (XElement file in a.Value.Elements("Attachment"))
                                    a.Key.AttachmentFiles.Add(new SP.AttachmentCreationInformation { FileName = (string)file.Attribute("FileName"), ContentStream = new MemoryStream(ReadFile((string)file.Attribute("Url"))) });
                            // This second query uploads the batch's attachments; added is then
                            // emptied for the next batch.
                            ctx.ExecuteQuery();
                            added.Clear();
                            // Progress runs from 60 to 100 across the items; e.g. after 50 of 120
                            // rows, 60 + 2000 / 120 = 76 in integer division.
                            options.OnUpdateProgress(60 + 40 * (i + 1) / rows.Count);
                        }
                    }
                }
                options.OnUpdateProgress(100);
                return list.Id;
            }
            finally
            {
                options.ReleaseContext(ctx);
            }
        }
    }

    public class ListItemCollection : List<ListItem>
    {
    }
}
