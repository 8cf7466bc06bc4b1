using System;
using System.Collections;

namespace PelriRia.ExchangeUtils.SnapInLib
{
	/// <summary>
	/// Sorts ListViewFilter items by the text in the list's current sort column.
	/// </summary>
	class ListViewFilterSorter : IComparer
	{
		private readonly ListViewFilter cmp_lstvew;

		public ListViewFilterSorter(ListViewFilter listview)
		{
			cmp_lstvew = listview;
		}
		//**********************************************************************
		/// <summary>
		/// Compares two items when sorting the items of ListViewFilter.
		/// </summary>
		/// <param name="o1">System.Windows.Forms.ListViewItem.</param>
		/// <param name="o2">System.Windows.Forms.ListViewItem.</param>
		/// <returns>A signed integer value indicating the result of comparison.</returns>
		//**********************************************************************
		public int Compare(Object o1, Object o2)
		{
			int ret = 0;

			// If either item is null, ret stays 0, so they compare as equal in both orders.
			if(o1 != null && o2 != null)
			{
				string x = cmp_lstvew.ItemText((System.Windows.Forms.ListViewItem)o1, cmp_lstvew.SortColumn);
				string y = cmp_lstvew.ItemText((System.Windows.Forms.ListViewItem)o2, cmp_lstvew.SortColumn);
				// Compare two items.
				ret = cmp_lstvew.CompareData(x, y, cmp_lstvew.SortType, false);
			}
			// Invert the result if sorting descendingly.
			return ((cmp_lstvew.SortOrder) ? (ret) : (ret * -1));
		}
	}
}
