/*
 * Drives the workflow-management engine against the StandIn's source and target sites: reading
 * lists, content types and subsites, migrating lists with their content types and workflows,
 * resolving name clashes, ordering lists with lookups, round-tripping through a package file, and
 * deleting. Every test opens its own StandIn in a using block, connects through ClientContextEx at
 * a StandIn.Url, and reads results back from the web.xml files under StandIn.Folder through the
 * helpers at the top. Migrations run as actions: the content type action carries the list action
 * as its NextActions, and the two are run in that order.
 */
namespace FenmeBex.WorkflowMigrator.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using FenmeBex.WorkflowManagement;
    using FenmeBex.WorkflowManagement.ContentTypes;
    using FenmeBex.WorkflowManagement.Lists;
    using FenmeBex.WorkflowManagement.Workflows;
    using FenmeBex.WorkflowManagement.ZipPackage;
    using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
    using FenmeBex.WorkflowMigrator.MigrateContentTypeWizard;
    using FenmeBex.WorkflowMigrator.MigrateListWizard;
    using FenmeBex.WorkflowMigrator.MigrateWorkflowWizard;
    using Xunit;

    /// <summary>
    /// The engine's lists, content types and subsites against the stand-in's sample sites; the
    /// target is checked in the web XML the stand-in writes.
    /// </summary>
    public class ListEngineTests
    {
        static ClientContextEx Context(StandIn s, string web)
        {
            return new ClientContextEx(s.Url(web));
        }

        /// <summary>
        /// Parses the web.xml kept for a web under StandIn.Folder; web is a relative path such as
        /// "sites/target".
        /// </summary>
        static XElement Web(StandIn s, string web)
        {
            return XElement.Load(Path.Combine(s.Folder, web, "web.xml"));
        }

        /// <summary>
        /// Single throws when no list, or more than one, has that title, so a missing or duplicated
        /// target list fails the test here.
        /// </summary>
        static XElement TargetList(StandIn s, string title)
        {
            return Web(s, "sites/target").Element("Lists").Elements("List").Single(l => (string)l.Attribute("Title") == title);
        }

        /// <summary>
        /// Values of one attribute across the children of the named element, in document order; a
        /// missing element makes the call throw NullReferenceException.
        /// </summary>
        static string[] Names(XElement parent, string element, string attribute)
        {
            return parent.Element(element).Elements().Select(e => (string)e.Attribute(attribute)).ToArray();
        }

        [Fact]
        public void ListsAndContentTypesOfTheSourceSite()
        {
            using (StandIn s = new StandIn())
            {
                ListItemCollection lists = ListManager.GetLists(Context(s, "sites/source"), null);
                ListItem expenses = lists.Single(l => l.Title == "Expenses");
                Assert.Equal(ListItemType.GenericList, expenses.Type);
                Assert.Equal(2, expenses.ItemCount);
                Assert.Equal("Expense Report", expenses.ContentTypes.Single().Title);
                Assert.Equal(ListItemType.DocumentLibrary, lists.Single(l => l.Title == "Contracts").Type);

                ContentTypeItemCollection types = ContentTypeManager.GetContentTypes(Context(s, "sites/source"), null);
                ContentTypeItem contract = types.Single(c => c.Title == "Contract");
                // Parent resolves to the content type this one derives from; hidden types such as
                // Workflow History are still returned, flagged Hidden.
                Assert.Equal("Document", contract.Parent.Title);
                Assert.Equal("Contoso Content Types", contract.Group);
                Assert.True(types.Single(c => c.Title == "Workflow History").Hidden);
            }
        }

        [Fact]
        public void MigrateListWithContentTypesAndWorkflows()
        {
            using (StandIn s = new StandIn())
            {
                ListItem expenses = ListManager.GetLists(Context(s, "sites/source"), null).Single(l => l.Title == "Expenses");
                ListItemUploadOptions options = new ListItemUploadOptions(Context(s, "sites/target"), expenses.Title, null);
                ContentTypeUploadOptions typeOptions = new ContentTypeUploadOptions(options.TargetSiteContext, null) { IsCloneContextNeeded = true, AlreadyExistsAction = MigrationItemAlreadyExists.Skip };
                ActionMigrateList list = new ActionMigrateList(expenses, null, options, false);
                // The list action is only the content type action's NextActions here; both are run
                // by hand below, content types first.
                ActionMigrateContentType types = new ActionMigrateContentType(expenses, typeOptions, false) { NextActions = new PageActionBase[] { list } };
                types.Run();
                list.Run();

                Assert.Equal(PageActionState.Success, types.RunResult);
                Assert.Equal(PageActionState.Success, list.RunResult);
                XElement target = TargetList(s, "Expenses");
                // The target list gets its custom field, both items in order, only its own content
                // type, and a site-level copy of that type; attachments are written as files under
                // the list's folder.
                Assert.Contains("ExpenseCategory", Names(target, "Fields", "Name"));
                Assert.Equal(new[] { "Flight to Oslo", "Team dinner" }, Names(target, "Items", "Title"));
                Assert.Equal(new[] { "Expense Report" }, Names(target, "ContentTypes", "Name"));
                Assert.Contains("Expense Report", Names(Web(s, "sites/target"), "ContentTypes", "Name"));
                Assert.True(File.Exists(Path.Combine(s.Folder, "sites/target/Lists/Expenses/Attachments/1/receipt.txt")));
                // Migrating the list queues an action for its workflow in NextActions, which this
                // first part doesn't run.
                Assert.Equal("Expense Approval", ((ActionMigrateWorkflow)list.NextActions.Single()).WorkflowItem.Title);

                // Contracts' content type gets a new id; its reusable workflow is bound to that one.
                ListItem contracts = ListManager.GetLists(Context(s, "sites/source"), null).Single(l => l.Title == "Contracts");
                list = new ActionMigrateList(contracts, null, new ListItemUploadOptions(Context(s, "sites/target"), contracts.Title, null), false);
                new ActionMigrateContentType(contracts, new ContentTypeUploadOptions(list.Options.TargetSiteContext, null) { IsCloneContextNeeded = true }, false) { NextActions = new PageActionBase[] { list } }.Run();
                list.Run();
                // The workflow action queued by the list migration is run by hand here.
                ActionMigrateWorkflow review = (ActionMigrateWorkflow)list.NextActions.Single();
                review.Run();
                Assert.Equal(PageActionState.Success, review.RunResult);
                // The target's id for Contract, read from web.xml, must appear in the uploaded
                // workflow's config file, and the target list must carry the association.
                string contract = (string)Web(s, "sites/target").Element("ContentTypes").Elements().Single(c => (string)c.Attribute("Name") == "Contract").Attribute("ID");
                Assert.Contains("ContentTypeId=\"" + contract + "\"", File.ReadAllText(Path.Combine(s.Folder, "sites/target/Workflows/Contract Review/Contract Review.xoml.wfconfig.xml")));
                Assert.Contains("Contract Review", Names(TargetList(s, "Contracts"), "WorkflowAssociations", "Name"));

                // Asked to copy its content type, it takes the target's "Contract" of another id too.
                review.WorkflowItem.Upload(new WorkflowItemUploadOptions(Context(s, "sites/target"), null, Guid.Empty, Guid.Empty) { IsCopyContentType = true, WorkflowTitle = "Contract Review B" });
                Assert.Contains("ContentTypeId=\"" + contract + "\"", File.ReadAllText(Path.Combine(s.Folder, "sites/target/Workflows/Contract Review B/Contract Review B.xoml.wfconfig.xml")));
            }
        }

        [Fact]
        public void ListClashThrowsUntilRenamed()
        {
            using (StandIn s = new StandIn())
            {
                ListItem tasks = ListManager.GetLists(Context(s, "sites/source"), null).Single(l => l.Title == "Tasks");
                ListItemUploadOptions options = new ListItemUploadOptions(Context(s, "sites/target"), tasks.Title, null);
                // With default options a title clash throws, and the exception names the clashing
                // title.
                Assert.Equal("Tasks", Assert.Throws<MigrationItemAlreadyExistsException>(() => tasks.Upload(options)).Title);

                // With Rename the new list takes the name "Tasks (1)", the returned id is that
                // list's, and the target's existing Tasks list is left with no items.
                options.AlreadyExistsAction = MigrationItemAlreadyExists.Rename;
                Guid id = tasks.Upload(options);
                Assert.Equal(id, (Guid)TargetList(s, "Tasks (1)").Attribute("Id"));
                Assert.Empty(TargetList(s, "Tasks").Element("Items").Elements());
            }
        }

        [Fact]
        public void LookupsComeFirstAndPointAtTheTargetList()
        {
            using (StandIn s = new StandIn())
            {
                ClientContextEx source = Context(s, "sites/source");
                // Adds a lookup field named Expense to one source list, pointing at another by id;
                // the assertions below show it lands on Tasks and looks up Expenses.
                source.Web.Lists.GetById(new Guid("b9881b18-46e3-450c-a06d-80c6a75c28db")).Fields.AddFieldAsXml(
                    "<Field Name='Expense' DisplayName='Expense' Type='Lookup' List='{490745bf-cc62-4d5a-bd23-21c59e553e9d}' ShowField='Title' />", true, Microsoft.SharePoint.Client.AddFieldOptions.DefaultValue);
                source.ExecuteQuery();
                // Ordered descending by title first (Tasks, Expenses), so the dependency sort has
                // to move Expenses ahead of the list that looks it up.
                ListItem[] lists = ListManager.GetLists(source, null).Where(l => l.Title == "Tasks" || l.Title == "Expenses").OrderByDescending(l => l.Title).ToArray();
                Array.Sort(lists, new ListDependencyComparer());
                Assert.Equal(new[] { "Expenses", "Tasks" }, lists.Select(l => l.Title));

                // Migrated before its lookup's target list exists, Tasks ends with a warning and
                // names the lookup field in FieldsNotCreated.
                ListItemUploadOptions alone = new ListItemUploadOptions(Context(s, "sites/target"), "Tasks alone", null);
                ActionMigrateList action = new ActionMigrateList(lists[1], null, alone, false);
                action.Run();
                Assert.Equal(PageActionState.SuccessWithWarning, action.RunResult);
                Assert.Equal(new[] { "Expense" }, alone.FieldsNotCreated);
                // Once Expenses is on the target, a second Tasks copy gets the lookup, and its
                // List attribute holds the id returned for the target's Expenses.
                Guid expenses = lists[0].Upload(new ListItemUploadOptions(Context(s, "sites/target"), "Expenses", null));
                lists[1].Upload(new ListItemUploadOptions(Context(s, "sites/target"), "Tasks after", null));
                XElement lookup = TargetList(s, "Tasks after").Element("Fields").Elements().Single(f => (string)f.Attribute("Name") == "Expense");
                Assert.Equal(expenses, (Guid)lookup.Attribute("List"));
            }
        }

        [Fact]
        public void ContentTypeKeepsItsIdAndTakesASuffixOnANameClash()
        {
            using (StandIn s = new StandIn())
            {
                ContentTypeItemCollection source = ContentTypeManager.GetContentTypes(Context(s, "sites/source"), null);
                ContentTypeItem contract = source.Single(c => c.Title == "Contract");
                ContentTypeItem expense = source.Single(c => c.Title == "Expense Report");
                // Each run asks for the title "Contract" with AddSuffix on a name clash and
                // IsCopyOnSameId set, so the source id is kept.
                Func<string, ContentTypeUploadOptions> options = title => new ContentTypeUploadOptions(Context(s, "sites/target"), null) { NewContentTypeTitle = title, AlreadyExistsAction = MigrationItemAlreadyExists.AddSuffix, IsCopyOnSameId = true };
                // Trace: Contract arrives as "Contract"; Expense Report, also asked to be
                // "Contract", clashes by name and becomes "Contract (1)" with its own id; Contract
                // again, its id already on the target, ends with
                // MigrationItemAlreadyExistsException in Error rather than throwing.
                new ActionMigrateContentType(new[] { contract }, options("Contract"), "Contract", false).Run();
                new ActionMigrateContentType(new[] { expense }, options("Contract"), "Contract", false).Run();
                ActionMigrateContentType again = new ActionMigrateContentType(new[] { contract }, options("Contract"), "Contract", false);
                again.Run();

                XElement[] types = Web(s, "sites/target").Element("ContentTypes").Elements().ToArray();
                XElement copy = types.Single(t => (string)t.Attribute("ID") == contract.ContentTypeId);
                Assert.Equal("Contract", (string)copy.Attribute("Name"));
                // The copy keeps its field refs, and the site column ContractEnd is created on the
                // target web as well.
                Assert.Contains("ContractEnd", Names(copy, "FieldRefs", "Name"));
                Assert.Contains("ContractEnd", Names(Web(s, "sites/target"), "Fields", "Name"));
                Assert.Equal("Contract (1)", (string)types.Single(t => (string)t.Attribute("ID") == expense.ContentTypeId).Attribute("Name"));
                Assert.IsType<MigrationItemAlreadyExistsException>(again.Error);
            }
        }

        [Fact]
        public void ListsAndContentTypesSavedToAPackageUploadTheSame()
        {
            using (StandIn s = new StandIn())
            {
                // The package file is written inside StandIn.Folder.
                string file = Path.Combine(s.Folder, "Expenses.swp");
                using (Package package = new Package())
                {
                    package.Lists.Add(ListManager.GetLists(Context(s, "sites/source"), null).Single(l => l.Title == "Expenses"));
                    package.ContentTypes.Add(ContentTypeManager.GetContentTypes(Context(s, "sites/source"), null).Single(c => c.Title == "Contract"));
                    package.Save(file);
                    // The source list is deleted after saving, so the uploads below can only come
                    // from the package file.
                    ListManager.DeleteList(Context(s, "sites/source"), package.Lists[0].Id);
                }
                using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
                using (Package package = new Package(stream))
                {
                    ListItem list = package.Lists.Single();
                    // The list's content type goes first on its source id, then the list, then the
                    // package's separate Contract type.
                    list.ContentTypes.Single().Upload(new ContentTypeUploadOptions(Context(s, "sites/target"), null) { IsCopyOnSameId = true });
                    list.Upload(new ListItemUploadOptions(Context(s, "sites/target"), list.Title, null));
                    package.ContentTypes.Single().Upload(new ContentTypeUploadOptions(Context(s, "sites/target"), null) { IsCopyOnSameId = true });
                }

                XElement target = TargetList(s, "Expenses");
                Assert.Equal(new[] { "Flight to Oslo", "Team dinner" }, Names(target, "Items", "Title"));
                Assert.Equal(new[] { "Expense Report" }, Names(target, "ContentTypes", "Name"));
                Assert.True(File.Exists(Path.Combine(s.Folder, "sites/target/Lists/Expenses/Attachments/1/receipt.txt")));
                // Contract's field refs arrive in order, Title then ContractEnd.
                Assert.Equal(new[] { "Title", "ContractEnd" }, Names(Web(s, "sites/target").Element("ContentTypes").Elements().Single(c => (string)c.Attribute("Name") == "Contract"), "FieldRefs", "Name"));
            }
        }

        [Fact]
        public void DeleteListAndContentType()
        {
            using (StandIn s = new StandIn())
            {
                ClientContextEx source = Context(s, "sites/source");
                ListItem expenses = ListManager.GetLists(source, null).Single(l => l.Title == "Expenses");
                // The list is deleted by id and the content type by its content type id.
                ListManager.DeleteList(source, expenses.Id);
                ContentTypeManager.DeleteContentType(source, "0x010100C4B2A19E7D3F4C5B8A6E2D1F0C9B7A85");

                Assert.DoesNotContain(ListManager.GetLists(source, null), l => l.Title == "Expenses");
                Assert.DoesNotContain(ContentTypeManager.GetContentTypes(source, null), c => c.Title == "Contract");
                // A second delete of the same list throws; any exception type passes.
                Assert.ThrowsAny<Exception>(() => ListManager.DeleteList(source, expenses.Id));
            }
        }

        [Fact]
        public void GetSubsitesReturnsTheSubsiteWithItsUrl()
        {
            using (StandIn s = new StandIn())
            {
                ClientContextEx source = Context(s, "sites/source");
                // GetSubsites takes the context and the web to look under; the source has exactly
                // one subsite, at the URL StandIn gives for "sites/source/team".
                Subsite team = SubsiteManager.GetSubsites(source, source.Web).Single();
                Assert.Equal("Team Subsite", team.DisplayName);
                Assert.Equal(s.Url("sites/source/team"), team.Url);
            }
        }
    }
}
