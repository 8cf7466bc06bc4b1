/*
 * Holds one workflow for migration and publishes it on a target site. A single settings XElement,
 * taken from the source site or from a package folder, backs every property. The workflow's files
 * are read lazily, once, through Files; when read from a site, this also records in the settings
 * the fields of each list the files refer to. SaveToPackage writes the settings, the files and any
 * reusable content type into a folder. Upload resolves title clashes, maps source list ids to
 * target lists, checks the fields used, prepares the content type, rewrites and puts each file,
 * then associates the workflow and reports progress as it goes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using FenmeBex.WorkflowManagement.ContentTypes;
using FenmeBex.WorkflowManagement.XmlMigrations;
using FenmeBex.WorkflowManagement.ZipPackage;
using FenmeBex.WorkflowMigrator.Common;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using Microsoft.SharePoint.Client;

namespace FenmeBex.WorkflowManagement.Workflows
{
    /// <summary>
    /// A SharePoint Designer workflow: the files in its folder under the web's Workflows folder and
    /// what its .xoml.wfconfig.xml says. Its settings (one XElement, also a package's item.xml) name
    /// the files and the source lists it refers to; the files are read from the source site (or the
    /// package) only when first needed.
    /// </summary>
    public class WorkflowItem : MigrationItem
    {
        /// <summary>
        /// Upload rewrites the file with this suffix as the workflow config; other text files only
        /// have their list ids replaced.
        /// </summary>
        internal const string ConfigExtension = ".xoml.wfconfig.xml";
        /// <summary>
        /// Package subfolder for the reusable content type; SaveToPackage and the package
        /// constructor both use this name.
        /// </summary>
        const string ContentTypeFolder = "ContentType";

        /// <summary>
        /// Set only for items read from a site; used to download the files and the list fields.
        /// </summary>
        ClientContextEx _source;
        /// <summary>
        /// Set only for items read from a package; files then come from this folder.
        /// </summary>
        PackageFolder _package;
        XElement _settings;
        /// <summary>
        /// Null until Files first runs; it then holds the bytes of every file named in the
        /// settings.
        /// </summary>
        Dictionary<string, byte[]> _files;

        internal WorkflowItem(ClientContextEx source, XElement settings, ContentTypeItem contentType)
        {
            _source = source;
            _settings = settings;
            ReusableContentType = contentType;
        }

        /// <summary>
        /// The content type is read only when the saved settings carry HasContentType as true; a
        /// missing flag counts as false.
        /// </summary>
        internal WorkflowItem(PackageFolder folder)
        {
            _package = folder;
            _settings = folder.Settings;
            if ((bool?)_settings.Attribute("HasContentType") == true)
                ReusableContentType = new ContentTypeItem(folder.GetFolder(ContentTypeFolder));
        }

        /// <summary>
        /// Id, Type and the three start flags use non-nullable casts, which throw if the attribute
        /// is absent; the string properties give null instead.
        /// </summary>
        public Guid Id { get { return (Guid)_settings.Attribute("Id"); } }
        public string Title { get { return (string)_settings.Attribute("Title"); } }
        /// <summary>
        /// The Type attribute is stored as an int and cast to the enum.
        /// </summary>
        public WorkflowTemplateType WorkflowType { get { return (WorkflowTemplateType)(int)_settings.Attribute("Type"); } }
        public bool IsReusable { get { return WorkflowType == WorkflowTemplateType.ReusableWorkflow || WorkflowType == WorkflowTemplateType.GloballyReusableWorkflow; } }

        /// <summary>
        /// The content type a reusable workflow is made for, or null.
        /// </summary>
        public string ContentTypeId { get { return (string)_settings.Attribute("ContentTypeId"); } }
        public ContentTypeItem ReusableContentType { get; private set; }

        public bool IsStartManually { get { return (bool)_settings.Attribute("StartManually"); } }
        public bool IsStartOnCreate { get { return (bool)_settings.Attribute("StartOnCreate"); } }
        public bool IsStartOnChange { get { return (bool)_settings.Attribute("StartOnChange"); } }

        /// <summary>
        /// Title of the source list a list workflow is associated with.
        /// </summary>
        public string AssociatedListTitle { get { return ListTitle(ListId("ListId")); } }

        /// <summary>
        /// True when the workflow runs on the source list of that title (a list workflow's own list,
        /// or a list a reusable workflow is associated with).
        /// </summary>
        internal bool IsAssociatedWith(string listTitle)
        {
            // For example, a reusable workflow with no ListId but an Associated element titled
            // "Orders" still counts as associated with "Orders".
            return AssociatedListTitle == listTitle || _settings.Elements("Associated").Any(a => (string)a.Attribute("ListTitle") == listTitle);
        }

        public string SourceUrl { get { return (string)_settings.Attribute("SourceUrl"); } }
        public UserInfo ModifiedBy { get { return new UserInfo((string)_settings.Attribute("ModifiedBy")); } }
        /// <summary>
        /// Stored times are converted to UTC when read.
        /// </summary>
        public DateTime TimeCreated { get { return ((DateTime)_settings.Attribute("Created")).ToUniversalTime(); } }
        public DateTime TimeLastModified { get { return ((DateTime)_settings.Attribute("Modified")).ToUniversalTime(); } }

        /// <summary>
        /// Name of the workflow's folder under the web's Workflows folder.
        /// </summary>
        public string OnlineFolderName { get { return (string)_settings.Attribute("Folder"); } }
        /// <summary>
        /// Site-relative path: WorkflowManager's Workflows folder plus this workflow's folder name.
        /// </summary>
        public string OnlineFolderSiteRelativeUrl { get { return WorkflowManager.WorkflowsFolder + "/" + OnlineFolderName; } }
        /// <summary>
        /// The main markup file is named after the folder.
        /// </summary>
        public string XomlFileName { get { return OnlineFolderName + ".xoml"; } }

        Guid ListId(string attribute)
        {
            // A missing attribute gives Guid.Empty, which Upload treats as no list.
            return (Guid?)_settings.Attribute(attribute) ?? Guid.Empty;
        }

        XElement ListReference(Guid id)
        {
            // The first List element with that id, or null when the settings hold no reference to
            // the list.
            return _settings.Elements("List").FirstOrDefault(l => (Guid)l.Attribute("Id") == id);
        }

        string ListTitle(Guid id)
        {
            XElement l = ListReference(id);
            return l != null ? (string)l.Attribute("Title") : null;
        }

        /// <summary>
        /// The workflow's files by name, read once from the source site or package. From a site,
        /// the fields of every list the files refer to are recorded in the settings too.
        /// </summary>
        Dictionary<string, byte[]> Files
        {
            get
            {
                // Locking on the item makes concurrent callers load the files only once.
                lock (this)
                {
                    if (_files == null)
                    {
                        Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
                        foreach (XElement f in _settings.Elements("File"))
                        {
                            string name = (string)f.Attribute("Name");
                            // Each File element names one file; a package item reads it from its
                            // folder, a site item downloads it from the source web.
                            files[name] = _package != null ? _package.ReadFile(name) : ReadSourceFile(name);
                        }
                        // Only site items gather list references; a package item already has them,
                        // because SaveToPackage reads Files before copying the settings.
                        if (_source != null)
                            AddListReferences(files);
                        // Set only after every file has been read, so a failed read leaves _files
                        // null and the next access tries again.
                        _files = files;
                    }
                    return _files;
                }
            }
        }

        byte[] ReadSourceFile(string name)
        {
            // Downloads hold the source context's SyncRoot, the same lock AddListReferences takes
            // around its queries.
            lock (_source.SyncRoot)
            {
                // The URL is the workflow's web URL, then its folder under Workflows, then the
                // file name.
                using (Stream s = AuthorDll.GetDocument(_source, (string)_settings.Attribute("WebUrl") + "/" + OnlineFolderSiteRelativeUrl + "/" + name))
                using (MemoryStream ms = new MemoryStream())
                {
                    s.CopyTo(ms);
                    return ms.ToArray();
                }
            }
        }

        void AddListReferences(Dictionary<string, byte[]> files)
        {
            // Guids found in every text file, config included, decide which source lists get
            // recorded.
            HashSet<Guid> ids = new HashSet<Guid>(files.Where(f => WorkflowManager.IsText(f.Key))
                .SelectMany(f => WorkflowMarkup.FindIds(Encoding.UTF8.GetString(f.Value))));
            lock (_source.SyncRoot)
            {
                ListCollection lists = _source.Web.Lists;
                _source.Load(lists);
                _source.ExecuteQuery();
                List<KeyValuePair<XElement, FieldCollection>> loads = new List<KeyValuePair<XElement, FieldCollection>>();
                // A list is recorded if the files mention its id or the settings already reference
                // it, so existing references get their fields refreshed too.
                foreach (List list in lists.Where(l => ids.Contains(l.Id) || ListReference(l.Id) != null))
                {
                    XElement reference = ListReference(list.Id);
                    if (reference == null)
                        _settings.Add(reference = WorkflowManager.ListReference(list));
                    FieldCollection fields = list.Fields;
                    // All field loads are queued here and sent in the one ExecuteQuery below.
                    _source.Load(fields);
                    loads.Add(new KeyValuePair<XElement, FieldCollection>(reference, fields));
                }
                _source.ExecuteQuery();
                foreach (var l in loads)
                {
                    // Old Field children are replaced by one Field element per current field, with
                    // its id, internal name and title, using an empty title when the title is
                    // null.
                    l.Key.RemoveNodes();
                    l.Key.Add(l.Value.Select(f => new XElement("Field", new XAttribute("Id", f.Id), new XAttribute("Name", f.InternalName), new XAttribute("Title", f.Title ?? ""))));
                }
            }
        }

        internal override void SaveToPackage(PackageFolder folder)
        {
            // Read first: for a site item this adds the list references to _settings, and the copy
            // below then includes them.
            Dictionary<string, byte[]> files = Files;
            // Copied so HasContentType goes into the saved settings without changing this item's
            // own.
            XElement settings = new XElement(_settings);
            // The package constructor reads this flag to decide whether to load the content type
            // subfolder.
            settings.SetAttributeValue("HasContentType", ReusableContentType != null);
            folder.Settings = settings;
            foreach (var f in files)
                folder.AddFile(f.Key, f.Value);
            if (ReusableContentType != null)
                ReusableContentType.SaveToPackage(folder.GetFolder(ContentTypeFolder));
        }

        public class UserInfo
        {
            internal UserInfo(string displayName)
            {
                DisplayName = displayName;
            }

            public string DisplayName { get; private set; }
        }

        /// <summary>
        /// Publishes the workflow on the target site: its files under the target's Workflows
        /// folder with list and field references pointed at the target's lists, then its
        /// association. References that can't be mapped are recorded in the options.
        /// </summary>
        public void Upload(WorkflowItemUploadOptions options)
        {
            // Either the target context or a clone of it; the finally block releases it however
            // the upload ends.
            ClientContextEx ctx = options.GetContext();
            try
            {
                options.OnUpdateProgress(0);
                Dictionary<string, byte[]> files = Files;
                options.OnUpdateProgress(20);

                Web web = ctx.Web;
                ListCollection lists = web.Lists;
                ContentTypeCollection contentTypes = web.AvailableContentTypes;
                ctx.Load(web);
                ctx.Load(web.CurrentUser);
                ctx.Load(lists);
                ctx.Load(contentTypes);
                ctx.ExecuteQuery();
                // The names from GetFolderNames are what the title is checked against below,
                // ignoring case.
                string[] existing = WorkflowManager.GetFolderNames(ctx);
                options.OnUpdateProgress(30);

                // An empty WorkflowTitle option keeps the source title.
                string title = String.IsNullOrEmpty(options.WorkflowTitle) ? Title : options.WorkflowTitle;
                if (existing.Contains(title, StringComparer.OrdinalIgnoreCase))
                {
                    switch (options.AlreadyExistsAction)
                    {
                        case MigrationItemAlreadyExists.Skip:
                            options.AddMessage(String.Format("Workflow '{0}' already exists on the target site and was skipped.", title));
                            // Skip returns before anything on the target changes, so progress
                            // stops at 30.
                            return;
                        case MigrationItemAlreadyExists.Overwrite:
                            options.WriteLog("Deleting the existing workflow " + title);
                            WorkflowManager.DeleteWorkflow(ctx, title, null);
                            break;
                        case MigrationItemAlreadyExists.Rename:
                        case MigrationItemAlreadyExists.AddSuffix:
                            // Rename and AddSuffix both append the first free number from 2. For
                            // example, with "Approval" and "Approval 2" taken, the result is
                            // "Approval 3".
                            int n = 2;
                            while (existing.Contains(title + " " + n, StringComparer.OrdinalIgnoreCase))
                                n++;
                            title = title + " " + n;
                            options.AddMessage(String.Format("Workflow was renamed to '{0}'.", title));
                            break;
                        default:
                            // Ask, and any value not listed here, throw before anything on the
                            // target has changed.
                            throw new WorkflowAlreadyExistsException(title, this);
                    }
                }

                // A copy under another title is another template.
                Guid baseId = title == Title ? Id : Guid.NewGuid();

                // Source list id -> target list id.
                Dictionary<Guid, Guid> map = new Dictionary<Guid, Guid>();
                // The source association list maps to the chosen target list only when both ids
                // are set.
                Guid sourceList = ListId("ListId");
                Guid targetList = options.AssociatedListId;
                if (sourceList != Guid.Empty && targetList != Guid.Empty)
                    map[sourceList] = targetList;
                // Task and history lists are only needed where the workflow is associated.
                bool associated = targetList != Guid.Empty || WorkflowType == WorkflowTemplateType.Site;
                // A helper list is mapped when the workflow will be associated or the source had
                // one, so its id can be replaced in the files; otherwise Guid.Empty is passed on.
                Guid taskList = associated || ListId("TaskListId") != Guid.Empty ? MapHelperList(ctx, lists, map, ListId("TaskListId"), options.TaskListId, ListTemplateType.Tasks, "Workflow Tasks", options) : Guid.Empty;
                Guid historyList = associated || ListId("HistoryListId") != Guid.Empty ? MapHelperList(ctx, lists, map, ListId("HistoryListId"), options.HistoryListId, ListTemplateType.WorkflowHistory, "Workflow History", options) : Guid.Empty;
                // The source association's list only matters where the workflow's files use it.
                HashSet<Guid> used = new HashSet<Guid>(files.Where(f => WorkflowManager.IsText(f.Key) && !f.Key.EndsWith(ConfigExtension, StringComparison.OrdinalIgnoreCase))
                    .SelectMany(f => WorkflowMarkup.FindIds(Encoding.UTF8.GetString(f.Value))));
                foreach (XElement reference in _settings.Elements("List"))
                {
                    Guid id = (Guid)reference.Attribute("Id");
                    // For example, with no target list chosen, the source association list is
                    // looked up by title only if the markup outside the config uses its id.
                    if (map.ContainsKey(id) || (id == sourceList && !used.Contains(id)))
                        continue;
                    // Titles match exactly and with case; the first target list that matches wins,
                    // and a reference with no match is recorded as unavailable.
                    List match = lists.FirstOrDefault(l => l.Title == (string)reference.Attribute("Title"));
                    if (match != null)
                        map[id] = match.Id;
                    else
                        options.UnavailableListList.Add(new WorkflowItemUploadOptions.UnavailableList { Id = id, Title = (string)reference.Attribute("Title") });
                }
                // Runs after every mapping is known, because it checks fields only on mapped
                // target lists.
                CheckFields(ctx, lists, map, sourceList, files, options);
                options.OnUpdateProgress(40);

                // This can copy a content type to the target, or throw, before any file is
                // written.
                string contentTypeId = PrepareContentType(ctx, contentTypes, options);

                string folder = WorkflowManager.WorkflowsFolder + "/" + title;
                // Files go into a folder named after the title, which may have been renamed above.
                AuthorDll.CreateUrlDirectory(ctx, folder);
                int done = 0;
                foreach (var f in files)
                {
                    byte[] data = f.Value;
                    // The config gets the new mapping, title, template id, lists, content type and
                    // start options; other text files only have mapped ids replaced; binary files
                    // are copied unchanged.
                    if (f.Key.EndsWith(ConfigExtension, StringComparison.OrdinalIgnoreCase))
                        data = Encoding.UTF8.GetBytes(WorkflowMarkup.MigrateConfig(Encoding.UTF8.GetString(data), map, OnlineFolderName, title, baseId,
                            targetList, taskList, historyList, contentTypeId, options.IsStartManually, options.IsStartOnCreate, options.IsStartOnChange));
                    else if (WorkflowManager.IsText(f.Key))
                        data = Encoding.UTF8.GetBytes(WorkflowMarkup.ReplaceIds(Encoding.UTF8.GetString(data), map));
                    using (MemoryStream ms = new MemoryStream(data))
                        AuthorDll.PutDocument(ctx, web.ServerRelativeUrl.TrimEnd('/') + "/" + folder + "/" + WorkflowMarkup.RenameFile(f.Key, OnlineFolderName, title), ms);
                    // Progress runs from 40 to 80 across the files; with 4 files it reports 50,
                    // 60, 70 and 80. With no files the loop never runs, so nothing is divided by
                    // zero.
                    options.OnUpdateProgress(40 + 40 * ++done / files.Count);
                }

                try
                {
                    // Start options left null in the upload options fall back to the source
                    // workflow's own flags.
                    WorkflowManager.Associate(ctx, lists, title, baseId, targetList, taskList, historyList,
                        options.IsStartManually ?? IsStartManually, options.IsStartOnCreate ?? IsStartOnCreate, options.IsStartOnChange ?? IsStartOnChange, WorkflowType);
                }
                catch (Exception e)
                {
                    // Any association failure is wrapped, keeping the original as the inner
                    // exception; files already put on the target stay there.
                    throw new WorkflowPublishException(String.Format("Workflow '{0}' could not be published: {1}", title, e.Message), e);
                }
                options.OnUpdateProgress(100);
            }
            finally
            {
                // A cloned context is disposed here; the target context itself is kept.
                options.ReleaseContext(ctx);
            }
        }

        /// <summary>
        /// The target's task or history list: the chosen one, or for Guid.Empty the target's list
        /// of the source's title, else its first list of that kind, else a new one.
        /// </summary>
        Guid MapHelperList(ClientContextEx ctx, ListCollection lists, Dictionary<Guid, Guid> map, Guid source, Guid chosen, ListTemplateType type, string defaultTitle, WorkflowItemUploadOptions options)
        {
            // For example, a source task list "Approval Tasks" with no target list chosen: a tasks
            // list of exactly that title comes first, because ordering by Title != title sorts the
            // matches (false) first. Otherwise the first tasks list is used, and if there is none,
            // a list of that title is created.
            if (chosen == Guid.Empty)
            {
                // Without a source reference, the default title such as "Workflow Tasks" is used.
                string title = ListTitle(source) ?? defaultTitle;
                List match = lists.Where(l => l.BaseTemplate == (int)type).OrderBy(l => l.Title != title).FirstOrDefault();
                if (match != null)
                    chosen = match.Id;
                else
                {
                    chosen = WorkflowManager.CreateList(ctx, title, type);
                    options.AddMessage(String.Format("List '{0}' was created on the target site.", title));
                }
            }
            // The mapping lets the files' source id be rewritten to the target list; a source of
            // Guid.Empty adds nothing.
            if (source != Guid.Empty)
                map[source] = chosen;
            return chosen;
        }

        /// <summary>
        /// Records the fields the workflow's activities use that the mapped target lists lack.
        /// Fields of the item a reusable or site workflow runs on can't be checked.
        /// </summary>
        void CheckFields(ClientContextEx ctx, ListCollection lists, Dictionary<Guid, Guid> map, Guid sourceList, Dictionary<string, byte[]> files, WorkflowItemUploadOptions options)
        {
            // A field reference with an empty list id refers to the associated source list.
            var references = files.Where(f => f.Key.EndsWith(".xoml", StringComparison.OrdinalIgnoreCase))
                .SelectMany(f => WorkflowMarkup.FindFieldReferences(Encoding.UTF8.GetString(f.Value)))
                .Select(r => new { List = r.Key == Guid.Empty ? sourceList : r.Key, Field = r.Value })
                .Where(r => map.ContainsKey(r.List) && lists.Any(l => l.Id == map[r.List])).Distinct().ToArray();
            Dictionary<Guid, FieldCollection> fields = new Dictionary<Guid, FieldCollection>();
            foreach (Guid list in references.Select(r => map[r.List]).Distinct())
            {
                fields[list] = lists.First(l => l.Id == list).Fields;
                ctx.Load(fields[list]);
            }
            // Skips the round trip when there is nothing to check.
            if (fields.Count > 0)
                ctx.ExecuteQuery();
            foreach (var r in references)
            {
                Guid fieldId;
                // A reference that parses as a guid is matched by field id; anything else is
                // matched by internal name.
                bool byId = Guid.TryParse(r.Field, out fieldId);
                if (fields[map[r.List]].Any(f => byId ? f.Id == fieldId : f.InternalName == r.Field))
                    continue;
                // The name and title shown come from the fields recorded for the source list when
                // a matching one exists; otherwise the raw reference is shown with a null title.
                XElement list = ListReference(r.List);
                XElement field = list == null ? null : list.Elements("Field").FirstOrDefault(f => byId ? (Guid)f.Attribute("Id") == fieldId : (string)f.Attribute("Name") == r.Field);
                options.UnavailableFieldList.Add(new WorkflowItemUploadOptions.UnavailableField
                {
                    InternalName = field != null ? (string)field.Attribute("Name") : r.Field,
                    Title = field != null ? (string)field.Attribute("Title") : null,
                    ParentListId = r.List,
                    ParentListTitle = ListTitle(r.List)
                });
            }
        }

        /// <summary>
        /// The content type a reusable workflow is published for on the target: the chosen one,
        /// or its own, else the target's one of its name (the list wizard copies a list's content
        /// types under new ids), else its own copied there when asked.
        /// </summary>
        string PrepareContentType(ClientContextEx ctx, ContentTypeCollection contentTypes, WorkflowItemUploadOptions options)
        {
            // An explicitly chosen content type is used without any check.
            if (!String.IsNullOrEmpty(options.NewContentTypeId))
                return options.NewContentTypeId;
            // An empty id, or one the target already has, is used as it is.
            if (String.IsNullOrEmpty(ContentTypeId) || contentTypes.Any(c => c.Id.ToString() == ContentTypeId))
                return ContentTypeId;
            // Falls back to an exact name match when the target lacks the id.
            ContentType sameName = ReusableContentType == null ? null : contentTypes.FirstOrDefault(c => c.Name == ReusableContentType.Title);
            if (sameName != null)
                return sameName.Id.ToString();
            if (options.IsCopyContentType && ReusableContentType != null)
            {
                // Copied under the same id, so the source ContentTypeId returned below names it on
                // the target.
                ReusableContentType.Upload(new ContentTypeUploadOptions(ctx, options.LogFile) { AlreadyExistsAction = MigrationItemAlreadyExists.Skip, IsCopyOnSameId = true });
                options.AddMessage(String.Format("Content type '{0}' was copied to the target site.", ReusableContentType.Title));
                return ContentTypeId;
            }
            // Reached when nothing matches and either copying was not asked for or there is no
            // content type to copy; this happens before any file is written.
            throw new WorkflowPublishException(String.Format("Content type {0} does not exist on the target site.", ContentTypeId), null);
        }
    }
}
