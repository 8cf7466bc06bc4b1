/*
 * Runs MigratorConsole as a WinForms program, with windows shown and a message loop pumped by
 * hand. Pump drives the loop until a condition holds or a timeout passes, Start shows the console
 * and waits for its ribbon to be enabled, and Find searches a control tree. The tests cover saving
 * and restoring the node tree, moving a site by drag and drop, connecting a site and loading its
 * child nodes, and the username and cookie sign-in forms.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using FenmeBex.DesktopConsole;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using Xunit;

namespace FenmeBex.WorkflowMigrator.Tests
{
    /// <summary>
    /// The program as it runs: MigratorConsole with its window, nodes and the stand-in's sites.
    /// The trial dialog that the start shows is closed as a user would during the trial.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Runs Application.DoEvents in 10 ms steps until the condition holds or 20 seconds pass,
        /// then asserts the condition, so a timeout fails the test instead of hanging it. The 50 ms
        /// timer ticks inside that loop, and setting DialogResult closes any TrialDialog shown
        /// modally so the code that showed it can go on.
        /// </summary>
        static void Pump(Func<bool> until)
        {
            var sw = Stopwatch.StartNew();
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    // ToList takes a copy first, since closing dialogs changes OpenForms.
                    foreach (var dlg in Application.OpenForms.OfType<TrialDialog>().ToList())
                        dlg.DialogResult = DialogResult.Cancel;
                };
                timer.Start();
                while (!until() && sw.ElapsedMilliseconds < 20000)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }
            Assert.True(until());
        }

        static MigratorConsole Start()
        {
            var console = new MigratorConsole();
            ((Form)console.Window).Show();
            // An enabled ribbon is taken as the sign that start-up has finished.
            Pump(() => console.Ribbon.Enabled);
            return console;
        }

        /// <summary>
        /// Depth first in Controls order: a child's own subtree is searched before its next
        /// sibling; null when no control of type T is found.
        /// </summary>
        static T Find<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                var found = c as T ?? Find<T>(c);
                if (found != null)
                    return found;
            }
            return null;
        }

        [Fact]
        public void TreeIsSavedOnCloseAndRestoredOnStart()
        {
            // The saved tree file already there is kept in memory and written back in finally;
            // when there was none, the file the test made is deleted.
            string saved = File.Exists(Globals.SavedTreeFile) ? File.ReadAllText(Globals.SavedTreeFile) : null;
            try
            {
                if (File.Exists(Globals.SavedTreeFile)) File.Delete(Globals.SavedTreeFile);
                var first = Start();
                var folder = new NodeFolder("Projects");
                first.Nodes.First().AddChildNode(folder);
                var site = new NodeSite("Secure", "http://127.0.0.1:1/sites/secure", "jdoe", "Pass@word1");
                folder.AddChildNode(site);
                site.AddChildNode(new NodeSite("Team", "http://127.0.0.1:1/sites/secure/team", "jdoe", "Team@pass1"));
                ((Form)first.Window).Close();
                Assert.DoesNotContain("Pass@word1", File.ReadAllText(Globals.SavedTreeFile));

                // A second console restores the folder, the site and its child site, with both
                // passwords recovered.
                var second = Start();
                var restoredFolder = second.Nodes.First().Nodes.Single();
                Assert.Equal("Projects", restoredFolder.Title);
                var restoredSite = (NodeSite)restoredFolder.Nodes.Single();
                Assert.Equal("Pass@word1", restoredSite.Password);
                Assert.Equal("Team@pass1", restoredSite.SavedNodes.Single().Password);
                ((Form)second.Window).Dispose();
            }
            finally
            {
                if (saved != null)
                    File.WriteAllText(Globals.SavedTreeFile, saved);
                else
                    File.Delete(Globals.SavedTreeFile);
            }
        }

        [Fact]
        public void DroppingASiteOnAFolderMovesIt()
        {
            // This console is never shown: OnTreeViewDragDrop is called directly, with the site as
            // drag data stored under typeof(Node).
            var console = new MigratorConsole();
            var root = console.Nodes.First();
            var folder = new NodeFolder("Target");
            root.AddChildNode(folder);
            var site = new NodeSite("Site", "http://127.0.0.1:1/sites/x", null, null);
            root.AddChildNode(site);
            var data = new DataObject();
            data.SetData(typeof(Node), site);

            console.OnTreeViewDragDrop(folder, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move));

            // The site moves under the folder, leaves Root's children and stays registered with
            // the console.
            Assert.Same(folder, site.Parent);
            Assert.Same(site, console.GetNode(site.Id));
            Assert.DoesNotContain(site, root.Nodes);
            ((Form)console.Window).Dispose();
        }

        [Fact]
        public void SiteConnectsAndGetsItsChildren()
        {
            using (var standIn = new StandIn())
            {
                var console = Start();
                var site = new NodeSite("Source", standIn.Url("sites/source"), null, null);
                console.Nodes.First().AddChildNode(site);
                site.Connect();
                // Pump waits until the site is connected, no longer connecting, and has at least
                // four child nodes.
                Pump(() => site.IsConnected && !site.IsConnectingInProgress && site.Nodes.Count() >= 4);
                Assert.Contains(site.Nodes, n => n is NodeWorkflows);
                Assert.Contains(site.Nodes, n => n is NodeLists);
                Assert.Contains(site.Nodes, n => n is NodeSubsites);
                Assert.Contains(site.Nodes, n => n is NodeContentTypes);

                // A node whose control is closed while it refreshes ends the refresh.
                NodeWorkflows workflows = site.Nodes.OfType<NodeWorkflows>().Single();
                Pump(() => !workflows.IsRefreshInProgress);
                // Starts a refresh and disposes its control straight away; the second Pump passes
                // only if the refresh then ends.
                workflows.RefreshData();
                workflows.Control.Dispose();
                Pump(() => !workflows.IsRefreshInProgress);
                ((Form)console.Window).Dispose();
            }
        }

        [Fact]
        public void RefusedSignInShowsTheCredentialsFormAndItsSignInConnects()
        {
            using (var standIn = new StandIn())
            {
                var console = Start();
                // One site has a wrong password and the claims site has no credentials; each ends
                // up showing its sign-in form inside its node's control.
                var site = new NodeSite("Secure", standIn.Url("sites/secure"), "jdoe", "wrong");
                var claims = new NodeSite("Claims", standIn.Url("sites/claims"), null, null);
                console.Nodes.First().AddChildNode(site);
                console.Nodes.First().AddChildNode(claims);
                site.Connect();
                claims.Connect();
                Pump(() => Find<CredentialsControlUsername>(site.Control) != null && Find<CredentialsControlCookies>(claims.Control) != null);
                Assert.False(site.IsConnected);

                var form = Find<CredentialsControlUsername>(site.Control);
                form.Username = "jdoe";
                // The password box and login button are found by control name.
                form.Controls["textPassword"].Text = "Pass@word1";
                ((Button)form.Controls["buttonLogin"]).PerformClick();
                Pump(() => site.IsConnected && !site.IsConnectingInProgress);

                // The browser's part: the claims site's cookie, handed on as webBrowser_Navigated does.
                var browser = Find<CredentialsControlCookies>(claims.Control);
                var cookies = new CookieCollection { new Cookie("FedAuth", Convert.ToBase64String(Encoding.UTF8.GetBytes("alice:Alice@1")), "/", "127.0.0.1") };
                // Cookies is set by reflection, then the Login event is raised by invoking its
                // private backing field as a delegate.
                typeof(CredentialsControlCookies).GetProperty("Cookies").SetValue(browser, cookies);
                ((EventHandler)typeof(CredentialsControlCookies).GetField("Login", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(browser))(browser, EventArgs.Empty);
                var header = Find<WebsiteHeaderControl>(claims.Control);
                // Connected is awaited together with the header's URL label being filled in.
                Pump(() => claims.IsConnected && header.Controls["labelUrl"].Text != "");
                Assert.Equal("Claims Site - " + standIn.Url("sites/claims"), header.Controls["labelUrl"].Text);
                Assert.EndsWith("alice", header.Controls["labelUser"].Text);
                // Back on the site, with or without the site's trailing slash.
                Assert.True(ClaimsWebAuth.IsSitePage(new Uri(standIn.Url("sites/claims") + "/"), new Uri(standIn.Url("sites/claims"))));
                // A URL that only extends the site's path, as "claimsother" does, is not a page of
                // the site.
                Assert.False(ClaimsWebAuth.IsSitePage(new Uri(standIn.Url("sites/claims")), new Uri(standIn.Url("sites/claimsother"))));
                ((Form)console.Window).Dispose();
            }
        }
    }
}
