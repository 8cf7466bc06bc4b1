#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FenmeBex.WorkflowManagement;
using FenmeBex.WorkflowManagement.Lists;
using FenmeBex.WorkflowManagement.ZipPackage;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator
{
	/// <summary>
	/// Represents the list collection in a SfenmeBex site.
	/// </summary>
	public sealed class NodeLists : NodeSiteChild
	{
		#region Properties (1) 

		/// <summary>
		/// Gets or sets node's control.
		/// </summary>
		public new NodeListsControl Control
		{
			get { return base.Control as NodeListsControl; }
			set { base.Control = value; }
		}

		#endregion

		#region Constructors (1) 

		/// <summary>
		/// Initializes a new instance of <see cref="NodeLists" /> class.
		/// </summary>
		public NodeLists()
			: base(Resources.StrNodeLists)
		{
			Control = new NodeListsControl(this);
			IconIndex = 3;
		}

		#endregion

		#region Methods (12) 

		/// <summary>
		/// Deletes selected lists.
		/// </summary>
		public void DeleteSelectedLists()
		{
			Control.UpdateInProgress(true, Resources.StrDeleting, 1);
			ThreadPool.QueueUserWorkItem(o => DeleteSelectedListsImpl());
		}

		/// <summary>
		/// Implements <see cref="DeleteSelectedLists" />.
		/// </summary>
		public void DeleteSelectedListsImpl()
		{
			// Kept outside the try so the error message can name the list that was being deleted
			// when the failure happened.
			string listTitle = string.Empty;
			try
			{
				IEnumerable<ListItem> selectedLists = null;
				// Read the selection on the UI thread and copy it with ToArray, because the lazy
				// SelectedLists query touches the list view and this method runs on a pool thread.
				Invoke((Action)delegate { selectedLists = Control.SelectedLists.ToArray(); });
				int progress = 0;
				int listsCount = selectedLists.Count();
				foreach (var list in selectedLists)
				{
					listTitle = list.Title;
					ListManager.DeleteList(ClientContext, list.Id);
					// Progress is whole percent; with 3 lists it reports 33, 66, 100. The
					// increment runs inside the queued delegate, so the values rise in posting
					// order.
					BeginInvoke((Action)delegate { Control.UpdateInProgress(true, Resources.StrDeleting, ++progress * 100 / listsCount); });
				}
				BeginInvoke((Action)delegate { Control.UpdateInProgress(true, Resources.StrDeleting, 100); });
				// Holds the 100 percent state on screen briefly before the refresh in finally
				// replaces it.
				Thread.Sleep(800);
			}
			catch (Exception e)
			{
				// Deletion stops at the first failure, so lists after the failing one are left in
				// place.
				var msg = string.Format(Resources.StrDeleteListError, listTitle);
				Trace.WriteLine(msg);
				Trace.WriteLine(e.ToString());
				Invoke((Action)(() => MessageBox.Show(Console.Window, msg, Resources.StrDeleteList, MessageBoxButtons.OK, MessageBoxIcon.Error)));
			}
			finally
			{
				// Runs on success and on failure, so the view always shows what is actually left
				// on the site.
				BeginInvoke((Action)(() => RefreshData()));
			}
		}

		/// <summary>
		/// Loads lists from the package file to the site.
		/// </summary>
		public void LoadLists()
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.ValidateNames = true;
				dlg.AddExtension = true;
				dlg.AutoUpgradeEnabled = true;
				dlg.CheckPathExists = true;
				if (dlg.ShowDialog() != DialogResult.OK)
					return;

				try
				{
					using (var stream = new FileStream(dlg.FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
					using (var wf = new Package(stream))
					{
						// A package with no lists only shows a notice; the wizard is never opened
						// with an empty set.
						if (wf.Lists.Count == 0)
							MessageBox.Show(Console.Window, Resources.StrErrorNoListsInFile, Resources.StrUploadListButton, MessageBoxButtons.OK, MessageBoxIcon.Information);
						else
							StartMigrationWizard(Parent, wf.Lists.ToArray());
					}
				}
				catch (Exception error)
				{
					Trace.WriteLine(error.ToString());
					Trace.WriteLine("Could not load list from the file.");
					var msg = Resources.StrErrorLoadingLists + " " + error.Message;
					MessageBox.Show(Console.Window, msg, Console.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Event generated when node is activated.
		/// </summary>
		public override void OnActivated()
		{
			base.OnActivated();

			// Ribbon changes apply only when this node is the selected one; otherwise activation
			// leaves the ribbon as it is.
			if (IsSelected)
			{
				Console.Ribbon.SuspendLayout();
				Console.PanelList.Visible = true;
				Console.ButtonListUpload.Visible = true;
				Console.PanelList.Enabled = IsConnected;
				Console.Ribbon.ResumeLayout();

				Control.OnSelectionChanged();
			}
		}

		/// <summary>
		/// Event generated when node is deactivated.
		/// </summary>
		public override void OnDeactivated()
		{
			base.OnDeactivated();
			Console.Ribbon.SuspendLayout();
			Console.PanelList.Visible = false;
			Console.ButtonListUpload.Visible = false;
			// Layout is resumed without an immediate pass, unlike OnActivated, because the panels
			// are only being hidden.
			Console.Ribbon.ResumeLayout(false);
		}

		/// <summary>
		/// Refreshes control's data. Method runs on main thread.
		/// </summary>
		public override void RefreshData()
		{
			// Guards against overlapping refreshes. The flag is cleared only at the end of
			// RefreshDataImpl, on the UI thread.
			if (IsRefreshInProgress)
				return;
			base.RefreshData();

			Control.UpdateHeader(Parent.Title, ClientContext);
			ThreadPool.QueueUserWorkItem(obj => RefreshDataImpl());
		}

		/// <summary>
		/// Saves selected lists to the package file asynchronously.
		/// </summary>
		public void SaveLists()
		{
			// Saving handles exactly one selected list; any other count returns without showing
			// the dialog.
			if (Control.SelectedLists.Count() != 1)
				return;
			using (var dlg = new SaveFileDialog())
			{
				dlg.Filter = Resources.StrPackageFilter;
				dlg.OverwritePrompt = true;
				dlg.ValidateNames = true;
				dlg.AddExtension = true;
				dlg.AutoUpgradeEnabled = true;
				dlg.CheckPathExists = true;
				if (Control.SelectedLists.Count() == 1)
					dlg.FileName = Control.SelectedLists.First().Title + "." + Resources.StrPackageExtension;
				else
					dlg.FileName = Parent.Title + " - Lists." + Resources.StrPackageExtension;

				if (dlg.ShowDialog() == DialogResult.OK)
				{
					Control.UpdateInProgress(true, Resources.StrSaving, 0);
					// Copy the selection while still on the UI thread; the pool thread below must
					// not enumerate the list view.
					var packages = Control.SelectedLists.ToArray();
					ThreadPool.QueueUserWorkItem(delegate
					{
						try
						{
							using (var wf = new Package())
							{
								// SaveProgress fires on the worker thread, so each update is
								// marshalled to the UI thread.
								wf.SaveProgress += (v, a) => BeginInvoke((Action)(() => Control.UpdateInProgress(true, Resources.StrSaving, a.PercentDone)));
								wf.Lists.AddRange(packages);
								wf.Save(dlg.FileName);
								Invoke((Action)(() =>
									{
										// The node's control may be disposed while the save runs;
										// the UI callbacks then do nothing.
										if (Control.IsDisposed)
											return;
										Control.UpdateInProgress(false);
										// The wording follows what was saved, not what is
										// selected now.
										var forOne = packages.Length == 1;
										var msg = string.Format("{0} {1} {2}.", forOne ? Resources.StrList : Resources.StrLists, forOne ? Resources.StrPastOne : Resources.StrPastMultiple, Resources.StrSaved.ToLower());
										MessageBox.Show(Console.Window, msg, Console.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
									}));
							}
						}
						catch (Exception e)
						{
							Invoke((Action)(() =>
								{
									if (Control.IsDisposed)
										return;
									Trace.WriteLine(Resources.StrErrorSavingLists);
									Trace.WriteLine(e.ToString());
									var msg = Resources.StrErrorSavingLists + " " + e.Message;
									MessageBox.Show(Console.Window, msg, Console.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
								}));
						}
						finally
						{
							Invoke((Action)(() =>
								{
									if (Control.IsDisposed)
										return;
									Control.UpdateInProgress(false);
								}));
						}
					});
				}
			}
		}

		/// <summary>
		/// Opens a form to select a location to migrate and runs the migration engine.
		/// </summary>
		public void StartMigrationWizard()
		{
			ThrowIfConsoleIsNull();
			StartMigrationWizard(Console.ActiveNode as NodeSite, Control.SelectedLists);
		}

		/// <summary>
		/// Opens a form to select a location to migrate and runs the migration engine for specified lists.
		/// </summary>
		/// <param name="targetSite"><see cref="NodeSite" /> object representing the site where to perform the migrate operation. Can be null.</param>
		/// <param name="lists"></param>
		public void StartMigrationWizard(NodeSite targetSite, IEnumerable<ListItem> lists)
		{
			ThrowIfConsoleIsNull();
			// Nothing is opened for an empty list set.
			if (lists.Count() == 0)
				return;

			// Open migrate list window
			using (var dlg = new MigrateListWizard.Wizard(Console, lists.ToArray(), targetSite))
			{
				dlg.ShowDialog();
			}
		}

		/// <summary>
		/// Implements <see cref="RefreshData" />.
		/// </summary>
		private void RefreshDataImpl()
		{
			ListItemCollection lists = null;
			Exception getListsException = null;
			try
			{
				// The context is recreated on every refresh, and the header is redrawn with it
				// after the connection is made.
				CreateClientContext();
				BeginInvoke((Action)delegate { Control.UpdateHeader(Parent.Title, ClientContext); });
				lists = ListManager.GetLists(ClientContext, progress => BeginInvoke((Action)(() =>
					{
						// Progress callbacks can arrive after the control is gone or before its
						// handle exists; those are dropped.
						if (Control.IsDisposed || !Control.IsHandleCreated)
							return;
						Control.UpdateInProgress(true, Resources.StrRefreshing, progress);
					})));
			}
			catch (Exception e)
			{
				getListsException = e;
			}
			finally
			{
				// BeginInvoke needs a window handle, so the worker waits in 500 ms steps until the
				// control has one, or is disposed, which ends the refresh.
				while (!Control.IsHandleCreated && !Control.IsDisposed)
				{
					Trace.WriteLine("Control handle is not created.", "NodeLists.RefreshDataImpl");
					Thread.Sleep(500);
				}
				if (Control.IsDisposed)
					IsRefreshInProgress = false;
				BeginInvoke((Action)(() =>
					{
						try
						{
							if (lists != null)
								Control.UpdateLists(lists);
							Control.UpdateInProgress(false);
						}
						catch (Exception e)
						{
							Trace.WriteLine(e.ToString(), "NodeLists.RefreshDataImpl");
							getListsException = e;
						}
						finally
						{
							// Cleared in finally on the UI thread, so a failure in UpdateLists
							// still allows the next refresh.
							IsRefreshInProgress = false;
							// The workflow panel is enabled only when connected and both fetching
							// and binding the lists succeeded.
							Console.PanelWorkflow.Enabled = IsConnected && !IsRefreshInProgress && getListsException == null;

							Control.OnSelectionChanged();
							if (getListsException != null)
								Control.SetStatus(Resources.StrCantGetItemsList, getListsException.Message);
						}
					}));
			}
		}

		#endregion
	}
}
