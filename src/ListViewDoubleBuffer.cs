using System.Windows.Forms;

namespace OPD_snapin
{
    /// <summary>
    /// A double-buffered list view that marks the sorted column in its header.
    /// </summary>
    public class ListViewDoubleBuffer : ListView
    {
        private const string ASCENDING = " \u25B2";
        private const string DESCENDING = " \u25BC";

        public ListViewDoubleBuffer()
        {
            DoubleBuffered = true;
        }

        /// <summary>
        /// Puts an arrow for the order into the column's text and clears it from the others.
        /// </summary>
        public void SetSortIcon(int column, SortOrder order)
        {
            foreach (ColumnHeader header in Columns)
            {
                string text = header.Text;

                if (text.EndsWith(ASCENDING) || text.EndsWith(DESCENDING))
                {
                    text = text.Substring(0, text.Length - ASCENDING.Length);
                }

                if (header.Index == column && order == SortOrder.Ascending)
                {
                    text = text + ASCENDING;
                }
                else if (header.Index == column && order == SortOrder.Descending)
                {
                    text = text + DESCENDING;
                }

                header.Text = text;
            }
        }
    }
}
