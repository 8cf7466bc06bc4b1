/*
 * Reads and removes SharePoint Designer workflows on a web through the client object model, and
 * gives the publish code helpers for creating lists and adding associations. GetWorkflows batches
 * its loads into a few ExecuteQuery round trips, then parses each workflow folder's configuration
 * and builds a Workflow settings element. That element merges config attributes, live
 * associations, list references and the xoml file's author and times. DeleteWorkflow matches
 * associations by template base id, or by folder name when the config can't be read. Load and
 * DeleteObject calls are only queued and take effect at the next ExecuteQuery, so the order of
 * loads and queries matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FenmeBex.WorkflowManagement.ContentTypes;
using FenmeBex.WorkflowMigrator.Common;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using Microsoft.SharePoint.Client;
using Microsoft.SharePoint.Client.Workflow;
using File = Microsoft.SharePoint.Client.File;

namespace FenmeBex.WorkflowManagement.Workflows
{
    /// <summary>
    /// The SharePoint Designer workflows of a web: one folder each under its Workflows folder,
    /// holding &lt;name&gt;.xoml, .xoml.rules and .xoml.wfconfig.xml, and their associations on
    /// the web (site workflows) and its lists.
    /// </summary>
    public static class WorkflowManager
    {
        internal const string WorkflowsFolder = "Workflows";

        /// <summary>
        /// Only this method holds ctx.SyncRoot, for its whole run, so no other call that also locks
        /// it can interleave its own queued requests with these loads.
        /// </summary>
        public static WorkflowItemCollection GetWorkflows(ClientContextEx ctx, Action<int> progress)
        {
            lock (ctx.SyncRoot)
            {
                Report(progress, 0);
                Web web = ctx.Web;
                ListCollection lists = web.Lists;
                ctx.Load(web);
                ctx.Load(lists);
                ctx.ExecuteQuery();
                // GetFolders runs its own query, because the folder list must be known before each
                // folder's Files can be queued.
                Folder[] folders = GetFolders(ctx);
                // Each Files collection, each list's associations, the web's associations and the
                // site users are queued here and then fetched together by the single ExecuteQuery
                // below.
                Dictionary<Folder, FileCollection> files = folders.ToDictionary(f => f, f => f.Files);
                foreach (FileCollection f in files.Values)
                    ctx.Load(f);
                Dictionary<List, WorkflowAssociationCollection> listAssociations = lists.ToDictionary(l => l, l => l.WorkflowAssociations);
                foreach (WorkflowAssociationCollection c in listAssociations.Values)
                    ctx.Load(c);
                WorkflowAssociationCollection webAssociations = web.WorkflowAssociations;
                ctx.Load(webAssociations);
                UserCollection users = web.SiteUsers;
                ctx.Load(users);
                ctx.ExecuteQuery();
                Report(progress, 10);

                // Pairs each association with its list; web (site) associations get a null List,
                // which later keeps them out of the Associated elements.
                var associations = listAssociations.SelectMany(l => l.Value.Select(a => new { List = l.Key, Association = a }))
                    .Concat(webAssociations.Select(a => new { List = (List)null, Association = a })).ToArray();
                // Loaded lazily, at most once per call, and only when some workflow names a
                // content type.
                ContentTypeItemCollection contentTypes = null;
                WorkflowItemCollection items = new WorkflowItemCollection();
                int done = 0;
                foreach (Folder folder in folders)
                {
                    // done++ is post-increment, so the first folder reports 10. With 4 folders the
                    // reports are 10, 32, 55 and 77 (integer division), then 100 after the loop.
                    // With no folders the loop never runs, so there is no division by zero.
                    Report(progress, 10 + 90 * done++ / folders.Length);
                    File[] folderFiles = files[folder].ToArray();
                    File configFile = folderFiles.FirstOrDefault(f => f.Name.Equals(folder.Name + WorkflowItem.ConfigExtension, StringComparison.OrdinalIgnoreCase));
                    // A folder without its configuration file is not listed as a workflow.
                    if (configFile == null)
                        continue;
                    // The xoml's author and times stand for the workflow's.
                    File xoml = folderFiles.FirstOrDefault(f => f.Name.Equals(folder.Name + ".xoml", StringComparison.OrdinalIgnoreCase)) ?? configFile;
                    // If no site user has that login name, ModifiedBy falls back to the login name
                    // itself, or "" when that is null.
                    User modifiedBy = users.FirstOrDefault(u => u.LoginName == xoml.ModifiedByLoginName);
                    XElement config;
                    using (Stream s = AuthorDll.GetDocument(ctx, configFile.ServerRelativeUrl))
                        config = XElement.Load(s);
                    // Missing Template or Association elements become empty ones, so every
                    // attribute read below yields null rather than failing.
                    XElement template = config.Element("Template") ?? new XElement("Template");
                    XElement association = config.Element("Association") ?? new XElement("Association");
                    // An absent or malformed BaseID gives Guid.Empty.
                    Guid baseId = ParseId((string)template.Attribute("BaseID"));
                    var live = associations.Where(a => a.Association.BaseId == baseId).ToArray();
                    WorkflowAssociation first = live.Select(a => a.Association).FirstOrDefault();
                    // Each start option takes the config's value first, then the first live
                    // association's flag, and is false when there is neither.
                    XElement settings = new XElement("Workflow",
                        new XAttribute("Id", baseId),
                        new XAttribute("Title", (string)template.Attribute("Name") ?? folder.Name),
                        new XAttribute("Type", (int)GetTemplateType(template)),
                        new XAttribute("StartManually", (bool?)association.Attribute("StartManually") ?? (first != null && first.AllowManual)),
                        new XAttribute("StartOnCreate", (bool?)association.Attribute("StartOnCreate") ?? (first != null && first.AutoStartCreate)),
                        new XAttribute("StartOnChange", (bool?)association.Attribute("StartOnChange") ?? (first != null && first.AutoStartChange)),
                        new XAttribute("SourceUrl", ctx.Url),
                        new XAttribute("WebUrl", web.ServerRelativeUrl.TrimEnd('/')),
                        new XAttribute("ModifiedBy", modifiedBy != null ? modifiedBy.Title : xoml.ModifiedByLoginName ?? ""),
                        new XAttribute("Created", xoml.TimeCreated),
                        new XAttribute("Modified", xoml.TimeLastModified),
                        new XAttribute("Folder", folder.Name),
                        folderFiles.Select(f => new XElement("File", new XAttribute("Name", f.Name))));
                    // The association's content type id takes precedence over the template's.
                    string contentTypeId = (string)association.Attribute("ContentTypeId") ?? (string)template.Attribute("ContentTypeId");
                    if (!String.IsNullOrEmpty(contentTypeId))
                        settings.SetAttributeValue("ContentTypeId", contentTypeId);
                    // The attribute names are renamed, for example TaskListID to TaskListId, and
                    // are set only for parsed non-empty ids.
                    foreach (string name in new[] { "ListID", "TaskListID", "HistoryListID" })
                    {
                        Guid id = ParseId((string)association.Attribute(name));
                        List list = lists.FirstOrDefault(l => l.Id == id);
                        if (id != Guid.Empty)
                            settings.SetAttributeValue(name.Replace("ID", "Id"), id);
                        // The Id check adds each list only once. If the task and history lists are
                        // the same list, one List element is written.
                        if (list != null && !settings.Elements("List").Any(l => (Guid)l.Attribute("Id") == id))
                            settings.Add(ListReference(list));
                    }
                    foreach (var a in live.Where(a => a.List != null))
                        settings.Add(new XElement("Associated", new XAttribute("ListId", a.List.Id), new XAttribute("ListTitle", a.List.Title)));

                    ContentTypeItem contentType = null;
                    if (!String.IsNullOrEmpty(contentTypeId))
                    {
                        // Passing null to GetContentTypes asks for no progress reports.
                        // contentType stays null when no loaded type has the id.
                        if (contentTypes == null)
                            contentTypes = ContentTypeManager.GetContentTypes(ctx, null);
                        contentType = contentTypes.FirstOrDefault(c => c.ContentTypeId == contentTypeId);
                    }
                    items.Add(new WorkflowItem(ctx, settings, contentType));
                }
                Report(progress, 100);
                return items;
            }
        }

        /// <summary>
        /// Removes the workflow's folder with its files, and its associations on the web and its
        /// lists (only on the given list, when one is given).
        /// </summary>
        public static void DeleteWorkflow(ClientContextEx ctx, string onlineFolderName, Guid? listId)
        {
            Web web = ctx.Web;
            ListCollection lists = web.Lists;
            ctx.Load(web);
            ctx.Load(lists);
            ctx.ExecuteQuery();

            // Associations are found by the template's id, or by the workflow's name when its
            // configuration can't be read (e.g. a publish that stopped half way).
            Guid baseId = Guid.Empty;
            // Any failure while reading or parsing the config is ignored and leaves baseId empty,
            // which switches matching to the association name.
            try
            {
                using (Stream s = AuthorDll.GetDocument(ctx, web.ServerRelativeUrl.TrimEnd('/') + "/" + WorkflowsFolder + "/" + onlineFolderName + "/" + onlineFolderName + WorkflowItem.ConfigExtension))
                    baseId = ParseId((string)XElement.Load(s).Elements("Template").Attributes("BaseID").FirstOrDefault());
            }
            catch (Exception)
            {
            }

            // With a listId, only that list's associations are searched. Without one, every list's
            // associations and the web's site associations are searched.
            List<WorkflowAssociationCollection> collections = lists.Where(l => listId == null || l.Id == listId).Select(l => l.WorkflowAssociations).ToList();
            if (listId == null)
                collections.Add(web.WorkflowAssociations);
            foreach (WorkflowAssociationCollection c in collections)
                ctx.Load(c);
            ctx.ExecuteQuery();
            // ToArray fixes the matches before DeleteObject is queued on each of them.
            foreach (WorkflowAssociation a in collections.SelectMany(c => c).Where(a => baseId != Guid.Empty ? a.BaseId == baseId : a.Name == onlineFolderName).ToArray())
                a.DeleteObject();
            // The folder and its files are removed only when no single list was named, so deleting
            // from one list keeps the workflow for its other lists.
            if (listId == null)
                web.GetFolderByServerRelativeUrl(WorkflowsFolder + "/" + onlineFolderName).DeleteObject();
            // The association deletions and the folder deletion are all sent in this one query.
            ctx.ExecuteQuery();
        }

        /// <summary>
        /// SharePoint Designer marks a globally reusable workflow's template Global (RootPublic),
        /// a reusable one Public, a site workflow's category Site; the rest are list workflows.
        /// </summary>
        static WorkflowTemplateType GetTemplateType(XElement template)
        {
            string visibility = (string)template.Attribute("Visibility") ?? "";
            // Global is tested first because "RootPublic" also ends with "Public" and would
            // otherwise be taken as merely reusable.
            if (visibility.Equals("Global", StringComparison.OrdinalIgnoreCase) || visibility.Equals("RootPublic", StringComparison.OrdinalIgnoreCase))
                return WorkflowTemplateType.GloballyReusableWorkflow;
            if (visibility.EndsWith("Public", StringComparison.OrdinalIgnoreCase))
                return WorkflowTemplateType.ReusableWorkflow;
            // Category is checked only when Visibility is not public, so a reusable workflow whose
            // category contains "Site" is still reusable.
            if (((string)template.Attribute("Category") ?? "").IndexOf("Site", StringComparison.OrdinalIgnoreCase) >= 0)
                return WorkflowTemplateType.Site;
            return WorkflowTemplateType.List;
        }

        static Guid ParseId(string value)
        {
            Guid id;
            // Null or malformed text gives Guid.Empty. Braced and unbraced forms both parse.
            return Guid.TryParse(value, out id) ? id : Guid.Empty;
        }

        static void Report(Action<int> progress, int percentDone)
        {
            if (progress != null)
                progress(percentDone);
        }

        /// <summary>
        /// The workflow folders of the web; none when it has no Workflows folder.
        /// </summary>
        static Folder[] GetFolders(ClientContextEx ctx)
        {
            // The path is relative to the web, and ExecuteQuery runs at once to detect whether the
            // folder exists.
            FolderCollection folders = ctx.Web.GetFolderByServerRelativeUrl(WorkflowsFolder).Folders;
            ctx.Load(folders);
            try
            {
                ctx.ExecuteQuery();
            }
            catch (ServerException)
            {
                // The server rejects a web without a Workflows folder, and that web is treated as
                // having no workflows.
                return new Folder[0];
            }
            return folders.ToArray();
        }

        internal static string[] GetFolderNames(ClientContextEx ctx)
        {
            return GetFolders(ctx).Select(f => f.Name).ToArray();
        }

        /// <summary>
        /// Files whose list ids are rewritten; others (e.g. forms) are copied as they are.
        /// </summary>
        internal static bool IsText(string fileName)
        {
            // ".xoml.wfconfig.xml" matches through ".xml" and ".xoml.rules" through ".rules".
            return new[] { ".xoml", ".rules", ".xml", ".aspx", ".xsl" }.Any(e => fileName.EndsWith(e, StringComparison.OrdinalIgnoreCase));
        }

        internal static XElement ListReference(List list)
        {
            // GetWorkflows identifies these elements by their Id attribute when it avoids
            // duplicate list references.
            return new XElement("List", new XAttribute("Id", list.Id), new XAttribute("Title", list.Title), new XAttribute("BaseTemplate", list.BaseTemplate));
        }

        internal static Guid CreateList(ClientContextEx ctx, string title, ListTemplateType type)
        {
            // Creating the list takes a round trip, and the id it returns is the one assigned by
            // the server.
            List list = ctx.Web.Lists.Add(new ListCreationInformation { Title = title, TemplateType = (int)type });
            ctx.Load(list);
            ctx.ExecuteQuery();
            return list.Id;
        }

        /// <summary>
        /// Associates a published workflow: a list workflow (or a reusable one copied with a list)
        /// with its list, a site workflow with the web.
        /// </summary>
        internal static void Associate(ClientContextEx ctx, ListCollection lists, string title, Guid baseId, Guid listId, Guid taskListId, Guid historyListId,
            bool manual, bool onCreate, bool onChange, WorkflowTemplateType type)
        {
            // The lists are reloaded so that lists created since the caller's last load, for
            // example by CreateList, can be found by id.
            ctx.Load(lists);
            ctx.ExecuteQuery();
            WorkflowAssociationCollection target;
            // A non-empty listId wins over the type. Without one, only a site workflow is
            // associated, and any other type returns with nothing added.
            if (listId != Guid.Empty)
                target = lists.First(l => l.Id == listId).WorkflowAssociations;
            else if (type == WorkflowTemplateType.Site)
                target = ctx.Web.WorkflowAssociations;
            else
                return;
            target.Add(new WorkflowAssociationCreationInformation
            {
                Name = title, BaseId = baseId,
                TaskListTitle = lists.First(l => l.Id == taskListId).Title, HistoryListTitle = lists.First(l => l.Id == historyListId).Title,
                AllowManual = manual, AutoStartCreate = onCreate, AutoStartChange = onChange
            });
            ctx.ExecuteQuery();
        }
    }
}
