namespace FenmeBex.WorkflowMigrator.Tests
{
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Linq;
    using System.Runtime.ExceptionServices;
    using System.Threading;
    using System.Windows.Forms;
    using FenmeBex.WorkflowManagement.ContentTypes;
    using FenmeBex.WorkflowManagement.Lists;
    using FenmeBex.WorkflowManagement.Workflows;
    using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
    using FenmeBex.WorkflowMigrator.MigrateWizard;
    using FenmeBex.WorkflowMigrator.MigrateWorkflowWizard;
    using Xunit;

    /// <summary>
    /// Each wizard driven page by page against the stand-in's sample sites, on a UI thread of its
    /// own that pumps messages while it waits.
    /// </summary>
    public class WizardTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own folder copy and
        /// its own loopback port.
        /// </summary>
        readonly StandIn _standIn = new StandIn();

        /// <summary>
        /// Runs for every test; Directory.CreateDirectory returns without error when the folder
        /// already exists.
        /// </summary>
        public WizardTests()
        {
            // The console makes the log folder when it starts.
            Directory.CreateDirectory(Globals.CommonAppDataFolder);
        }

        /// <summary>
        /// Stops the server and deletes this test's folder copy; StandIn ignores an IOException
        /// from the delete.
        /// </summary>
        public void Dispose()
        {
            _standIn.Dispose();
        }

        /// <summary>
        /// For example, Context("target") addresses BaseUrl + "sites/target". Unlike Connect in
        /// WorkflowEngineTests, it does not load the web first.
        /// </summary>
        ClientContextEx Context(string site)
        {
            return new ClientContextEx(_standIn.Url("sites/" + site));
        }

        /// <summary>
        /// Posts to the UI thread's queue, which Pump runs: Mono's WindowsFormsSynchronizationContext
        /// posts to the thread that used it first, maybe another test's.
        /// </summary>
        sealed class PumpedContext : SynchronizationContext
        {
            /// <summary>
            /// Static and shared by every instance: any PumpedContext adds to it, and only Pump
            /// takes from it, on the UI thread.
            /// </summary>
            public static readonly ConcurrentQueue<Action> Posted = new ConcurrentQueue<Action>();

