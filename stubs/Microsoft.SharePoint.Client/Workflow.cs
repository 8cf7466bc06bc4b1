// Stand-in for the SharePoint client object model: the members the migration engine calls for
// SharePoint Designer workflows - the files and folders of a web folder, and the workflow
// associations of a web or list, kept as WorkflowAssociation elements under it
// (directly, or inside a WorkflowAssociations element). See ClientRuntimeContext.cs.
namespace Microsoft.SharePoint.Client
{
    using System;
    using System.Linq;
    using System.Xml.Linq;
    using Microsoft.SharePoint.Client.Workflow;

    public partial class Web
    {
        /// <summary>A folder of this web; the URL is relative to the web.</summary>
        public Folder GetFolderByServerRelativeUrl(string serverRelativeUrl)
        {
            return Child<Folder>(serverRelativeUrl.Trim('/'));
        }

        public WorkflowAssociationCollection WorkflowAssociations
        {
            get { return WorkflowAssociationCollection.Under(this); }
        }

        /// <summary>The users of the web (its Users element).</summary>
        public UserCollection SiteUsers
        {
            get { return Child<UserCollection>(Path + "/Users/User"); }
        }
    }

    public partial class User
    {
        public string Title { get { return GetString("Title"); } }
    }

    public partial class UserCollection : ClientObjectCollection<User>
    {
    }

    public partial class List
    {
        public WorkflowAssociationCollection WorkflowAssociations
        {
            get { return WorkflowAssociationCollection.Under(this); }
        }
    }

    /// <summary>A folder; its Path is its URL relative to the web.</summary>
    public partial class Folder : ClientObject
    {
        public string Name { get { return GetString("Name"); } }
        public string ServerRelativeUrl { get { return GetString("ServerRelativeUrl"); } }
        public FolderCollection Folders { get { return Child<FolderCollection>(Path); } }
        public FileCollection Files { get { return Child<FileCollection>(Path); } }

        /// <summary>The folder element is made from the listing that shows it exists.</summary>
        protected internal override void SetLoaded(XElement result)
        {
            Element = new XElement("Folder", new XAttribute("Name", Path.Split('/').Last()), new XAttribute("ServerRelativeUrl", new Uri(Context.Url).AbsolutePath.TrimEnd('/') + "/" + Path));
        }

        /// <summary>Deletes the folder with everything in it.</summary>
        public void DeleteObject()
        {
            Context.Queue(Operation("DeleteFile", new XAttribute("Path", Path)), null);
        }
    }

    public partial class File : ClientObject
    {
        public string Name { get { return GetString("Name"); } }
        public string ServerRelativeUrl { get { return GetString("ServerRelativeUrl"); } }
        public DateTime TimeLastModified { get { return GetDate("TimeLastModified"); } }
        public DateTime TimeCreated { get { return GetDate("Created"); } }

        /// <summary>The login name of the user who last wrote the file.</summary>
        public string ModifiedByLoginName { get { return GetString("ModifiedBy"); } }
    }

    /// <summary>The sub-folders (Folder elements) of a folder listing.</summary>
    public partial class FolderCollection : ClientObjectCollection<Folder>
    {
        protected internal override XElement CreateLoadOperation()
        {
            return Operation("Files", new XAttribute("Folder", Path));
        }

        protected internal override void SetLoaded(XElement result)
        {
            base.SetLoaded(new XElement(result.Name, result.Elements("Folder")));
        }

        protected internal override Folder CreateItem(XElement e, int position)
        {
            return Child<Folder>(Path + "/" + (string)e.Attribute("Name"));
        }
    }

    /// <summary>The files (File elements) of a folder listing.</summary>
    public partial class FileCollection : ClientObjectCollection<File>
    {
        protected internal override XElement CreateLoadOperation()
        {
            return Operation("Files", new XAttribute("Folder", Path));
        }

        protected internal override void SetLoaded(XElement result)
        {
            base.SetLoaded(new XElement(result.Name, result.Elements("File")));
        }

        protected internal override File CreateItem(XElement e, int position)
        {
            return Child<File>(Path + "/" + (string)e.Attribute("Name"));
        }
    }
}

namespace Microsoft.SharePoint.Client.Workflow
{
    using System;
    using System.Globalization;
    using System.Xml.Linq;

    public partial class WorkflowAssociation : ClientObject
    {
        public string Name { get { return GetString("Name"); } }
        /// <summary>The id of the workflow template (its BaseID).</summary>
        public Guid BaseId { get { return GetGuid("BaseId"); } }
        public bool AllowManual { get { return GetBool("AllowManual"); } }
        public bool AutoStartCreate { get { return GetBool("AutoStartCreate"); } }
        public bool AutoStartChange { get { return GetBool("AutoStartChange"); } }

        public void DeleteObject()
        {
            Context.Queue(Operation("Delete", new XAttribute("Path", Path)), null);
        }
    }

    public partial class WorkflowAssociationCollection : ClientObjectCollection<WorkflowAssociation>
    {
        string _owner;

        internal static WorkflowAssociationCollection Under(ClientObject owner)
        {
            WorkflowAssociationCollection c = owner.Child<WorkflowAssociationCollection>(owner.Path + "/WorkflowAssociations/WorkflowAssociation | " + owner.Path + "/WorkflowAssociation");
            c._owner = owner.Path;
            return c;
        }

        protected internal override WorkflowAssociation CreateItem(XElement e, int position)
        {
            return Child<WorkflowAssociation>("(" + Path + ")[@Id='" + (string)e.Attribute("Id") + "']");
        }

        /// <summary>Adds the association; it is there after ExecuteQuery.</summary>
        public WorkflowAssociation Add(WorkflowAssociationCreationInformation info)
        {
            Guid id = Guid.NewGuid();
            string now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            XElement e = new XElement("WorkflowAssociation", new XAttribute("Id", id.ToString("B")), new XAttribute("Name", info.Name),
                new XAttribute("BaseId", info.BaseId.ToString("B")), new XAttribute("IsDeclarative", true), new XAttribute("TaskListTitle", info.TaskListTitle),
                new XAttribute("HistoryListTitle", info.HistoryListTitle), new XAttribute("AllowManual", info.AllowManual),
                new XAttribute("AutoStartCreate", info.AutoStartCreate), new XAttribute("AutoStartChange", info.AutoStartChange),
                new XAttribute("Enabled", true), new XAttribute("Created", now), new XAttribute("Modified", now));
            WorkflowAssociation a = Child<WorkflowAssociation>("(" + Path + ")[@Id='" + id.ToString("B") + "']");
            Context.Queue(Operation("Add", new XAttribute("Path", _owner + "/WorkflowAssociations | " + _owner + "[not(WorkflowAssociations)]"), e), a.SetLoaded);
            return a;
        }
    }

    public partial class WorkflowAssociationCreationInformation
    {
        public string Name { get; set; }
        public Guid BaseId { get; set; }
        public string TaskListTitle { get; set; }
        public string HistoryListTitle { get; set; }
        public bool AllowManual { get; set; }
        public bool AutoStartCreate { get; set; }
        public bool AutoStartChange { get; set; }
    }
}
