/*
 * Shows which lists and fields referenced by the workflow migration actions are missing on the
 * target site. Activated reads the actions from the parent PageActions page and fills two
 * read-only grids, one for lists and one for fields, logging each row as it is added. Each grid is
 * sized to fit all its rows, so the outer panel does the scrolling. A grid and its caption are
 * collapsed and hidden when the grid has no rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FenmeBex.WorkflowMigrator.Common.Logging;
using FenmeBex.WorkflowMigrator.Properties;
using FenmeBex.WorkflowMigrator.MigrateWorkflowWizard;

namespace FenmeBex.WorkflowMigrator.MigrateWorkflowWizard
{
	public class PageWarnings : PageBase
	{
		#region Fields

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Single-column table with four auto-sized rows, in order: list caption, list grid, field
		/// caption, field grid.
		/// </summary>
		private TableLayoutPanel tableLayoutPanel;

		private DataGridView dataGridFields;

		private Label label1;

		private DataGridView dataGridLists;

		private Label labelLists;

		private DataGridViewTextBoxColumn HeaderListWorkflowTitle;
		private DataGridViewTextBoxColumn HeaderListListTitle;
		private DataGridViewTextBoxColumn HeaderListListId;

		/// <summary>
		/// AutoScroll panel hosting the table; it supplies the scrolling because the grids are
		/// given heights that fit all their rows.
		/// </summary>
		private Panel panelScroll;
		private DataGridViewTextBoxColumn HeaderFieldWorkflowTitle;
		private DataGridViewTextBoxColumn HeaderFieldListTitle;
		private DataGridViewTextBoxColumn HeaderFieldFieldTitle;
		private DataGridViewTextBoxColumn HeaderFieldInternalName;
		/// <summary>
		/// Hidden column holding the parent list ID, in braced uppercase form.
		/// </summary>
		private DataGridViewTextBoxColumn HeaderFieldListId;

		#endregion

		public PageWarnings()
		{
			InitializeComponent();
		}

		public PageWarnings(Wizard wizard) : base(wizard)
		{
			InitializeComponent();
		}

		public override void Activated()
		{
			base.Activated();

			// Throws InvalidCastException unless ParentPage is a PageActions; the Wizard passes
			// PageActions as this page's second AddPage argument.
			MigrateWizard.PageActions pageActions = (MigrateWizard.PageActions)ParentPage;
			
			// Deferred query that keeps only ActionMigrateWorkflow actions, sorted by workflow
			// title; each of the two loops below evaluates it again.
			var workflows = pageActions.Actions
				.Select(act => new {act, mw = act as ActionMigrateWorkflow})
				.Where(a => a.mw != null)
				.OrderBy(a => a.mw.WorkflowTitle)
				.Select(a => a.mw);

			WriteLogFull("Unavailable Lists: ");
			// Clearing first keeps rows from an earlier activation from being repeated.
			dataGridLists.Rows.Clear();
			foreach (ActionMigrateWorkflow act in workflows)
			{
				// Only a null list title becomes StrNA, while an empty one is shown as is; the ID
				// is formatted as a braced, uppercase GUID.
				var lsts = act.UnavailableLists.Select(lst => new { lst, name = lst.Title ?? Resources.StrNA })
					.OrderBy(a => a.name)
					.Select(a => new { WorkflowTitle = act.WorkflowTitle, ListName = a.name, ListId = a.lst.Id.ToString("B").ToUpper() });
				foreach (var l in lsts)
				{
					DataGridViewRow row = new DataGridViewRow();
					row.CreateCells(dataGridLists);
					row.Cells[HeaderListWorkflowTitle.Index].Value = l.WorkflowTitle;
					row.Cells[HeaderListListTitle.Index].Value = l.ListName;
					row.Cells[HeaderListListId.Index].Value = l.ListId;
					dataGridLists.Rows.Add(row);
					WriteLogFull("  - Workflow={0}, ListTitle={1}, ListId={2}", l.WorkflowTitle, l.ListName, l.ListId);
				}
				// Recomputed after each workflow over every row added so far, so the value left
				// after the last workflow covers all rows; e.g. header 23 + scroll bar 17 + 15 +
				// two rows of 22 = 99.
				int height = dataGridLists.ColumnHeadersHeight + SystemInformation.HorizontalScrollBarHeight + 15;       // Get the column header height
				foreach (DataGridViewRow rw in dataGridLists.Rows)
				{
					height += rw.Height;                                // Add the height of the data rows
				}
				dataGridLists.Height = height;                          // Set the dgv height
			}
			// With AutoSize off and height 0, the caption's auto-sized table row takes no space,
			// so the field section moves up.
			if (dataGridLists.RowCount == 0)
			{
				labelLists.AutoSize = false;
				labelLists.Height = 0;
				labelLists.Visible = false;
				dataGridLists.Visible = false;
			}
			else
			{
				labelLists.AutoSize = true;
				labelLists.Visible = true;
				dataGridLists.Visible = true;
			}

			WriteLogFull("Unavailable Fields: ");
			dataGridFields.Rows.Clear();
			foreach (ActionMigrateWorkflow act in workflows)
			{
				// Unlike list titles, both null and empty list or field titles become StrNA; rows
				// within one workflow are sorted by internal name.
				var fields = act.UnavailableFields.OrderBy(f => f.InternalName).Select(f => new {WorkflowTitle = act.WorkflowTitle, ListTitle = !string.IsNullOrEmpty(f.ParentListTitle) ? f.ParentListTitle : Resources.StrNA, ListId = f.ParentListId, InternalName = f.InternalName, Title = !string.IsNullOrEmpty(f.Title) ? f.Title : Resources.StrNA});
				foreach (var f in fields)
				{
					DataGridViewRow row = new DataGridViewRow();
					row.CreateCells(dataGridFields);
					row.Cells[HeaderFieldWorkflowTitle.Index].Value = f.WorkflowTitle;
					row.Cells[HeaderFieldInternalName.Index].Value = f.InternalName;
					row.Cells[HeaderFieldFieldTitle.Index].Value = f.Title;
					row.Cells[HeaderFieldListTitle.Index].Value = f.ListTitle;
					// This column is hidden, and the log line below writes the GUID in its default
					// format rather than this braced uppercase one.
					row.Cells[HeaderFieldListId.Index].Value = f.ListId.ToString("B").ToUpper();
					dataGridFields.Rows.Add(row);
					WriteLogFull("  - Workflow={0}, FieldInternalName={1}, FieldTitle={2}, ListTitle={3}, ListId={4}", f.WorkflowTitle, f.InternalName, f.Title, f.ListTitle, f.ListId);
				}
				int height = dataGridFields.ColumnHeadersHeight + SystemInformation.HorizontalScrollBarHeight + 15;       // Get the column header height
				foreach (DataGridViewRow rw in dataGridFields.Rows)
				{
					height += rw.Height;                                // Add the height of the data rows
				}
				dataGridFields.Height = height;                          // Set the dgv height
			}
			// Same collapse rule as for the list grid, applied to the field caption and grid.
			if (dataGridFields.RowCount == 0)
			{
				label1.AutoSize = false;
				label1.Height = 0;
				label1.Visible = false;
				dataGridFields.Visible = false;
			}
			else
			{
				label1.AutoSize = true;
				label1.Visible = true;
				dataGridFields.Visible = true;
			}
		}

		#region Component Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.dataGridLists = new System.Windows.Forms.DataGridView();
			this.HeaderListWorkflowTitle = new DataGridViewTextBoxColumn();
			this.HeaderListListTitle = new DataGridViewTextBoxColumn();
			this.HeaderListListId = new DataGridViewTextBoxColumn();
			this.labelLists = new System.Windows.Forms.Label();
			this.dataGridFields = new System.Windows.Forms.DataGridView();
			this.label1 = new System.Windows.Forms.Label();
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.panelScroll = new System.Windows.Forms.Panel();
			this.HeaderFieldWorkflowTitle = new DataGridViewTextBoxColumn();
			this.HeaderFieldListTitle = new DataGridViewTextBoxColumn();
			this.HeaderFieldFieldTitle = new DataGridViewTextBoxColumn();
			this.HeaderFieldInternalName = new DataGridViewTextBoxColumn();
			this.HeaderFieldListId = new DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.dataGridLists)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridFields)).BeginInit();
			this.tableLayoutPanel.SuspendLayout();
			this.panelScroll.SuspendLayout();
			this.SuspendLayout();
			// 
			// dataGridLists
			// 
			this.dataGridLists.AllowUserToAddRows = false;
			this.dataGridLists.AllowUserToDeleteRows = false;
			this.dataGridLists.AllowUserToResizeRows = false;
			this.dataGridLists.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.dataGridLists.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.dataGridLists.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dataGridLists.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			this.dataGridLists.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridLists.Columns.AddRange(new DataGridViewColumn[] { HeaderListWorkflowTitle, HeaderListListTitle, HeaderListListId });
			this.dataGridLists.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.dataGridLists.GridColor = System.Drawing.SystemColors.Control;
			this.dataGridLists.Location = new System.Drawing.Point(3, 16);
			this.dataGridLists.MultiSelect = false;
			this.dataGridLists.Name = "dataGridLists";
			this.dataGridLists.ReadOnly = true;
			this.dataGridLists.RowHeadersVisible = false;
			this.dataGridLists.ScrollBars = ScrollBars.Horizontal;
			this.dataGridLists.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridLists.Size = new System.Drawing.Size(412, 50);
			this.dataGridLists.TabIndex = 1;
			// 
			// HeaderListWorkflowTitle
			// 
			this.HeaderListWorkflowTitle.HeaderText = "Workflow Title";
			this.HeaderListWorkflowTitle.Name = "HeaderListWorkflowTitle";
			this.HeaderListWorkflowTitle.ReadOnly = true;
			// 
			// HeaderListListTitle
			// 
			this.HeaderListListTitle.HeaderText = "List Title";
			this.HeaderListListTitle.Name = "HeaderListListTitle";
			this.HeaderListListTitle.ReadOnly = true;
			this.HeaderListListTitle.Width = 71;
			// 
			// HeaderListListId
			// 
			this.HeaderListListId.HeaderText = "List ID";
			this.HeaderListListId.Name = "HeaderListListId";
			this.HeaderListListId.ReadOnly = true;
			this.HeaderListListId.Width = 62;
			// 
			// labelLists
			// 
			this.labelLists.AutoSize = true;
			this.labelLists.Location = new System.Drawing.Point(3, 0);
			this.labelLists.Name = "labelLists";
			this.labelLists.Size = new System.Drawing.Size(276, 13);
			this.labelLists.TabIndex = 0;
			this.labelLists.Text = "Lists used in workflow that are not exist on the target site:";
			// 
			// dataGridFields
			// 
			this.dataGridFields.AllowUserToAddRows = false;
			this.dataGridFields.AllowUserToDeleteRows = false;
			this.dataGridFields.AllowUserToResizeRows = false;
			this.dataGridFields.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.dataGridFields.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.dataGridFields.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dataGridFields.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			this.dataGridFields.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridFields.Columns.AddRange(new DataGridViewColumn[] { HeaderFieldWorkflowTitle, HeaderFieldListTitle, HeaderFieldFieldTitle, HeaderFieldInternalName, HeaderFieldListId });
			this.dataGridFields.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.dataGridFields.GridColor = System.Drawing.SystemColors.Control;
			this.dataGridFields.Location = new System.Drawing.Point(3, 85);
			this.dataGridFields.MultiSelect = false;
			this.dataGridFields.Name = "dataGridFields";
			this.dataGridFields.ReadOnly = true;
			this.dataGridFields.RowHeadersVisible = false;
			this.dataGridFields.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridFields.Size = new System.Drawing.Size(412, 50);
			this.dataGridFields.TabIndex = 3;
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)));
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(3, 69);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(282, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "Fields used in workflow that are not exist on the target site:";
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel.AutoSize = true;
			this.tableLayoutPanel.BackColor = System.Drawing.SystemColors.Control;
			this.tableLayoutPanel.ColumnCount = 1;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.Controls.Add(this.labelLists, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.dataGridLists, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.dataGridFields, 0, 3);
			this.tableLayoutPanel.Controls.Add(this.label1, 0, 2);
			this.tableLayoutPanel.Location = new System.Drawing.Point(3, 0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 4;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.Size = new System.Drawing.Size(418, 150);
			this.tableLayoutPanel.TabIndex = 3;
			// 
			// panelScroll
			// 
			this.panelScroll.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panelScroll.AutoScroll = true;
			this.panelScroll.Controls.Add(this.tableLayoutPanel);
			this.panelScroll.Location = new System.Drawing.Point(26, 3);
			this.panelScroll.Name = "panelScroll";
			this.panelScroll.Size = new System.Drawing.Size(424, 358);
			this.panelScroll.TabIndex = 4;
			// 
			// HeaderFieldWorkflowTitle
			// 
			this.HeaderFieldWorkflowTitle.HeaderText = "Workflow Title";
			this.HeaderFieldWorkflowTitle.Name = "HeaderFieldWorkflowTitle";
			this.HeaderFieldWorkflowTitle.ReadOnly = true;
			// 
			// HeaderFieldListTitle
			// 
			this.HeaderFieldListTitle.HeaderText = "List Title";
			this.HeaderFieldListTitle.Name = "HeaderFieldListTitle";
			this.HeaderFieldListTitle.ReadOnly = true;
			this.HeaderFieldListTitle.Width = 71;
			// 
			// HeaderFieldFieldTitle
			// 
			this.HeaderFieldFieldTitle.HeaderText = "Title";
			this.HeaderFieldFieldTitle.Name = "HeaderFieldFieldTitle";
			this.HeaderFieldFieldTitle.ReadOnly = true;
			this.HeaderFieldFieldTitle.Width = 52;
			// 
			// HeaderFieldInternalName
			// 
			this.HeaderFieldInternalName.HeaderText = "Internal Name";
			this.HeaderFieldInternalName.Name = "HeaderFieldInternalName";
			this.HeaderFieldInternalName.ReadOnly = true;
			this.HeaderFieldInternalName.Width = 98;
			// 
			// HeaderFieldListId
			// 
			this.HeaderFieldListId.HeaderText = "List ID";
			this.HeaderFieldListId.Name = "HeaderFieldListId";
			this.HeaderFieldListId.ReadOnly = true;
			this.HeaderFieldListId.Visible = false;
			this.HeaderFieldListId.Width = 62;
			// 
			// PageWarnings
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.panelScroll);
			this.Description = "Review fields and lists that are not exist on the target site.";
			this.Name = "PageWarnings";
			this.Size = new System.Drawing.Size(450, 372);
			this.Title = "Invalid Fields";
			((System.ComponentModel.ISupportInitialize)(this.dataGridLists)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridFields)).EndInit();
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			this.panelScroll.ResumeLayout(false);
			this.panelScroll.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
