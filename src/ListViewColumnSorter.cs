using System;
using System.Collections;
using System.Windows.Forms;

namespace ChooseFromSetup
{
	/// <summary>
	/// Compares two rows by their text in SortColumn, numbers as numbers (so 10 comes after 2),
	/// reversed for Descending.
	/// </summary>
	public class ListViewColumnSorter : IComparer
	{
		public int SortColumn { get; set; }
		public SortOrder Order { get; set; } = SortOrder.Ascending;

		public int Compare(object x, object y)
		{
			string sX = ((ListViewItem)x).SubItems[SortColumn].Text;
			string sY = ((ListViewItem)y).SubItems[SortColumn].Text;
			double dX, dY;
			int iResult = (double.TryParse(sX, out dX) && double.TryParse(sY, out dY)) ? dX.CompareTo(dY) : string.Compare(sX, sY, true);
			return (Order == SortOrder.Descending) ? -iResult : iResult;
		}
	}
}
