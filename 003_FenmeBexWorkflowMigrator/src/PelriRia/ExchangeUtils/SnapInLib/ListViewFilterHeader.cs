using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

namespace PelriRia.ExchangeUtils.SnapInLib
{
	/// <summary>
	/// Wraps the list view's header control so its filter bar, sort arrows and per-column data can
	/// be driven directly through header messages.
	/// </summary>
	public class ListViewFilterHeader : NativeWindow
	{
		[DllImport("user32.dll",EntryPoint="GetDlgItem")]
		internal static extern IntPtr GetDlgItem(IntPtr hDlg, int nControlID);
		[DllImport("user32.dll",EntryPoint="GetWindowLong")]
		internal static extern int GetWindowLong(IntPtr hWnd, W32_GWL flag);
		[DllImport("user32.dll",EntryPoint="SetWindowLong")]
		internal static extern int SetWindowLong(IntPtr hWnd, W32_GWL flag, int dwNewLong);
		[DllImport("user32.dll",EntryPoint="SendMessage")]
		internal static extern int SendMessage(IntPtr hWnd, W32_HDM msg, int wParam, int lParam);
		[DllImport("user32.dll",EntryPoint="SendMessage")]
		internal static extern int SendMessage(IntPtr hWnd, W32_HDM msg, int wParam, ref HDITEM hditem);
		[DllImport("user32.dll",EntryPoint="SendMessage")]
		internal static extern int SendMessage(IntPtr hWnd, W32_HDM msg, int wParam, ref RECT rect);

		/// <summary>
		/// Header style bit that shows the filter bar row under the column captions.
		/// </summary>
		private const int HDS_FILTERBAR = 0x0100;

		private readonly ListViewFilter hdr_lstvew;
		/// <summary>
		/// -1 means no column is sorted yet.
		/// </summary>
		private int hdr_column = -1;
		private bool hdr_sorder = true;
		private bool hdr_filter;
		/// <summary>
		/// Reused for every header message, so each caller must set mask before sending.
		/// </summary>
		private HDITEM hdr_hditem = new HDITEM();

		public readonly ColumnAlignmentCollection Alignment;
		public readonly ColumnFilterTypeCollection FilterType;
		public readonly ColumnFilterCollection Filter;
		public readonly ColumnNamesCollection Names;
		public readonly ColumnSizeInfoCollection SizeInfo;

		/// <summary>
		/// The header handle must already exist: the collections and Filtered all send messages to
		/// it.
		/// </summary>
		public ListViewFilterHeader(ListViewFilter listview, bool filtered, int column, bool order)
		{
			hdr_lstvew = listview;
			hdr_sorder = order;
			hdr_column = column;

			// Let headercontrol handle the listview header.
			AssignHandle(GetDlgItem(hdr_lstvew.Handle,0));

			FilterType = new ColumnFilterTypeCollection(this);
			Filter = new ColumnFilterCollection(this);
			Names = new ColumnNamesCollection(this);
			SizeInfo = new ColumnSizeInfoCollection(this);
			Alignment = new ColumnAlignmentCollection(this);

			// Set last, because the setter sends messages through the handle assigned above.
			Filtered = filtered;
		}

