/*
 * Carries the paging, sorting and search options for a FormDataSource select; the defaults are
 * page index 1 and page size 0, which Select treats as unpaged.
 */
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Forms {
    public sealed class FormDataSourceSelectArguments {
        public FormDataSourceSelectArguments() {
            pageIndex = 1;
            pageSize = 0;
        }
        public FormDataSourceSelectArguments(int pageIndex, int pageSize) {
            this.pageIndex = pageIndex;
            this.pageSize = pageSize;
        }
        public int PageSize {
            get { return pageSize; }
            set { pageSize = value; }
        }
        public int PageIndex {
            get { return pageIndex; }
            set { pageIndex = value; }
        }
        public string OrderBy {
            get { return orderBy; }
            set { orderBy = value; }
        }
        /// <summary>
        /// Select maps only "Ascending" to ascending order, while CreateView parses this text as a
        /// ListSortDirection name.
        /// </summary>
        public string OrderDirection {
            get { return orderDirection; }
            set { orderDirection = value; }
        }

        public DbDataSourceExecutionFilter SearchCriteria {
            get { return searchCriteria; }
            set { searchCriteria = value; }
        }

        private int pageSize;
        private int pageIndex;
        private string orderBy;
        private string orderDirection;
        private DbDataSourceExecutionFilter searchCriteria;
    }
}
