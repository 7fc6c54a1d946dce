namespace CompilationCleaner {
    using garvolix;
    using System.Collections;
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
            // A column of -1 matches no real column, so the first SetColumn call always sorts
            // ascending.
            this.m_iCol = -1;
            this.m_order = SortOrder.Ascending;
        }

        public void SetColumn(int iColumn)
        {
            // Clicking a new column sorts ascending; clicking the same column again reverses the
            // order.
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
    }
}
