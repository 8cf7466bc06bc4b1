namespace FenmeBex.WorkflowMigrator.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using FenmeBex.WorkflowManagement;
    using FenmeBex.WorkflowManagement.Workflows;
    using FenmeBex.WorkflowManagement.ZipPackage;
    using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
    using FenmeBex.WorkflowMigrator.MigrateWorkflowWizard;
    using Xunit;

    /// <summary>
    /// The workflow engine against the stand-in's sample sites: listing, migrating (with the
    /// already-exists choices and unmapped references), packages and deleting.
    /// </summary>
    public class WorkflowEngineTests : IDisposable
    {
        /// <summary>
        /// List ids from the source site. A migrated workflow's rules and markup must no longer
        /// contain them, and DeletesAWorkflowWithItsAssociation uses SourceExpenses as a source
        /// list to associate with.
        /// </summary>
        const string SourceExpenses = "490745bf-cc62-4d5a-bd23-21c59e553e9d";
        const string SourceTasks = "b9881b18-46e3-450c-a06d-80c6a75c28db";
        /// <summary>
        /// One instance per test, so uploads and deletes in one test never reach another.
        /// </summary>
        readonly StandIn _standIn = new StandIn();

        public void Dispose()
        {
            _standIn.Dispose();
        }

        ClientContextEx Connect(string web)
        {
            // Loads the web and executes at once, so an unreachable or missing site fails here
            // rather than in the engine call.
            ClientContextEx ctx = new ClientContextEx(_standIn.Url(web));
            ctx.Load(ctx.Web);
            ctx.ExecuteQuery();
            return ctx;
        }

        WorkflowItem Source(string title)
        {
            return WorkflowManager.GetWorkflows(Connect("sites/source"), null).Single(w => w.Title == title);
        }

        /// <summary>Options for the target site with its Tasks list as the associated list.</summary>
        WorkflowItemUploadOptions Options(out Guid tasks, out Guid history)
        {
            // Each call opens a new context, so every upload in a test gets its own options and
            // connection.
            ClientContextEx target = Connect("sites/target");
            var lists = SharePointUtils.GetLists(target);
            target.ExecuteQuery();
            // Single fails unless the target has exactly one list with each title.
            tasks = lists.Single(l => l.Title == "Tasks").Id;
            history = lists.Single(l => l.Title == "Workflow History").Id;
            // Tests that want no association set AssociatedListId to Guid.Empty after this
            // returns.
            return new WorkflowItemUploadOptions(target, null, Guid.Empty, Guid.Empty) { AssociatedListId = tasks, IsCloneContextNeeded = true };
        }

        /// <summary>Migrates through the wizard's action, as the workflow wizard does.</summary>
        static PageActionState Migrate(WorkflowItem workflow, WorkflowItemUploadOptions options)
        {
            ActionMigrateWorkflow action = new ActionMigrateWorkflow(workflow, options, null, false);
            // RunResult is read only after Run returns. Fields and lists the target lacks are
            // recorded on options, in UnavailableFields and UnavailableLists.
            action.Run();
            return action.RunResult;
        }

        string TargetFile(string folder, string name)
        {
            // For example, TargetFile("Review", "Review.xoml.wfconfig.xml") reads
            // sites/target/Workflows/Review/Review.xoml.wfconfig.xml from the copy.
            return File.ReadAllText(Path.Combine(_standIn.Folder, "sites", "target", "Workflows", folder, name));
        }

        XElement[] TargetAssociations()
        {
            // Returns all associations in the target's web.xml; list associations sit under a List
            // element, site ones do not.
            return XElement.Load(Path.Combine(_standIn.Folder, "sites", "target", "web.xml")).Descendants("WorkflowAssociation").ToArray();
        }

        [Fact]
        public void ListsTheSourceWorkflowsOfEachKind()
        {
            var workflows = WorkflowManager.GetWorkflows(Connect("sites/source"), null);

            // One workflow of each of the four template kinds, compared in sorted title order.
            Assert.Equal(new[] { "Contract Review", "Expense Approval", "Feedback Round", "Weekly Cleanup" }, workflows.Select(w => w.Title).OrderBy(t => t));
            Assert.Equal(WorkflowTemplateType.List, workflows.Single(w => w.Title == "Expense Approval").WorkflowType);
            Assert.Equal(WorkflowTemplateType.ReusableWorkflow, workflows.Single(w => w.Title == "Contract Review").WorkflowType);
            Assert.Equal(WorkflowTemplateType.GloballyReusableWorkflow, workflows.Single(w => w.Title == "Feedback Round").WorkflowType);
            Assert.Equal(WorkflowTemplateType.Site, workflows.Single(w => w.Title == "Weekly Cleanup").WorkflowType);
            // Only the first workflow, in the order returned, is checked for its modifier's
            // display name.
            Assert.Equal("SharePoint Admin", workflows[0].ModifiedBy.DisplayName);
        }

        [Fact]
        public void MigratesAListWorkflowWithTheTargetsListIdsAndFollowsTheExistsChoice()
        {
            WorkflowItem workflow = Source("Expense Approval");
            Guid tasks, history;
            WorkflowItemUploadOptions options = Options(out tasks, out history);
            // The target's Tasks list has no ApprovalState field for the item the workflow runs on.
            Assert.Equal(PageActionState.SuccessWithWarning, Migrate(workflow, options));
            Assert.Equal("ApprovalState", options.UnavailableFields.Single().InternalName);

            // The copied config must point its ListID and HistoryListID at the target's lists, not
            // the source's.
            XElement association = XElement.Parse(TargetFile("Expense Approval", "Expense Approval.xoml.wfconfig.xml")).Element("Association");
            Assert.Equal(tasks, (Guid)association.Attribute("ListID"));
            Assert.Equal(history, (Guid)association.Attribute("HistoryListID"));
            Assert.DoesNotContain(SourceExpenses, TargetFile("Expense Approval", "Expense Approval.xoml.rules"));
            Assert.Contains(tasks.ToString(), TargetFile("Expense Approval", "Expense Approval.xoml"));
            Assert.DoesNotContain(SourceTasks, TargetFile("Expense Approval", "Expense Approval.xoml"));
            // The association on the target's Tasks list refers back to the source workflow's id
            // through BaseId.
            Assert.Equal(workflow.Id, (Guid)TargetAssociations().Single(a => (string)a.Ancestors("List").Single().Attribute("Title") == "Tasks").Attribute("BaseId"));

            // Uploading again with default options throws, since the title exists. Rename writes
            // "Expense Approval 2", and Overwrite replaces the original, so exactly two
            // associations remain.
            Assert.Throws<WorkflowAlreadyExistsException>(() => workflow.Upload(Options(out tasks, out history)));
            WorkflowItemUploadOptions rename = Options(out tasks, out history);
            rename.AlreadyExistsAction = MigrationItemAlreadyExists.Rename;
            workflow.Upload(rename);
            Assert.Contains("<Template", TargetFile("Expense Approval 2", "Expense Approval 2.xoml.wfconfig.xml"));
            WorkflowItemUploadOptions overwrite = Options(out tasks, out history);
            overwrite.AlreadyExistsAction = MigrationItemAlreadyExists.Overwrite;
            workflow.Upload(overwrite);
            Assert.Equal(new[] { "Expense Approval", "Expense Approval 2" }, TargetAssociations().Select(a => a.Attribute("Name").Value).OrderBy(n => n));
        }

        [Fact]
        public void MigratesAReusableWorkflowForTheChosenContentTypeWithoutAssociation()
        {
            Guid tasks, history;
            WorkflowItemUploadOptions options = Options(out tasks, out history);
            // No associated list plus a content type id binds the template to 0x0101 under the new
            // title, so no association is written.
            options.AssociatedListId = Guid.Empty;
            options.NewContentTypeId = "0x0101";
            options.WorkflowTitle = "Review";
            Assert.Equal(PageActionState.Success, Migrate(Source("Contract Review"), options));

            XElement config = XElement.Parse(TargetFile("Review", "Review.xoml.wfconfig.xml"));
            Assert.Equal("0x0101", (string)config.Element("Template").Attribute("ContentTypeId"));
            Assert.Equal("Workflows/Review/Review.xoml", (string)config.Element("Template").Attribute("XomlHref"));
            Assert.Empty(TargetAssociations());
            Assert.Empty(options.UnavailableLists);
        }

        [Fact]
        public void ReportsAListTheTargetLacks()
        {
            // The source workflow also looks up the Contracts list, which the target doesn't have.
            string xoml = Path.Combine(_standIn.Folder, "sites", "source", "Workflows", "Expense Approval", "Expense Approval.xoml");
            // Puts a lookup before the first LogToHistoryListActivity. The leading {} is XAML's
            // escape, so the braces stay part of the ListId value.
            File.WriteAllText(xoml, File.ReadAllText(xoml).Replace("<ns0:LogToHistoryListActivity",
                "<ns0:LookupActivity ListId=\"{}{cf4edf14-e39b-4daf-8513-c8b806830c62}\" FieldName=\"ContractEnd\" x:Name=\"ID99\" /><ns0:LogToHistoryListActivity"));
            Guid tasks, history;
            WorkflowItemUploadOptions options = Options(out tasks, out history);
            Assert.Equal(PageActionState.SuccessWithWarning, Migrate(Source("Expense Approval"), options));

            // Exactly one list is reported missing: its title is resolved from the source and its
            // id is kept as written.
            WorkflowItemUploadOptions.UnavailableList missing = options.UnavailableLists.Single();
            Assert.Equal("Contracts", missing.Title);
            Assert.Equal(new Guid("cf4edf14-e39b-4daf-8513-c8b806830c62"), missing.Id);
        }

        [Fact]
        public void APackageGivesBackTheWorkflowsAndUploadsThem()
        {
            string file = Path.Combine(_standIn.Folder, "workflows.swp");
            var workflows = WorkflowManager.GetWorkflows(Connect("sites/source"), null);
            Package saved = new Package();
            int percent = 0;
            // PercentDone holds the last progress report, which must be 100 once Save returns.
            saved.SaveProgress += (s, a) => percent = a.PercentDone;
            saved.Workflows.AddRange(workflows);
            saved.Save(file);
            Assert.Equal(100, percent);

            using (FileStream stream = File.OpenRead(file))
            using (Package package = new Package(stream))
            {
                // Titles, types and associated list titles come back from the package in the saved
                // order.
                Assert.Equal(workflows.Select(w => w.Title + w.WorkflowType + w.AssociatedListTitle), package.Workflows.Select(w => w.Title + w.WorkflowType + w.AssociatedListTitle));
                Guid tasks, history;
                WorkflowItemUploadOptions options = Options(out tasks, out history);
                // Weekly Cleanup is a site workflow, so with no associated list it gets a
                // web-level association.
                options.AssociatedListId = Guid.Empty;
                package.Workflows.Single(w => w.Title == "Weekly Cleanup").Upload(options);
            }
            Assert.Contains("Weekly Cleanup", TargetFile("Weekly Cleanup", "Weekly Cleanup.xoml.wfconfig.xml"));
            // The association with no List ancestor is the site-level one.
            Assert.Equal("Weekly Cleanup", (string)TargetAssociations().Single(a => !a.Ancestors("List").Any()).Attribute("Name"));
        }

        [Fact]
        public void DeletesAWorkflowWithItsAssociation()
        {
            ClientContextEx source = Connect("sites/source");
            // A copy in its own site under a new name is another template: deleting it leaves the original's association.
            Source("Expense Approval").Upload(new WorkflowItemUploadOptions(source, null, Guid.Empty, Guid.Empty) { AssociatedListId = new Guid(SourceExpenses), WorkflowTitle = "Expense Approval B" });
            // The copy has its own title and template, so deleting it must leave the original's
            // association in web.xml.
            WorkflowManager.DeleteWorkflow(source, "Expense Approval B", null);
            Assert.Contains(XElement.Load(Path.Combine(_standIn.Folder, "sites", "source", "web.xml")).Descendants("WorkflowAssociation"), a => (string)a.Attribute("Name") == "Expense Approval");

            // Deleting the original removes its listing, its template folder and its association.
            WorkflowManager.DeleteWorkflow(source, "Expense Approval", null);

            Assert.DoesNotContain("Expense Approval", WorkflowManager.GetWorkflows(source, null).Select(w => w.Title));
            Assert.False(Directory.Exists(Path.Combine(_standIn.Folder, "sites", "source", "Workflows", "Expense Approval")));
            Assert.DoesNotContain(XElement.Load(Path.Combine(_standIn.Folder, "sites", "source", "web.xml")).Descendants("WorkflowAssociation"), a => (string)a.Attribute("Name") == "Expense Approval");
        }
    }
}