		#region System.Windows.Forms.NativeWindow Overrides
        /// <summary>
        /// Runs when AssignHandle attaches the header, so the current filter style is applied to
        /// the new handle.
        /// </summary>
        protected override void OnHandleChange()
		{
            base.OnHandleChange();

			// If the handle is valid, apply changes and information.
			if (Handle != IntPtr.Zero)
			{
				ChangeFiltered();
			}
		}
		//**********************************************************************
		/// <summary>
		/// Modifies what the column header can do.
		/// </summary>
		//**********************************************************************
		private void ChangeFiltered()
		{
			// Set filter bar style visibility.
			int style = GetWindowLong(Handle, W32_GWL.GWL_STYLE);

			// True only when the style bit disagrees with hdr_filter, so the window is touched
			// only when a change is needed.
			if ((style & HDS_FILTERBAR) == 0 == hdr_filter)
			{
				if (hdr_filter)
				{
					style |= HDS_FILTERBAR;
				}
				else
				{
					// XOR clears the bit here only because the check above proved it is set.
					style ^= HDS_FILTERBAR;
				}
				SetWindowLong(Handle, W32_GWL.GWL_STYLE, style);

				// Adjust width.
				hdr_hditem.mask = W32_HDI.HDI_WIDTH;
				SendMessage(Handle, W32_HDM.HDM_GETITEMW, 0, ref hdr_hditem);
				hdr_hditem.cxy += (hdr_filter) ? (1) : (-1);
				SendMessage(Handle, W32_HDM.HDM_SETITEMW, 0, ref hdr_hditem);
			}

			// Set a filter timeout of half a second.
			SendMessage(Handle, W32_HDM.HDM_SETFILTERCHANGETIMEOUT, 0, 500);
			// An index of -1 clears the filters of all columns, so toggling the bar always starts
			// with empty filters.
			SendMessage(Handle, W32_HDM.HDM_CLEARFILTER, -1, 0);
		}
		//**********************************************************************
		/// <summary>
		/// Sets the sorting up/down arrow: the order given, else the other order than the arrow
		/// shown.
		/// </summary>
		//**********************************************************************
		private void ChangeSort(int c, bool? order = null)
		{
			hdr_column = c;
			hdr_hditem.mask = W32_HDI.HDI_FORMAT;

			// HDM_FIRST carries the same value as HDM_GETITEMCOUNT, so w counts down from the last
			// column to 0.
			for (int w = SendMessage(Handle, W32_HDM.HDM_FIRST, 0, 0); w-- > 0;)
			{
				SendMessage(Handle, W32_HDM.HDM_GETITEMW, w, ref hdr_hditem);

				// Target column. => Arrow
				if (w == hdr_column)
				{
					hdr_sorder = order ?? (hdr_hditem.fmt & W32_HDF.HDF_SORTUP) == 0;
					// Masking with HDF_NOSORT removes both arrow bits before the new one is added.
					hdr_hditem.fmt &= W32_HDF.HDF_NOSORT;
					hdr_hditem.fmt |= (hdr_sorder) ? (W32_HDF.HDF_SORTUP) : (W32_HDF.HDF_SORTDOWN);
				}
				// Otherwise, clear arrow.
				else if ((hdr_hditem.fmt & W32_HDF.HDF_SORTED) != 0)
				{
					hdr_hditem.fmt &= W32_HDF.HDF_NOSORT;
				}
				else
				{
					// Columns without an arrow are left alone, which avoids a set message.
					continue;
				}
				SendMessage(Handle, W32_HDM.HDM_SETITEMW, w, ref hdr_hditem);
			}
			// Invalidate the bar.
			hdr_lstvew.Invalidate(hdr_lstvew.ClientRectangle);
		}
		#endregion

		#region Enhanced ListViewFilterHeader Properties.
		//**********************************************************************
		/// <summary>
		/// Gets or sets whether the filter bar is visible or not.
		/// </summary>
		//**********************************************************************
		public bool Filtered
		{
			get
			{
				return hdr_filter;
			}
			set
			{
				if (hdr_filter != value)
				{
					hdr_filter = value;
					ChangeFiltered();
				}
			}
		}
		//**********************************************************************
		/// <summary>
		/// Gets/sets the column index of which items to sort by.
		/// </summary>
		//**********************************************************************
		public int SortColumn
		{
			get
			{
				return hdr_column;
			}
			// Always calls ChangeSort, even for the same column, so setting the current column
			// again flips the order.
			set
			{
				hdr_column = value;
				ChangeSort(hdr_column);
			}
		}
		//**********************************************************************
		/// <summary>
		/// Gets/sets whether to sort items ascendingly (true) or descendingly (false).
		/// </summary>
		//**********************************************************************
		public bool SortOrder
		{
			get
			{
				return hdr_sorder;
			}
			set
			{
				if (hdr_sorder != value)
				{
					hdr_sorder = value;
					ChangeSort(hdr_column, value);
				}
			}
		}
		#endregion

