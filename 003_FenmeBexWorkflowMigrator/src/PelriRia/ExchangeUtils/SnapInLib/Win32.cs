using System;
using System.Runtime.InteropServices;

namespace PelriRia.ExchangeUtils.SnapInLib
{
	/// <summary>
	/// How the text of a column is compared when sorting.
	/// </summary>
	public enum LVFDataType
	{
		String,
		Date
	}

	/// <summary>
	/// Filter type of a header column, kept in the header item's lParam.
	/// </summary>
	public enum LVFFilterType
	{
	}

	internal enum W32_GWL : int
	{
		GWL_STYLE = -16
	}

	internal enum W32_HDM : int
	{
		HDM_FIRST = 0x1200,
		HDM_GETITEMRECT = HDM_FIRST + 7,
		HDM_GETITEMW = HDM_FIRST + 11,
		HDM_SETITEMW = HDM_FIRST + 12,
		HDM_SETFILTERCHANGETIMEOUT = HDM_FIRST + 22,
		HDM_CLEARFILTER = HDM_FIRST + 24
	}

	[Flags]
	internal enum W32_HDI : uint
	{
		HDI_WIDTH = 0x0001,
		HDI_TEXT = 0x0002,
		HDI_FORMAT = 0x0004,
		HDI_LPARAM = 0x0008,
		HDI_FILTER = 0x0100
	}

	[Flags]
	internal enum W32_HDF : int
	{
		HDF_RIGHT = 0x0001,
		HDF_CENTER = 0x0002,
		HDF_NOJUSTIFY = ~(HDF_RIGHT | HDF_CENTER),
		HDF_SORTDOWN = 0x0200,
		HDF_SORTUP = 0x0400,
		HDF_SORTED = HDF_SORTUP | HDF_SORTDOWN,
		HDF_NOSORT = ~HDF_SORTED
	}

	/// <summary>
	/// HDITEMW.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct HDITEM
	{
		public W32_HDI mask;
		public int cxy;
		public string pszText;
		public IntPtr hbm;
		public int cchTextMax;
		public W32_HDF fmt;
		public IntPtr lParam;
		public int iImage;
		public int iOrder;
		public uint type;
		public IntPtr pvFilter;
		public uint state;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct HDTEXTFILTER
	{
		public string pszText;
		public int cchTextMax;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}
}
