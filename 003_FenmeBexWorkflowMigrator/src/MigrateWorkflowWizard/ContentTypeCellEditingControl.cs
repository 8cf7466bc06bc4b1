/*
 * A DataGridView editing control that lists two fixed entries, the cell's default value and a
 * do-not-copy choice, followed by the content types of a target site. Setting TargetClientContext
 * rebuilds the list, and the grid exchanges values with it as ContentTypeCellItem objects matched
 * by Id, while a change of selection marks the cell dirty.
 */
using System;
using System.Windows.Forms;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator.MigrateWorkflowWizard
{
    /// <summary>
    /// Drop-down editor of a ContentTypeCell: copy the content type, don't copy it, or use one of
    /// the target site's content types.
    /// </summary>
    public class ContentTypeCellEditingControl : ComboBox, IDataGridViewEditingControl
    {
        private ClientContextEx _targetClientContext;

        public ContentTypeCellEditingControl()
        {
            // DropDownList allows only the listed entries to be picked, no free text.
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// The target's content types are loaded when a new context is set.
        /// </summary>
        public ClientContextEx TargetClientContext
        {
            get { return _targetClientContext; }
            set
            {
                // Setting the same context again keeps the list as it is, so the content types are
                // not fetched twice.
                if (value == _targetClientContext)
                    return;

                _targetClientContext = value;
                Items.Clear();
                Items.Add(ContentTypeCell.DefaultValue);
                Items.Add(new ContentTypeCellItem { Id = ContentTypeCell.CopyContentOptionDoNotCopy, DisplayName = Resources.StrCopyContentOptionDoNotCopy });
                // With a null context only the two fixed entries remain.
                if (value != null)
                    Items.AddRange(ContentTypeDialog.GetContentTypes(value).ToArray());
            }
        }

        #region IDataGridViewEditingControl

        public DataGridView EditingControlDataGridView { get; set; }

        public int EditingControlRowIndex { get; set; }

        public bool EditingControlValueChanged { get; set; }

        public Cursor EditingPanelCursor
        {
            get { return base.Cursor; }
        }

        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        /// <summary>
        /// Takes and gives a ContentTypeCellItem; an item is matched by its id.
        /// </summary>
        public object EditingControlFormattedValue
        {
            get { return SelectedItem; }
            set
            {
                ContentTypeCellItem item = value as ContentTypeCellItem;
                // Selection is by Id rather than by reference because the items are rebuilt for
                // each context; a value that is not a ContentTypeCellItem, or whose Id is not
                // listed, leaves nothing selected, and with duplicate Ids the last one wins.
                SelectedItem = null;
                foreach (ContentTypeCellItem i in Items)
                {
                    if (item != null && i.Id == item.Id)
                        SelectedItem = i;
                }
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
            ForeColor = dataGridViewCellStyle.ForeColor;
            BackColor = dataGridViewCellStyle.BackColor;
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Navigation keys always stay with the combo box; any other key goes to it only when
            // the grid does not want it, so Tab with dataGridViewWantsInputKey true is left to the
            // grid.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.Home:
                case Keys.End:
                    return true;
                default:
                    return !dataGridViewWantsInputKey;
            }
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        #endregion

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            // The grid is told the cell is dirty whenever the selected index changes, including
            // through EditingControlFormattedValue; before the control is hosted there is no grid
            // to tell.
            EditingControlValueChanged = true;
            if (EditingControlDataGridView != null)
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
        }
    }
}