		#region Collections objects and functions.

		//**************************************************************************
		/// <summary>
		/// Represents the column alignments of the column headers.
		/// </summary>
		//**************************************************************************
		public class ColumnAlignmentCollection
		{
			private readonly ListViewFilterHeader col_hdrctl;
			private HDITEM col_hditem = new HDITEM();

			public ColumnAlignmentCollection(ListViewFilterHeader header)
			{
				col_hdrctl = header;
			}

			#region Enhanced System.Collections.Specialized.ListDictionary Properties
			//**********************************************************************
			/// <summary>
			/// Gets/sets the column alignment of the column header.
			/// </summary>
			//**********************************************************************
			public HorizontalAlignment this[int index]
			{
				// A negative index is not guarded and is sent to the header as is.
				get
				{
					// Index is invalid.
					if(index >= Count)
					{
						// Out-of-range indexes read as Left and do not throw.
						return HorizontalAlignment.Left;
					}
					// Retrieve alignment.
					col_hditem.mask = W32_HDI.HDI_FORMAT;
					ListViewFilterHeader.SendMessage(col_hdrctl.Handle, W32_HDM.HDM_GETITEMW, index, ref col_hditem);

					if((col_hditem.fmt & W32_HDF.HDF_CENTER) != 0)
					{
						return HorizontalAlignment.Center;
					}
					if((col_hditem.fmt & W32_HDF.HDF_RIGHT) != 0)
					{
						return HorizontalAlignment.Right;
					}
					// Return to default.
					return HorizontalAlignment.Left;
				}
				set
				{
					// Set new alignment only if index is within a valid range.
					if(index < Count)
					{
						col_hditem.mask = W32_HDI.HDI_FORMAT;
						ListViewFilterHeader.SendMessage(col_hdrctl.Handle, W32_HDM.HDM_GETITEMW, index, ref col_hditem);
						// Justification bits are cleared first, so Left is written by adding no
						// flag.
						col_hditem.fmt &= W32_HDF.HDF_NOJUSTIFY;
						// Add a new alignment parameter to the column header.
						switch(value)
						{
							case HorizontalAlignment.Center:
								col_hditem.fmt |= W32_HDF.HDF_CENTER;
								break;
							case HorizontalAlignment.Right:
								col_hditem.fmt |= W32_HDF.HDF_RIGHT;
								break;
						}
						ListViewFilterHeader.SendMessage(col_hdrctl.Handle, W32_HDM.HDM_SETITEMW, index, ref col_hditem);
					}
				}
			}
			//**********************************************************************
			/// <summary>
			/// Gets the count of column alignment.
			/// </summary>
			//**********************************************************************
			public int Count
			{
				get
				{
					return ListViewFilterHeader.SendMessage(col_hdrctl.Handle, W32_HDM.HDM_FIRST, 0, 0);
				}
			}
			#endregion
		}
		//**************************************************************************
		/// <summary>
		/// Represents the filter type of the column header.
		/// </summary>
		//**************************************************************************
		public class ColumnFilterTypeCollection
		{
			private readonly ListViewFilterHeader col_hdrctl;
			private HDITEM col_hditem = new HDITEM();

			public ColumnFilterTypeCollection(ListViewFilterHeader header)
			{
				col_hdrctl = header;
			}