            /// <summary>
            /// Only Post is overridden, so posted continuations wait in the queue until a test
            /// pumps. Send keeps the base behaviour and runs at once.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                Posted.Enqueue(() => d(state));
            }
        }

        /// <summary>
        /// One UI thread serves every test.
        /// </summary>
        static readonly BlockingCollection<Action> UiWork = new BlockingCollection<Action>();

        /// <summary>
        /// Starts the single consumer thread once per test run. It is a background thread, so it
        /// does not keep the process alive when the run ends.
        /// </summary>
        static WizardTests()
        {
            Thread thread = new Thread(() =>
            {
                // GetConsumingEnumerable blocks until work arrives and yields items in order, so
                // test bodies never overlap on this thread.
                foreach (Action work in UiWork.GetConsumingEnumerable())
                {
                    // Installed before every item, so each test starts with a PumpedContext,
                    // whatever the previous work left on the thread.
                    SynchronizationContext.SetSynchronizationContext(new PumpedContext());
                    work();
                }
            }) { IsBackground = true };
            // Windows Forms controls, timers and dialogs need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Runs body on the UI thread and waits for it. An exception is carried back and rethrown
        /// through ExceptionDispatchInfo, which keeps its original stack trace for xUnit.
        /// </summary>
        static void OnUiThread(Action body)
        {
            Exception error = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                UiWork.Add(() =>
                {
                    try
                    {
                        body();
                    }
                    catch (Exception e)
                    {
                        // The exception is captured here rather than allowed to escape. Escaping
                        // would end the consumer loop, and done would never be set.
                        error = e;
                    }
                    done.Set();
                });
                // Waits without a timeout; a stuck wait inside body is ended by the 60-second
                // limit in Pump.
                done.WaitOne();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Checks the condition before each round, so a condition that is already true returns at
        /// once. After 60 seconds the Assert throws and the test fails with "timed out".
        /// </summary>
        static void Pump(Func<bool> until)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!until())
            {
                Assert.True(DateTime.Now < end, "timed out");
                // Lets the forms handle queued window messages, including Forms timer ticks and
                // Control.Invoke callbacks.
                Application.DoEvents();
                Action posted;
                // Then drains everything posted through PumpedContext, including posts that these
                // callbacks queue while the loop runs.
                while (PumpedContext.Posted.TryDequeue(out posted))
                    posted();
                // The short sleep stops the loop from spinning a core while background loads
                // finish.
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Searches all descendants. Single throws when no control or more than one control has the
        /// name, which fails the test.
        /// </summary>
        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Clicks Next, once it is enabled, until the page is shown.
        /// </summary>
        static void NextTo(MigrateWizard.Wizard wizard, Control page)
        {
            Button next = Find<Button>(wizard, "buttonNext");
            // Each pass waits for Next to be enabled, then clicks once. The loop repeats until the
            // wanted page is visible, so it passes through any number of pages in between.
            while (!page.Visible)
            {
                Pump(() => next.Enabled);
                // Reinstalled before each click, so work started by the page change posts to this
                // thread's queue, which Pump drains.
                SynchronizationContext.SetSynchronizationContext(new PumpedContext());
                next.PerformClick();
            }
        }

        /// <summary>
        /// Answers the next overwrite question with the button; a second question stays open.
        /// </summary>
        static Func<int> Answer(string button)
        {
            // Counts the dialogs answered; the returned function reads the count after the wizard
            // run.
            int count = 0;
            // A Forms timer ticks on the UI thread and only while messages are processed, which
            // here means inside Pump.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                OverwriteDialog dialog = Application.OpenForms.OfType<OverwriteDialog>().FirstOrDefault(d => d.Visible);
                if (dialog != null)
                {
                    count++;
                    // Stopping before the click means one Answer call handles exactly one dialog;
                    // a later question stays open.
                    timer.Stop();
                    Find<Button>(dialog, button).PerformClick();
                }
            };
            timer.Start();
            return () => count;
        }

        /// <summary>
        /// Shows the wizard, picks the target site by URL and goes through the settings (settings
        /// runs on settingsPage) to the actions page, which it leaves once the actions have ended.
        /// </summary>
        void Run(MigrateWizard.Wizard wizard, string target, Control settingsPage = null, Action settings = null)
        {
            wizard.Show();
            NextTo(wizard, wizard.PageTargetSite);
            Find<TextBox>(wizard.PageTargetSite, "textUrl").Text = _standIn.Url("sites/" + target);
            // Without a settings page, the clicks go straight from the target-site page to the
            // actions page.
            if (settingsPage != null)
            {
                NextTo(wizard, settingsPage);
                settings();
            }
            NextTo(wizard, wizard.PageActions);
            Button next = Find<Button>(wizard, "buttonNext");
            // Returns with the actions page still shown and Next enabled. Callers read
            // PageActions.Result and then move on with NextTo or a click of their own.
            Pump(() => next.Enabled);
        }

        static WorkflowItem Workflow(ClientContextEx ctx, string title)
        {
            // Single throws unless exactly one workflow has this title; progress reports are
            // ignored.
            return WorkflowManager.GetWorkflows(ctx, p => { }).Single(w => w.Title == title);
        }

        [Fact]
        public void WorkflowWizardMigratesAWorkflowAndAClashFollowsTheOverwriteChoice()
        {
            OnUiThread(() =>
            {
                MigratorConsole console = new MigratorConsole();
                ClientContextEx source = Context("source");
                WorkflowItem workflow = Workflow(source, "Weekly Cleanup");

                // Passing null as the last argument gives no console site, so the target URL is
                // typed on the target-site page.
                using (var wizard = new MigrateWorkflowWizard.Wizard(console, new[] { workflow }, null))
                {
                    Run(wizard, "target");
                    Assert.Equal(PageActions.ActionResult.Success, wizard.PageActions.Result);
                    NextTo(wizard, wizard.PageFinish);
                    // The log file the wizard wrote must record the successful action.
                    Assert.Contains("Action completed successfully", File.ReadAllText(wizard.LogFile.LogFilePath));
                }
                // After the first run, the target has exactly one workflow with this title.
                Assert.Single(WorkflowManager.GetWorkflows(Context("target"), p => { }), w => w.Title == "Weekly Cleanup");

                // The same workflow again: Skip leaves the target as it is, with a warning.
                Func<int> asked = Answer("buttonSkip");
                // The timer armed just above is already running when this wizard's overwrite
                // question appears during Run.
                using (var wizard = new MigrateWorkflowWizard.Wizard(console, new[] { workflow }, null))
                {
                    Run(wizard, "target");
                    // The title clashes, so exactly one question is asked. Skip turns the result
                    // into SuccessWithWarnings.
                    Assert.Equal(1, asked());
                    Assert.Equal(PageActions.ActionResult.SuccessWithWarnings, wizard.PageActions.Result);
                }
                // StartsWith would also match a renamed copy, so Single shows that Skip created no
                // second workflow.
                Assert.Single(WorkflowManager.GetWorkflows(Context("target"), p => { }), w => w.Title.StartsWith("Weekly Cleanup"));
            });
        }

        [Fact]
        public void ReusableWorkflowMigratesToATargetWithoutTheListItRunsOn()
        {
            OnUiThread(() =>
            {
                WorkflowItem workflow = Workflow(Context("source"), "Contract Review");
                using (var wizard = new MigrateWorkflowWizard.Wizard(new MigratorConsole(), new[] { workflow }, null))
                {
                    Run(wizard, "target");
                    Assert.Equal(PageActions.ActionResult.Success, wizard.PageActions.Result);
                }
                // The target has no list the workflow is bound to, yet the run reports plain
                // Success and the workflow appears.
                Assert.Contains(WorkflowManager.GetWorkflows(Context("target"), p => { }), w => w.Title == "Contract Review");
            });
        }

        [Fact]
        public void FieldsMissingOnTheTargetListBringTheWarningsPageBack()
        {
            OnUiThread(() =>
            {
                // The target gets an Expenses list without the fields the workflow uses.
                ClientContextEx target = Context("target");
                // Template type 100 is SharePoint's generic custom list, so the new list has only
                // the default fields.
                target.Web.Lists.Add(new Microsoft.SharePoint.Client.ListCreationInformation { Title = "Expenses", TemplateType = 100 });
                target.ExecuteQuery();

                WorkflowItem workflow = Workflow(Context("source"), "Expense Approval");
                using (var wizard = new MigrateWorkflowWizard.Wizard(new MigratorConsole(), new[] { workflow }, null))
                {
                    Run(wizard, "target");
                    Assert.Equal(PageActions.ActionResult.SuccessWithWarnings, wizard.PageActions.Result);
                    // A single click rather than NextTo, so the next assertion checks the page
                    // that one click opens.
                    Find<Button>(wizard, "buttonNext").PerformClick();
                    Assert.True(wizard.PageWarnings.Visible);
                    NextTo(wizard, wizard.PageFinish);
                }
            });
        }

        [Fact]
        public void CredentialsPageComesBackWhenTheTargetAsksForThemAndAConsoleSiteLendsItsOwn()
        {
            OnUiThread(() =>
            {
                WorkflowItem workflow = Workflow(Context("source"), "Weekly Cleanup");
                using (var wizard = new MigrateWorkflowWizard.Wizard(new MigratorConsole(), new[] { workflow }, null))
                {
                    wizard.Show();
                    NextTo(wizard, wizard.PageTargetSite);
                    Find<TextBox>(wizard.PageTargetSite, "textUrl").Text = _standIn.Url("sites/secure");
                    // The secure site asks for credentials, so the wizard stops on the credentials
                    // page.
                    NextTo(wizard, wizard.PageTargetSiteCredentials);

                    Find<TextBox>(wizard, "textUsername").Text = "CONTOSO\\jdoe";
                    Find<TextBox>(wizard, "textPassword").Text = "wrong";
                    // One click with a wrong password leaves the wizard on the credentials page.
                    Find<Button>(wizard, "buttonNext").PerformClick();
                    Assert.True(wizard.PageTargetSiteCredentials.Visible);

                    Find<TextBox>(wizard, "textPassword").Text = "Pass@word1";
                    NextTo(wizard, wizard.PageSettings);
                    // TrimEnd is needed because Url strips slashes while the context URL may keep
                    // a trailing one.
                    Assert.Equal(_standIn.Url("sites/secure"), wizard.TargetClientContext.Url.TrimEnd('/'));
                }

                // A console site given as the target (a drop on it) lends its stored credentials.
                NodeSite site = new NodeSite("Secure", _standIn.Url("sites/secure"), "CONTOSO\\jdoe", "Pass@word1");
                // A NodeSite as the last argument supplies the target and its credentials. NextTo
                // then reaches settings without entering the credentials page, which the Visited
                // check shows.
                using (var wizard = new MigrateWorkflowWizard.Wizard(new MigratorConsole(), new[] { workflow }, site))
                {
                    wizard.Show();
                    NextTo(wizard, wizard.PageSettings);
                    Assert.False(wizard.PageTargetSiteCredentials.Visited);
                }
            });
        }

        [Fact]
        public void ListWizardMigratesAListAndCancelStopsTheRemainingActions()
        {
            OnUiThread(() =>
            {
                MigratorConsole console = new MigratorConsole();
                // Both lists come from the source. The first run migrates only Expenses, so the
                // second run, with both lists, clashes on Expenses.
                ListItem[] lists = ListManager.GetLists(Context("source"), p => { }).Cast<ListItem>()
                    .Where(l => l.Title == "Expenses" || l.Title == "Contracts").ToArray();

                using (var wizard = new MigrateListWizard.Wizard(console, lists.Where(l => l.Title == "Expenses").ToArray(), null))
                {
                    Run(wizard, "target");
                    Assert.Equal(PageActions.ActionResult.Success, wizard.PageActions.Result);
                    NextTo(wizard, wizard.PageFinish);
                }
                Assert.Contains(ListManager.GetLists(Context("target"), p => { }).Cast<ListItem>(), l => l.Title == "Expenses");

                // Expenses clashes now; Cancel ends every action that has not run.
                Func<int> asked = Answer("buttonCancel");
                using (var wizard = new MigrateListWizard.Wizard(console, lists, null))
                {
                    // The grid's first title, in edit from the start, keeps its value when the edit ends.
                    Run(wizard, "target", wizard.PageSettings, () =>
                    {
                        DataGridView grid = Find<DataGridView>(wizard.PageSettings, "dataGrid");
                        // The grid fills asynchronously; two rows, one per list, mark the end of
                        // the load.
                        Pump(() => grid.Rows.Count == 2);
                        // Back again while the grid, shown a second time, is still loading.
                        Button back = Find<Button>(wizard, "buttonBack");
                        // Back, forward and back again: the second visit starts another load, and
                        // leaving during it must still return to the target-site page.
                        back.PerformClick();
                        NextTo(wizard, wizard.PageSettings);
                        back.PerformClick();
                        Assert.True(wizard.PageTargetSite.Visible);
                        NextTo(wizard, wizard.PageSettings);
                        Pump(() => grid.Rows.Count == 2);
                        // Ends the edit the first cell starts in. The titles must still match the
                        // source lists, in the same order.
                        grid.EndEdit();
                        Assert.Equal(lists.Select(l => l.Title), grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
                    });
                    // Only Expenses clashes, so one question is asked, and answering Cancel makes
                    // the whole run Cancelled.
                    Assert.Equal(1, asked());
                    Assert.Equal(PageActions.ActionResult.Cancelled, wizard.PageActions.Result);
                    // Every action named after one of the two lists ends Cancelled, the one asked
                    // about and the one not yet run.
                    Assert.All(wizard.PageActions.Actions.Where(a => lists.Any(l => l.Title == a.Name)), a => Assert.Equal(PageActionState.Cancelled, a.State));
                }
                // Contracts was never created on the target, because its action did not run.
                Assert.DoesNotContain(ListManager.GetLists(Context("target"), p => { }).Cast<ListItem>(), l => l.Title == "Contracts");
            });
        }

        [Fact]
        public void ContentTypeWizardMigratesAContentType()
        {
            OnUiThread(() =>
            {
                ContentTypeItem contentType = ContentTypeManager.GetContentTypes(Context("source"), p => { }).Cast<ContentTypeItem>()
                    .Single(c => c.Title == "Expense Report");
                using (var wizard = new MigrateContentTypeWizard.Wizard(new MigratorConsole(), new[] { contentType }, null))
                {
                    // Options made for a first target are not taken for a second one, chosen on going back.
                    Run(wizard, "source", wizard.PageSettings, () =>
                    {
                        Button next = Find<Button>(wizard, "buttonNext");
                        // The settings for the first chosen target, the source site itself, have
                        // loaded once Next is enabled.
                        Pump(() => next.Enabled);
                        Find<Button>(wizard, "buttonBack").PerformClick();
                        Find<TextBox>(wizard.PageTargetSite, "textUrl").Text = _standIn.Url("sites/target");
                        NextTo(wizard, wizard.PageSettings);
                        // Choosing another target resets the page: Next is disabled right after
                        // returning, until the new site's options load.
                        Assert.False(next.Enabled);
                    });
                    // Run goes on from here with NextTo, which waits for the reload before
                    // reaching the actions page.
                    Assert.Equal(PageActions.ActionResult.Success, wizard.PageActions.Result);
                    NextTo(wizard, wizard.PageFinish);
                }
                Assert.Contains(ContentTypeManager.GetContentTypes(Context("target"), p => { }).Cast<ContentTypeItem>(), c => c.Title == "Expense Report");
            });
        }

        [Fact]
        public void ContentTypeSettingsPageShowsAFailedLoadAndStaysInvalid()
        {
            OnUiThread(() =>
            {
                ContentTypeItem contentType = ContentTypeManager.GetContentTypes(Context("source"), p => { }).Cast<ContentTypeItem>()
                    .Single(c => c.Title == "Expense Report");
                using (var wizard = new MigrateContentTypeWizard.Wizard(new MigratorConsole(), new[] { contentType }, null))
                using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
                {
                    // The target site is gone by the time its settings page loads.
                    Control settings = wizard.PageSettings;
                    settings.VisibleChanged += delegate { if (settings.Visible) wizard.TargetClientContext = Context("gone"); };
                    int shown = 0;
                    timer.Tick += delegate
                    {
                        // The failure message is found as any other open form titled like the
                        // wizard. Each one is counted and closed, so no dialog blocks the pump.
                        foreach (Form message in Application.OpenForms.Cast<Form>().Where(f => f != wizard && f.Text == wizard.Text).ToList())
                        {
                            shown++;
                            message.Close();
                        }
                    };
                    timer.Start();
                    wizard.Show();
                    NextTo(wizard, wizard.PageTargetSite);
                    Find<TextBox>(wizard.PageTargetSite, "textUrl").Text = _standIn.Url("sites/target");
                    NextTo(wizard, settings);
                    // Waits for exactly one message and for the refresh status panel to hide,
                    // which marks the failed load as finished.
                    Pump(() => shown == 1 && !Find<Panel>(settings, "panelRefreshStatus").Visible);
                    // A failed load leaves the settings invalid, so Next stays disabled.
                    Assert.False(Find<Button>(wizard, "buttonNext").Enabled);
                }
            });
        }
    }
}
