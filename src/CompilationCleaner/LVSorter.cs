/*
 * Orders ListView rows by one column's subitem text. SetColumn picks the column and flips
 * direction when the same column is picked again. Compare parses Bytes and Modified values before
 * comparing, and negates the result when descending.
 */
namespace CompilationCleaner {
    using garvolix;
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Windows.Forms;

    internal partial class LVSorter : IComparer {
        // Fields
        private int m_iCol;
        private SortOrder m_order;

        // Methods
        public LVSorter(int iColumn) {
            this.m_order = SortOrder.Ascending;
            this.m_iCol = iColumn;
        }

        public LVSorter() {
            this.m_iCol = -1;
            this.m_order = SortOrder.Ascending;
        }

        /// <summary>
        /// A new column starts ascending and the same column again flips direction, so SetColumn(2)
        /// twice sorts column 2 descending and a third call sorts it ascending.
        /// </summary>
        public void SetColumn(int iColumn)
        {
            if (iColumn != this.m_iCol)
            {
                this.m_order = SortOrder.Ascending;
            }
            else
            {
                this.m_order = (this.m_order == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending;
            }
            this.m_iCol = iColumn;
        }

        public int Compare(object x, object y)
        {
            string sX = ((ListViewItem)x).SubItems[this.m_iCol].Text;
            string sY = ((ListViewItem)y).SubItems[this.m_iCol].Text;
            int iRes;

            // Bytes (column 3) holds sizes formatted "n" and Modified (column 4) dates formatted
            // "g", so 9 sorts before 1,024; File, Path and Ext compare as text ignoring case.
            if (this.m_iCol == 3)
            {
                iRes = decimal.Parse(sX, NumberStyles.Number).CompareTo(decimal.Parse(sY, NumberStyles.Number));
            }
            else if (this.m_iCol == 4)
            {
                iRes = DateTime.Parse(sX).CompareTo(DateTime.Parse(sY));
            }
            else
            {
                iRes = string.Compare(sX, sY, true);
            }
            // Text that fails to parse as a number or date throws from Parse rather than sorting.
            return (this.m_order == SortOrder.Descending) ? -iRes : iRes;
        }
    }
}
