using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PelriRia.ExchangeUtils.SnapInLib;
using Xunit;

namespace FenmeBex.WorkflowMigrator.Tests
{
    public class ControlsTests
    {
        static void ClickColumn(ListView listView, int column)
        {
            typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(listView, new object[] { new ColumnClickEventArgs(column) });
        }

        [Fact]
        public void ListViewFilterSortsDateColumnAsDates()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                using (ListViewFilter listView = new ListViewFilter())
                {
                    listView.View = View.Details;
                    listView.Columns.Add("Name");
                    listView.Columns.Add("Created Date");
                    listView.Sorting = SortOrder.Ascending;
                    listView.SortOrder = true;
                    listView.SortType = LVFDataType.String;
                    // As NodeWorkflowsControl.listView_ColumnClick: the date column sorts as dates.
                    listView.ColumnClick += (s, e) => listView.SortType = e.Column == 1 ? LVFDataType.Date : LVFDataType.String;
                    listView.CreateControl();
                    foreach (var d in new[] { new DateTime(2020, 11, 5), new DateTime(2019, 12, 1), new DateTime(2020, 1, 2) })
                        listView.Items.Add(new ListViewItem(new[] { "w" + d.Month, d.ToLocalTime().ToString() }));

                    Func<string> order = () => string.Join(",", listView.Items.Cast<ListViewItem>().Select(i => i.Text));
                    ClickColumn(listView, 1);
                    Assert.Equal("w12,w1,w11", order());
                    ClickColumn(listView, 1);
                    Assert.Equal("w11,w1,w12", order());
                    ClickColumn(listView, 0);
                    Assert.Equal("w1,w11,w12", order());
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
                dlg.Shown += (s, e) =>
                {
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
