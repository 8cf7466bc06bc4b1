/*
 * Options page for migrating the wizard's single workflow package. When entered going forward, it
 * shows or hides controls by workflow type, fills them from the package, and loads list and
 * content type tables on the base class's background worker, binding them to the combo boxes when
 * the load completes. When left going forward, it checks the name and each visible selection, then
 * queues one migration action built from the page's choices. The three start properties stay null
 * until the user toggles the matching checkbox, so untouched settings reach the upload options as
 * null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenmeBex.WorkflowMigrator.Common;
using FenmeBex.WorkflowManagement.Workflows;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator.MigrateWorkflowWizard
{
	public partial class PageSettings : PageSettingsCommon
	{
		#region Private properties

		/// <summary>
		/// Always the first entry of Wizard.Packages, so the wizard must hold at least one package
		/// before this page is used.
		/// </summary>
		private WorkflowItem Package
		{
			get
			{
				return Wizard.Packages[0];
			}
		}

		private List<int> TablePanelRowSize
		{
			get;
			set;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Null means the checkbox has not been toggled since the last forward activation;
		/// otherwise it holds the user's choice.
		/// </summary>
		public bool? IsStartOnCreate
		{
			get;
			set;
		}

		public bool? IsStartOnChange
		{
			get;
			set;
		}

		public bool? IsStartManually
		{
			get;
			set;
		}

		#endregion
	
		#region Constructors

		/// <summary>
		/// Records the height of the control in column 0 of each occupied row. The designer fills
		/// rows 0 to 11 and leaves row 12 empty, so the list gets 12 entries and skips empty rows
		/// rather than storing zero.
		/// </summary>
		public PageSettings(Wizard wizard)
			: base(wizard)
		{
			InitializeComponent();

			TablePanelRowSize = new List<int>();
			for (int i = 0; i < panelControls.RowCount; i++)
			{
				Control controlInRow = panelControls.GetControlFromPosition(0, i);
				if (controlInRow != null)
				{
					TablePanelRowSize.Add(controlInRow.Size.Height);
				}
			}
		}

		public PageSettings()
		{
			InitializeComponent();
		}

		#endregion
	
		#region Wizard events handling

		/// <summary>
		/// Reset happens only when arriving going forward, so stepping back onto this page keeps
		/// what the user entered.
		/// </summary>
		public override void Activated()
		{
			if (Wizard.MoveForward)
			{
				switch (Package.WorkflowType)
				{
					case WorkflowTemplateType.ListWorkflow:
						labelAssociatedList.Visible = true;
						comboAssociatedList.Visible = true;
						groupReusable.Visible = false;
						break;

					case WorkflowTemplateType.SiteWorkflow:
					case WorkflowTemplateType.Universal:
						labelAssociatedList.Visible = false;
						comboAssociatedList.Visible = false;
						// The reusable content type group is shown only when the package carries a
						// content type id.
						if (!String.IsNullOrEmpty(Package.ContentTypeId))
						{
							groupReusable.Visible = true;
						}
						else
						{
							groupReusable.Visible = false;
						}
						break;

					// Only manual start remains for this type, so the two automatic start
					// checkboxes are hidden.
					case WorkflowTemplateType.DeclarativeTypeSite:
						checkStartOnChange.Visible = false;
						checkStartOnCreate.Visible = false;
						labelAssociatedList.Visible = false;
						comboAssociatedList.Visible = false;
						groupReusable.Visible = false;
						break;

					default:
						labelAssociatedList.Visible = false;
						comboAssociatedList.Visible = false;
						groupReusable.Visible = false;
						break;
				}

				checkStartManual.Checked = Package.IsStartManually;
				checkStartOnChange.Checked = Package.IsStartOnChange;
				checkStartOnCreate.Checked = Package.IsStartOnCreate;
				textWorkflowName.Text = Package.Title;

				// Must follow the visibility changes above, because row heights are derived from
				// each control's Visible state.
				UpdatePanelControls();

				// Setting Checked above can fire the CheckedChanged handlers, which fill these
				// properties; clearing them afterwards makes only later user toggles count.
				IsStartOnChange = null;
				IsStartOnCreate = null;
				IsStartManually = null;
				RefreshData();
			}

			base.Activated();
		}

		/// <summary>
		/// Checks run in order and stop at the first failure, returning false so the wizard stays
		/// on this page; each passing field has its error cleared. The content type combo is
		/// checked only while enabled, that is, while the new content type option is chosen.
		/// </summary>
		public override bool Deactivated()
		{
			if (Wizard.MoveForward)
			{
				if (!IsWorkflowNameValid(textWorkflowName.Text))
				{
					errorProvider.SetError(textWorkflowName, Resources.StrInvalidWorkflowName);
					return false;
				}
				else
				{
					errorProvider.SetError(textWorkflowName, String.Empty);
				}

				if (comboAssociatedList.Visible && comboAssociatedList.SelectedItem == null)
				{
					errorProvider.SetError(comboAssociatedList, Resources.StrErrorEmptyField);
					return false;
				}
				else
				{
					errorProvider.SetError(comboAssociatedList, String.Empty);
				}

				if (comboHistoryList.Visible && comboHistoryList.SelectedItem == null)
				{
					errorProvider.SetError(comboHistoryList, Resources.StrErrorEmptyField);
					return false;
				}
				else
				{
					errorProvider.SetError(comboHistoryList, String.Empty);
				}

				if (comboTasksList.Visible && comboTasksList.SelectedItem == null)
				{
					errorProvider.SetError(comboTasksList, Resources.StrErrorEmptyField);
					return false;
				}
				else
				{
					errorProvider.SetError(comboTasksList, String.Empty);
				}

				if (comboContentType.Visible && comboContentType.Enabled && comboContentType.SelectedItem == null)
				{
					errorProvider.SetError(comboContentType, Resources.StrErrorEmptyField);
					return false;
				}
				else
				{
					errorProvider.SetError(comboContentType, String.Empty);
				}

				// Cleared first so that repeated forward passes leave exactly one migration action
				// queued.
				Wizard.PageActions.ClearInitialActions();

				// The list id is read only when the combo is visible; Guid.Empty is used
				// otherwise.
				Guid associatedListId = comboAssociatedList.Visible ? (Guid)(comboAssociatedList.SelectedItem as DataRowView).Row[ColumnNames.ID] : Guid.Empty;
				// The task and history casts rely on the visible-and-selected checks above having
				// passed.
				WorkflowItemUploadOptions uploadOptions = new WorkflowItemUploadOptions(
					ClientContext,
					Wizard.LogFile,
					(Guid)(comboTasksList.SelectedItem as DataRowView).Row[ColumnNames.ID],
					(Guid)(comboHistoryList.SelectedItem as DataRowView).Row[ColumnNames.ID])
				{
					IsCopyContentType = radioCopyContentType.Visible && radioCopyContentType.Checked,
					IsStartManually = IsStartManually,
					IsStartOnCreate = IsStartOnCreate,
					IsStartOnChange = IsStartOnChange,
					IsCloneContextNeeded = true,
					WorkflowTitle = textWorkflowName.Text,
					NewContentTypeId = radioNewContentType.Visible && radioNewContentType.Checked ?
						(comboContentType.SelectedItem as DataRowView).Row[0] as string : 
						String.Empty
				};

				// The associated list is passed on only for list workflows, even though the id is
				// computed for any visible combo.
				if (Package.WorkflowType == WorkflowTemplateType.ListWorkflow)
				{
					uploadOptions.AssociatedListId = associatedListId;
				}

				ActionMigrateWorkflow migrateAction = new ActionMigrateWorkflow(Package, uploadOptions, new OverwriteOptionKeeper(ParentForm, false), Wizard.IsLicensed);
				Wizard.PageActions.AddInitialAction(migrateAction);
			}

			return base.Deactivated();
		}

		public override bool IsDataValid
		{
			get
			{
				return base.IsDataValid;
			}
		}

		/// <summary>
		/// Returns early while a load is running, so reactivation never starts a second one.
		/// Controls and the Back button stay disabled until OnRunWorkerCompleted turns them back
		/// on.
		/// </summary>
		private void RefreshData()
		{
			if (IsWorkerBusy)
			{
				return;
			}

			// Update UI
			panelControls.Enabled = false;
			panelRefreshStatus.Visible = true;
			Wizard.ValidatePage(this);
			Wizard.EnableBackButton(false);

			RunWorkerAsync();
		}

		/// <summary>
		/// Binds the four loaded tables to their combos and preselects entries. The associated list
		/// is matched by display name against the package's list title, the history and task lists
		/// by GetOldestRowId, and the content type by id with a title fallback. FirstOrDefault
		/// yields null when nothing matches, which leaves no item selected.
		/// </summary>
		protected override void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			base.OnRunWorkerCompleted(sender, e);
			SuspendLayout();
			
			comboAssociatedList.DataSource = _tableAssociationList;
			comboAssociatedList.ValueMember = ColumnNames.ID;
			comboAssociatedList.DisplayMember = ColumnNames.DisplayName;
			if (!String.IsNullOrEmpty(Package.AssociatedListTitle))
			{
				var select = from v in comboAssociatedList.Items.Cast<DataRowView>()
						  select new { v, dn = (string)v.Row[ColumnNames.DisplayName] };
				var association = from a in @select where a.dn == Package.AssociatedListTitle select a.v;
				comboAssociatedList.SelectedItem = association.FirstOrDefault();
			}

			comboHistoryList.DataSource = _tableHistoryList;
			comboHistoryList.ValueMember = ColumnNames.ID;
			comboHistoryList.DisplayMember = ColumnNames.DisplayName;
			Guid defaultHistoryListId = GetOldestRowId(_tableHistoryList);
			// Guid.Empty means no default was found, so the combo keeps whatever selection binding
			// gave it.
			if (defaultHistoryListId != Guid.Empty)
			{
				var select = from v in comboHistoryList.Items.Cast<DataRowView>()
							 select new { v, g = (Guid)v.Row[ColumnNames.ID] };
				var historyListId = from a in @select where a.g == defaultHistoryListId select a.v;
				comboHistoryList.SelectedItem = historyListId.FirstOrDefault();
			}

			comboTasksList.DataSource = _tableTaskList;
			comboTasksList.ValueMember = ColumnNames.ID;
			comboTasksList.DisplayMember = ColumnNames.DisplayName;
			// The same variable is reused here to hold the default task list id.
			defaultHistoryListId = GetOldestRowId(_tableTaskList);
			if (defaultHistoryListId != Guid.Empty)
			{
				var select = from v in comboTasksList.Items.Cast<DataRowView>()
							 select new { v, g = (Guid)v.Row[ColumnNames.ID] };
				var historyListId = from a in @select where a.g == defaultHistoryListId select a.v;
				comboTasksList.SelectedItem = historyListId.FirstOrDefault();
			}

			comboContentType.DataSource = _tableContentType;
			comboContentType.ValueMember = ColumnNames.ID;
			comboContentType.DisplayMember = ColumnNames.DisplayName;
			if (!String.IsNullOrEmpty(Package.ContentTypeId))
			{
				var select = from v in comboContentType.Items.Cast<DataRowView>()
							 select new { v, ctid = (string)v.Row[ColumnNames.ID] };
				var ct = from a in @select where a.ctid == Package.ContentTypeId select a.v;
				comboContentType.SelectedItem = ct.FirstOrDefault();

				// When the id is not found among the loaded content types, the package's reusable
				// content type title is tried instead.
				if (comboContentType.SelectedItem == null && Package.ReusableContentType != null)
				{
					var selectn = from v in comboContentType.Items.Cast<DataRowView>()
								 select new { v, dn = (string)v.Row[ColumnNames.DisplayName] };
					var ctn = from a in selectn where a.dn == Package.ReusableContentType.Title select a.v;
					comboContentType.SelectedItem = ctn.FirstOrDefault();
				}
			}

			panelControls.Enabled = true;
			panelRefreshStatus.Visible = false;
			Wizard.ValidatePage(this);
			Wizard.EnableBackButton(true);
			ResumeLayout(true);
		}

		#endregion

		#region Event handles

		/// <summary>
		/// The combo and Browse button are usable only while the new content type option is
		/// checked, which also decides whether Deactivated requires a selection.
		/// </summary>
		private void radioNewContentType_CheckedChanged(object sender, EventArgs e)
		{
			comboContentType.Enabled = radioNewContentType.Checked;
			buttonContentType.Enabled = radioNewContentType.Checked;
		}

		/// <summary>
		/// Opens a content type picker on the target site and selects the combo row whose column 0
		/// equals the returned id. If no row matches, the selection is unchanged; any exception
		/// from the loop is ignored.
		/// </summary>
		private void buttonContentType_Click(object sender, EventArgs e)
		{
			ContentTypeDialog dlg = new ContentTypeDialog(Wizard.TargetClientContext);
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				try
				{
					foreach (DataRowView item in comboContentType.Items)
					{
						if (item.Row[0] as string == dlg.ContentTypeId)
						{
							comboContentType.SelectedItem = item;
							break;
						}
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Rows whose control is visible auto-size, and rows with a hidden control get an absolute
		/// height of 0 so they leave no gap. Empty rows keep their style.
		/// </summary>
		private void UpdatePanelControls()
		{
			panelControls.SuspendLayout();
			for (int i = 0; i < panelControls.RowCount; i++)
			{
				Control controlInRow = panelControls.GetControlFromPosition(0, i);
				if (controlInRow != null)
				{
					if (controlInRow.Visible)
					{
						panelControls.RowStyles[i].SizeType = SizeType.AutoSize;
					}
					else
					{
						panelControls.RowStyles[i].SizeType = SizeType.Absolute;
						panelControls.RowStyles[i].Height = 0;
					}
				}
			}
			panelControls.ResumeLayout();
		}

		/// <summary>
		/// These three handlers store each checkbox state in the matching nullable property that
		/// Deactivated passes to the upload options.
		/// </summary>
		private void checkStartOnCreation_CheckedChanged(object sender, EventArgs e)
		{
			IsStartOnCreate = checkStartOnCreate.Checked;
		}

		private void checkStartOnModified_CheckedChanged(object sender, EventArgs e)
		{
			IsStartOnChange = checkStartOnChange.Checked;
		}

		private void checkStartManual_CheckedChanged(object sender, EventArgs e)
		{
			IsStartManually = checkStartManual.Checked;
		}

		#endregion
	}
}
