using System;
using System.Collections;
using System.Windows.Forms;

namespace OPD_snapin
{
    /// <summary>
    /// Compares list view rows by the text of one column.
    /// </summary>
    public class ListviewSorter : IComparer
    {
        public int SortColumn { get; set; }

        public SortOrder SortingOrder { get; set; }

        public int Compare(object x, object y)
        {
            // Without an order the rows keep their places.
            if (SortingOrder == SortOrder.None)
            {
                return 0;
            }

            int result = String.Compare(ColumnText((ListViewItem)x), ColumnText((ListViewItem)y), StringComparison.CurrentCultureIgnoreCase);

            return SortingOrder == SortOrder.Descending ? -result : result;
        }

        private string ColumnText(ListViewItem item)
        {
            return SortColumn < item.SubItems.Count ? item.SubItems[SortColumn].Text : String.Empty;
        }
    }
}
