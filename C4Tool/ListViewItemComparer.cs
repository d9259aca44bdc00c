namespace C4Tool
{
	using System;
	using System.Collections;
	using System.Windows.Forms;

	/// <summary>
	/// Sorts list rows by the text of one column, in the given order.
	/// </summary>
	public class ListViewItemComparer : IComparer
	{
		private int m_column;
		private SortOrder m_order;

		public ListViewItemComparer(int column, SortOrder order)
		{
			m_column = column;
			m_order = order;
		}

		public int Compare(object x, object y)
		{
			int result = String.Compare(((ListViewItem)x).SubItems[m_column].Text, ((ListViewItem)y).SubItems[m_column].Text);
			return (m_order == SortOrder.Descending) ? -result : result;
		}
	}
}
