using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace PelriRia.ExchangeUtils.SnapInLib
{
	/// <summary>
	/// A list view that sorts by the clicked column, comparing its text as SortType says, and shows
	/// the sort arrow in its header where the native header is there.
	/// </summary>
	public class ListViewFilter : ListView
	{
		/// <summary>
		/// Null where the native header can't be reached (no user32); sorting works without it.
		/// </summary>
		private ListViewFilterHeader lvf_header;
		private int lvf_column;
		private bool lvf_sorder = true;
		private bool lvf_shaded;
		private Color lvf_shadeColor = Color.WhiteSmoke;

		public ListViewFilter()
		{
			ListViewItemSorter = new ListViewFilterSorter(this);
		}

		/// <summary>
		/// Paints the sorted column with ShadeColor.
		/// </summary>
		public bool Shaded
		{
			get { return lvf_shaded; }
			set
			{
				if (lvf_shaded != value)
				{
					lvf_shaded = value;
					Shade();
				}
			}
		}

		public Color ShadeColor
		{
			get { return lvf_shadeColor; }
			set
			{
				lvf_shadeColor = value;
				if (lvf_shaded)
					Shade();
			}
		}

		/// <summary>
		/// True sorts ascendingly.
		/// </summary>
		public bool SortOrder
		{
			get { return lvf_sorder; }
			set
			{
				lvf_sorder = value;
				SortItems();
			}
		}

		/// <summary>
		/// Compare type of the sort column, usually set by a ColumnClick handler.
		/// </summary>
		public LVFDataType SortType { get; set; }

		public int SortColumn
		{
			get { return lvf_column; }
			set
			{
				lvf_column = value;
				SortItems();
			}
		}

		private void SortItems()
		{
			Sort();
			if (lvf_shaded)
				Shade();
		}

		internal string ItemText(ListViewItem item, int column)
		{
			return (column >= 0 && column < item.SubItems.Count) ? item.SubItems[column].Text : string.Empty;
		}

		/// <summary>
		/// Dates are shown in the current culture, so they are parsed with it; a text that is no
		/// date sorts before every date.
		/// </summary>
		internal int CompareData(string x, string y, LVFDataType type, bool ignoreCase)
		{
			if (type == LVFDataType.Date)
			{
				DateTime dx, dy;
				bool isDateX = DateTime.TryParse(x, CultureInfo.CurrentCulture, DateTimeStyles.None, out dx);
				bool isDateY = DateTime.TryParse(y, CultureInfo.CurrentCulture, DateTimeStyles.None, out dy);
				if (isDateX && isDateY)
					return DateTime.Compare(dx, dy);
				if (isDateX != isDateY)
					return isDateX ? 1 : -1;
			}
			return string.Compare(x, y, ignoreCase, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// The ColumnClick handlers run first, so the SortType they set is used. The same column
		/// again flips the order; another column sorts ascendingly.
		/// </summary>
		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			base.OnColumnClick(e);

			if (lvf_header != null)
			{
				// The header flips its arrow the same way and keeps the order the arrow shows.
				lvf_header.SortColumn = e.Column;
				lvf_sorder = lvf_header.SortOrder;
			}
			else
			{
				lvf_sorder = e.Column != lvf_column || !lvf_sorder;
			}
			lvf_column = e.Column;
			SortItems();
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			try
			{
				// The header exists only in Details view.
				if (ListViewFilterHeader.GetDlgItem(Handle, 0) != IntPtr.Zero)
				{
					lvf_header = new ListViewFilterHeader(this, false, lvf_column, lvf_sorder);
					// Shows the arrow on the column sorted so far.
					lvf_header.SortColumn = lvf_column;
					lvf_sorder = lvf_header.SortOrder;
				}
			}
			catch (EntryPointNotFoundException)
			{
				lvf_header = null;
			}
			catch (DllNotFoundException)
			{
				lvf_header = null;
			}
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			if (lvf_header != null)
			{
				lvf_header.ReleaseHandle();
				lvf_header = null;
			}
			base.OnHandleDestroyed(e);
		}

		/// <summary>
		/// Colors the sort column's cells; unshaded items take their own colors back.
		/// </summary>
		private void Shade()
		{
			foreach (ListViewItem item in Items)
			{
				item.UseItemStyleForSubItems = !lvf_shaded;
				for (int i = 0; lvf_shaded && i < item.SubItems.Count; i++)
				{
					item.SubItems[i].BackColor = (i == lvf_column) ? lvf_shadeColor : item.BackColor;
				}
			}
		}
	}
}