			#region Enhanced System.Collections.Specialized.ListDictionary Properties
			//**********************************************************************
			/// <summary>
			/// Gets/sets the filter type of the column header.
			/// </summary>
			//**********************************************************************
			public LVFFilterType this[int index]
			{
				// The column filter type is kept in the header item's lParam; with no range check,
				// any index goes straight to the header.
				get
				{
					// Retrieve column filter type.
					col_hditem.mask = W32_HDI.HDI_LPARAM;
					// This value is overwritten by the get message, so the type read back comes
					// only from the header.
					col_hditem.lParam = (IntPtr)4;
					ListViewFilterHeader.SendMessage(col_hdrctl.Handle, W32_HDM.HDM_GETITEMW, index, ref col_hditem);

					return (LVFFilterType)(int)col_hditem.lParam;
				}
				set
				{
					if(index < Count)
					{
						col_hditem.mask = W32_HDI.HDI_LPARAM;
						col_hditem.lParam = (IntPtr)(int)value;
						ListViewFilterHeader.SendMessage(col_hdrctl.Handle, W32_HDM.HDM_SETITEMW, index, ref col_hditem);
					}
				}
			}
			//**********************************************************************
			/// <summary>
			/// Gets the count of columns.
			/// </summary>
			//**********************************************************************
			public int Count
			{
				get
				{
					return ListViewFilterHeader.SendMessage(col_hdrctl.Handle, W32_HDM.HDM_FIRST, 0, 0);
				}
			}
			#endregion
		}
		//**************************************************************************
		/// <summary>
		/// Represents the name of the column header.
		/// </summary>
		//**************************************************************************
		public class ColumnNamesCollection
		{
			private readonly ListViewFilterHeader col_hdrctl;
			private HDITEM col_hditem = new HDITEM();

			public ColumnNamesCollection(ListViewFilterHeader header)
			{
				col_hdrctl = header;
			}

			#region Enhanced System.Collections.Specialized.ListDictionary Properties
			//**********************************************************************
			/// <summary>
			/// Gets/sets the name of the column header.
			/// </summary>
			//**********************************************************************
			public string this[int index]
			{
				get
				{
					// Retrieve column name.
					col_hditem.mask = W32_HDI.HDI_TEXT;
					// The text is read into a 64-character buffer, so longer names come back cut
					// to that size.
					col_hditem.pszText = new string('\0', 64);
					col_hditem.cchTextMax = col_hditem.pszText.Length;
					ListViewFilterHeader.SendMessage(col_hdrctl.Handle, W32_HDM.HDM_GETITEMW, index, ref col_hditem);

					return col_hditem.pszText;
				}
				set
				{
					// Set new column name, if the index is valid.
					if(index < Count)
					{
						col_hditem.mask = W32_HDI.HDI_TEXT;
						col_hditem.pszText = value;
						// The length comes from value, so a null name throws here before any
						// message is sent.
						col_hditem.cchTextMax = col_hditem.pszText.Length;
						ListViewFilterHeader.SendMessage(col_hdrctl.Handle, W32_HDM.HDM_SETITEMW, index, ref col_hditem);
					}
				}
			}
			//**********************************************************************
			/// <summary>
			/// Gets the count of columns.
			/// </summary>
			//**********************************************************************
			public int Count
			{
				get
				{
					return ListViewFilterHeader.SendMessage(col_hdrctl.Handle, W32_HDM.HDM_FIRST, 0, 0);
				}
			}
			#endregion
		}
		//**************************************************************************
		/// <summary>
		/// Represents the text filter of the column header.
		/// </summary>
		//**************************************************************************
		public class ColumnFilterCollection
		{
			private readonly ListViewFilterHeader col_hdrctl;
			private HDITEM col_hditem = new HDITEM();
			private HDTEXTFILTER col_txtflt = new HDTEXTFILTER();

			public ColumnFilterCollection(ListViewFilterHeader header)
			{
				col_hdrctl = header;
			}

