/*
 * Tests the desktop console base class through small subclasses: Folder and Site nodes whose
 * Compare overrides put folders ahead of sites, and a TestConsole that builds one ribbon panel and
 * adds a single root folder in its constructor. The tests cover adding, sorting, refusing and
 * removing nodes, selection driving the activation callbacks, turning a ribbon panel into a
 * context menu, and the trial salt check. Each test builds its own console, so no state carries
 * from one test to the next.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FenmeBex.DesktopConsole;
using FenmeBex.DesktopConsole.Licensing;
using Xunit;

namespace FenmeBex.WorkflowMigrator.Tests
{
    public class ConsoleTests
    {
        /// <summary>
        /// Folder node that sorts before any Site whatever the titles; between two folders the base
        /// comparison decides.
        /// </summary>
        private class Folder : Node
        {
            public Folder(string title) : base(title) { }

            protected override int Compare(Node other)
            {
                // Returning -1 against a Site is what puts "Z folder" ahead of "A site" in the
                // tree test.
                return other is Site ? -1 : base.Compare(other);
            }
        }

        /// <summary>
        /// Site node with its own Panel as its control and an Active flag that follows the
        /// activation callbacks, so the selection test can see which node the console activated or
        /// deactivated.
        /// </summary>
        private class Site : Node
        {
            public Site(string title) : base(title) { Control = new Panel(); }

            public bool Active { get; private set; }

            public override void OnActivated() { base.OnActivated(); Active = true; }

            public override void OnDeactivated() { base.OnDeactivated(); Active = false; }

            protected override int Compare(Node other)
            {
                // Mirror of Folder.Compare: returning 1 against a Folder keeps the order the same
                // whichever of the two nodes is compared first.
                return other is Folder ? 1 : base.Compare(other);
            }
        }

        /// <summary>
        /// Console with a Home tab holding one panel of three items (the Connect button, a
        /// separator and a hidden button), which the context-menu test checks item by item; Root is
        /// added in the constructor, so each TestConsole starts with one top-level node.
        /// </summary>
        private class TestConsole : FenmeBexDesktopConsole
        {
            public readonly Folder Root = new Folder("Root");
            public readonly RibbonPanel Panel = new RibbonPanel();
            public readonly RibbonButton Button = new RibbonButton("Connect");

            public TestConsole()
            {
                Title = "Console";
                var tab = new RibbonTab { Text = "Home" };
                Ribbon.Tabs.Add(tab);
                tab.Panels.Add(Panel);
                Panel.Items.Add(Button);
                Panel.Items.Add(new RibbonSeparator());
                // Visible = false here is what the context-menu test expects back as a menu item
                // that isn't Available.
                Panel.Items.Add(new RibbonButton("Hidden") { Visible = false });
                AddNode(Root);
            }

            /// <summary>
            /// These two wrappers expose the protected AddNode and RemoveNode to the tests.
            /// </summary>
            public void Add(Node node) { AddNode(node); }

            public void Remove(Node node) { RemoveNode(node); }
        }

        /// <summary>
        /// Builds Root &gt; { A site, Z folder &gt; Sub }, then checks ordering, parent lookup,
        /// refusal of a second add, and removal and re-adding of a subtree.
        /// </summary>
        [Fact]
        public void TreeAddsRefusesTwiceSortsAndRemovesSubtrees()
        {
            var console = new TestConsole();
            var site = new Site("A site");
            var folder = new Folder("Z folder");
            var sub = new Site("Sub");
            console.Root.AddChildNode(site);
            console.Root.AddChildNode(folder);
            folder.AddChildNode(sub);

            // Only Root is top level; children join through AddChildNode, not through the
            // console's own node list.
            Assert.Same(console.Root, console.Nodes.Single());
            // Folder first despite its later title, because of the Compare overrides.
            Assert.Equal(new Node[] { folder, site }, console.Root.Nodes);
            Assert.Same(folder, sub.GetFirstParent<Folder>());
            // With a title, the nearest Folder ("Z folder") doesn't match, so the search climbs on
            // to Root.
            Assert.Same(console.Root, sub.GetFirstParent<Folder>("Root"));
            // There is no Site above Sub, so the result is null rather than an exception.
            Assert.Null(sub.GetFirstParent<Site>());
            // A node already in the tree can't be added under a second parent, and adding it again
            // at console level fails with the message asserted below.
            Assert.Throws<InvalidOperationException>(() => folder.AddChildNode(site));
            Assert.Equal("Node has been already added to the console.", Assert.Throws<InvalidOperationException>(() => console.Add(site)).Message);

            // Removing the folder takes its whole subtree out of the console's lookup by id, while
            // the removed nodes keep their own parent links, as Sub still points at the folder.
            console.Remove(folder);
            Assert.Equal(new Node[] { site }, console.Root.Nodes);
            Assert.Null(console.GetNode(folder.Id));
            Assert.Null(console.GetNode(sub.Id));
            Assert.Same(folder, sub.Parent);

            // A moved branch is added back node by node, as a drag to another folder does.
            site.AddChildNode(folder);
            folder.AddChildNode(sub);
            // Adding the branch back node by node registers each node again, so GetNode finds Sub.
            Assert.Same(sub, console.GetNode(sub.Id));
            Assert.Same(site, folder.Parent);
        }

        [Fact]
        public void SelectionActivatesAndDeactivatesNodesAndMovesOffARemovedNode()
        {
            // The window is shown before selecting and closed in finally, so a failed assertion
            // doesn't leave it open.
            var console = new TestConsole();
            var one = new Site("One");
            var two = new Site("Two");
            console.Root.AddChildNode(one);
            console.Root.AddChildNode(two);
            console.Window.Show();
            try
            {
                one.Select();
                Assert.True(one.Active);
                Assert.Same(one, console.ActiveNode);

                // Selecting a second node deactivates the first, activates the second and shows
                // its control.
                two.Select();
                Assert.False(one.Active);
                Assert.True(two.Active);
                Assert.Same(two, console.ActiveNode);
                Assert.True(two.Control.Visible);

                // Removing the active node deactivates it and moves the active node to Root, its
                // parent.
                console.Remove(two);
                Assert.False(two.Active);
                Assert.Same(console.Root, console.ActiveNode);
            }
            finally
            {
                console.Window.Close();
            }
        }

        [Fact]
        public void ContextMenuFromRibbonPanelClicksTheButton()
        {
            var console = new TestConsole();
            int clicks = 0;
            console.Button.Click += (s, e) => clicks++;

            // The menu mirrors the panel in order: button, separator, hidden button.
            var menu = FenmeBexDesktopConsole.CreateContextMenuFromRibbonPanel(console.Panel);

            Assert.Equal(3, menu.Items.Count);
            Assert.IsType<ToolStripSeparator>(menu.Items[1]);
            // The hidden ribbon button becomes a menu item that isn't Available rather than being
            // left out, so menu indexes match the panel's items.
            Assert.False(menu.Items[2].Available);
            // Tag holds the source ribbon button, and clicking the menu item raises that button's
            // Click once.
            Assert.Same(console.Button, menu.Items[0].Tag);
            menu.Items[0].PerformClick();
            Assert.Equal(1, clicks);

            // A menu built after disabling the button has its first item disabled too.
            console.Button.Enabled = false;
            Assert.False(FenmeBexDesktopConsole.CreateContextMenuFromRibbonPanel(console.Panel).Items[0].Enabled);
        }

        [Fact]
        public void TrialDateOfAnotherSaltCountsAsNoTrial()
        {
            var salt = HashUtils.CreateSalt();
            // A date hashed with one salt and read back with a different salt doesn't match, and
            // GetDaysLeft reports -1 rather than a count of days.
            Assert.Equal(-1, HashUtils.GetDaysLeft(HashUtils.HashDate(DateTime.Now, HashUtils.CreateSalt()), salt));
        }
    }
}
