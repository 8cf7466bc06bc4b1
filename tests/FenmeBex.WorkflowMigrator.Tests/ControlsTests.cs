/*
 * Tests two WinForms pieces of the migrator: the workflow list's column sorting, and the
 * add-folder dialog's refusal of a blank name. Sorting is driven by raising ListView's protected
 * OnColumnClick through reflection, and the list view itself is read from a private field the same
 * way. The sort test sets the thread culture to the invariant one and restores it in finally,
 * because the expected orders depend on how dates are written as text.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FenmeBex.WorkflowManagement.Workflows;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using PelriRia.ExchangeUtils.SnapInLib;
using Xunit;

namespace FenmeBex.WorkflowMigrator.Tests
{
    public class ControlsTests
    {
        static void ClickColumn(ListView listView, int column)
        {
            // OnColumnClick is protected, so reflection raises ColumnClick as a header click
            // would, without showing the control.
            typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(listView, new object[] { new ColumnClickEventArgs(column) });
        }

        /// <summary>
        /// The invariant culture writes dates month first with two digits, so the sample's
        /// November 2011 workflow sorts after the 2012 ones as text and first as a date.
        /// </summary>
        [Fact]
        public void WorkflowListSortsDateColumnAsDates()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                using (StandIn standIn = new StandIn())
                using (NodeWorkflowsControl control = new NodeWorkflowsControl(null))
                {
                    // The workflows come from the StandIn's source site; null is passed for the
                    // second argument of GetWorkflows and for the control's constructor argument.
                    WorkflowItem[] workflows = WorkflowManager.GetWorkflows(new ClientContextEx(standIn.Url("sites/source")), null).ToArray();
                    control.CreateControl();
                    control.UpdateWorkflowsList(workflows);
                    ListViewFilter listView = (ListViewFilter)typeof(NodeWorkflowsControl).GetField("listView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(control);
                    Func<string[]> order = () => listView.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                    string[] byCreated = workflows.OrderBy(w => w.TimeCreated).Select(w => w.Title).ToArray();

                    // Column 3 is the creation date: a first click sorts ascending by date, a
                    // second click on the same column reverses that order.
                    ClickColumn(listView, 3);
                    Assert.Equal(byCreated, order());
                    ClickColumn(listView, 3);
                    Assert.Equal(byCreated.Reverse(), order());
                    // Switching to column 0, the title column, sorts by text in invariant-culture
                    // order.
                    ClickColumn(listView, 0);
                    Assert.Equal(workflows.Select(w => w.Title).OrderBy(t => t, StringComparer.InvariantCulture), order());
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AddFolderDialogRefusesEmptyName()
        {
            using (AddFolderDialog dlg = new AddFolderDialog())
            {
                bool openAfterEmpty = false;
                // The clicks run once the dialog is shown, because ShowDialog blocks the test
                // until the dialog closes.
                dlg.Shown += (s, e) =>
                {
                    // A whitespace-only name must leave the dialog open with no result; the real
                    // name after it closes the dialog with OK.
                    dlg.FolderName = "  ";
                    ((IButtonControl)dlg.AcceptButton).PerformClick();
                    openAfterEmpty = dlg.Visible && dlg.DialogResult == DialogResult.None;
                    dlg.FolderName = "Projects";
                    ((IButtonControl)dlg.AcceptButton).PerformClick();
                };
                Assert.Equal(DialogResult.OK, dlg.ShowDialog());
                Assert.True(openAfterEmpty);
                Assert.Equal("Projects", dlg.FolderName);
            }
        }
    }
}