			#region Enhanced System.Collections.Specialized.ListDictionary Properties
			//**********************************************************************
			/// <summary>
			/// Gets/sets the filter text of a column.
			/// </summary>
			//**********************************************************************
			public string this[int index]
			{
				get
				{
					// Index is invalid.
					if(index >= Count)
					{
						return string.Empty;
					}
					// The text filter is passed through unmanaged memory, as the header expects a
					// pointer to HDTEXTFILTER; the memory is freed after each call.
					col_txtflt.pszText = new string('\0', 64);
					col_txtflt.cchTextMax = col_txtflt.pszText.Length;

					// Retrieve filter text.
					col_hditem.mask = W32_HDI.HDI_FILTER;
					// Type 0 is the string filter type, matching HDTEXTFILTER.
					col_hditem.type = 0u;
					col_hditem.pvFilter = Marshal.AllocCoTaskMem(Marshal.SizeOf(col_txtflt));
					Marshal.StructureToPtr(col_txtflt, col_hditem.pvFilter, false);
					ListViewFilterHeader.SendMessage(col_hdrctl.Handle, W32_HDM.HDM_GETITEMW, index, ref col_hditem);
					col_txtflt = (HDTEXTFILTER)Marshal.PtrToStructure(col_hditem.pvFilter, typeof(HDTEXTFILTER));
					Marshal.DestroyStructure(col_hditem.pvFilter, typeof(HDTEXTFILTER));
					Marshal.FreeCoTaskMem(col_hditem.pvFilter);

					return col_txtflt.pszText;
				}
				set
				{
					// Set new filter text, if index is valid.
					if(index < Count)
					{
						col_txtflt.pszText = value;
						// The header limits how much filter text it keeps to 64 characters.
						col_txtflt.cchTextMax = 64;

						col_hditem.mask = W32_HDI.HDI_FILTER;
						col_hditem.type = 0u;
						col_hditem.pvFilter = Marshal.AllocCoTaskMem(Marshal.SizeOf(col_txtflt));
						Marshal.StructureToPtr(col_txtflt, col_hditem.pvFilter, false);
						ListViewFilterHeader.SendMessage(col_hdrctl.Handle, W32_HDM.HDM_SETITEMW, index, ref col_hditem);
						Marshal.DestroyStructure(col_hditem.pvFilter, typeof(HDTEXTFILTER));
						Marshal.FreeCoTaskMem(col_hditem.pvFilter);
					}
				}
			}
			//**********************************************************************
			/// <summary>
			/// Gets the count of columns.
			/// </summary>
			//**********************************************************************
			public int Count
			{
				get
				{
					return ListViewFilterHeader.SendMessage(col_hdrctl.Handle, W32_HDM.HDM_FIRST, 0, 0);
				}
			}
			#endregion
		}
		//**************************************************************************
		/// <summary>
		/// Represents the size information of the column header.
		/// </summary>
		//**************************************************************************
		public class ColumnSizeInfoCollection
		{
			private readonly ListViewFilterHeader col_hdrctl;
			private RECT col_rectng = new RECT();

			public ColumnSizeInfoCollection(ListViewFilterHeader header)
			{
				col_hdrctl = header;
			}

			#region Enhanced System.Collections.Specialized.ListDictionary Properties
			//**********************************************************************
			/// <summary>
			/// Gets the size information of a column.
			/// </summary>
			//**********************************************************************
			public Size this[int index]
			{
				get
				{
					// Retrieve size from column rectangle.
					if(index < Count)
					{
						ListViewFilterHeader.SendMessage(col_hdrctl.Handle, W32_HDM.HDM_GETITEMRECT, index, ref col_rectng);
						// Width is right minus left, height bottom minus top.
						return new Size(col_rectng.right - col_rectng.left, col_rectng.bottom - col_rectng.top);
                    }
					return new Size(0, 0);
				}
			}
			//**********************************************************************
			/// <summary>
			/// Gets the count of columns.
			/// </summary>
			//**********************************************************************
			public int Count
			{
				get
				{
					return ListViewFilterHeader.SendMessage(col_hdrctl.Handle, W32_HDM.HDM_FIRST, 0, 0);
				}
			}
			#endregion
		}
		#endregion
	}
}
