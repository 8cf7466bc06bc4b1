using Microsoft.SharePoint.Client;
using System;

namespace FenmeBex.WorkflowMigrator.MigrateWorkflowWizard
{
	class ContentTypeCellItem
	{
		public string Id;
		public string DisplayName;

		public override string ToString()
		{
			return DisplayName;
		}

		public string ToString(string format)
		{
			return DisplayName;
		}
	}

	class ContentTypeColumn : System.Windows.Forms.DataGridViewColumn
	{
		public Common.ClaimsAuth.ClientContextEx TargetClientContext { get; set; }

		public ContentTypeColumn()
			: base(new ContentTypeCell())
		{
		}

		public override System.Windows.Forms.DataGridViewCell CellTemplate
		{
			get
			{
				return base.CellTemplate;
			}
			set
			{
				// Ensure that the cell used for the template is a ContentTypeCell.
				if (value != null && !value.GetType().IsAssignableFrom(typeof(ContentTypeCell)))
				{
					throw new InvalidCastException("Must be a ContentTypeCell");
				}
				base.CellTemplate = value;
			}
		}
	}

	class ContentTypeCell : System.Windows.Forms.DataGridViewTextBoxCell
	{
		/// <summary>
		/// These GUID strings serve as fixed option IDs in cell items, not as SharePoint content
		/// type IDs.
		/// </summary>
		public const string ContentTypeOptionCopy = "{5B8914F9-01D8-4447-A404-57F5318F2117}";
		public const string CopyContentOptionDoNotCopy = "{0685B61A-86BE-4E96-8D81-F9CF93883BAA}";
		public const string CopyContentOptionReplace = "{CD87CF56-2F24-404B-A210-266D1F43A496}";

		public static readonly ContentTypeCellItem DefaultValue = new ContentTypeCellItem
		{
			Id =  ContentTypeOptionCopy,
			DisplayName = Properties.Resources.StrContentTypeOptionCopy,
		};

		public ContentTypeCell()
			: base()
		{
		}

		public override void InitializeEditingControl(int rowIndex, object
			initialFormattedValue, System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle)
		{
			// Set the value of the editing control to the current cell value. Mono's text box cell
			// would put its own text box in place of this cell's editor, so it is skipped there.
			if (Type.GetType("Mono.Runtime") == null)
				base.InitializeEditingControl(rowIndex, initialFormattedValue,
					dataGridViewCellStyle);
			ContentTypeCellEditingControl ctrl = DataGridView.EditingControl as ContentTypeCellEditingControl;

			// The editing control needs the target context to offer target content types, so the
			// owning column must be a ContentTypeColumn with its context set.
			ctrl.TargetClientContext = (OwningColumn as ContentTypeColumn).TargetClientContext;
			ctrl.EditingControlFormattedValue = this.Value;
		}

		public override Type EditType
		{
			get
			{
				// Return the type of the editing control that ContentTypeCell uses.
				return typeof(ContentTypeCellEditingControl);
			}
		}

		public override Type ValueType
		{
			get
			{
				// Return the type of the value that ContentTypeCell contains.
				return typeof(ContentTypeCellItem);
			}
		}

		public override object DefaultNewRowValue
		{
			get
			{
				// New rows start empty rather than with DefaultValue; callers must assign a value
				// themselves.
				return null;
			}
		}

		protected override object GetFormattedValue(object value, int rowIndex, ref System.Windows.Forms.DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter valueTypeConverter, System.ComponentModel.TypeConverter formattedValueTypeConverter, System.Windows.Forms.DataGridViewDataErrorContexts context)
		{
			ContentTypeCellItem item = value as ContentTypeCellItem;

			return item != null ? item.ToString() : null;
		}

		public override object ParseFormattedValue(object formattedValue, System.Windows.Forms.DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter formattedValueTypeConverter, System.ComponentModel.TypeConverter valueTypeConverter)
		{
			// The editing control's value is passed through unchanged, so it must already be a
			// ContentTypeCellItem.
			return formattedValue;
		}
	}
}
