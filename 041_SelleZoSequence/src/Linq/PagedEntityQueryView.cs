/*
 * Adds paging to an entity query view. Changing PageSize or PageIndex calls Reset, which marks the
 * view dirty. The next read of ViewData then asks the base view data for that page and caches it
 * until another reset. TotalItemCount reads from the current page data, so it also triggers a page
 * fetch when the view is dirty.
 */
namespace SelleZo.Sequence.Linq
{
    public class PagedEntityQueryView<T> : EntityQueryView<T>, IPagedEntityQueryView<T>
    {
        private bool isDirty;
        private EntityQueryViewData<T> query;
        private int pageSize;
        private int pageIndex;

        internal PagedEntityQueryView(EntityQueryViewData<T> query)
            : base(query)
        {
        }

        internal PagedEntityQueryView(EntityQueryView<T> view)
            : base(view)
        {
        }

        public int PageSize
        {
            get { return this.pageSize; }
            set
            {
                this.pageSize = value;
                this.Reset();
            }
        }

        public int PageIndex
        {
            get { return this.pageIndex; }
            set
            {
                this.pageIndex = value;
                this.Reset();
            }
        }

        public int TotalItemCount
        {
            get { return this.ViewData.TotalItemCount; }
        }

        internal override EntityQueryViewData<T> ViewData
        {
            get
            {
                if (this.isDirty)
                {
                    // Uses the current pageIndex and pageSize together, so setting both properties
                    // before the next read causes only one page request.
                    this.query = base.ViewData.GetPage(this.pageIndex, this.pageSize);
                    this.isDirty = false;
                }

                return this.query;
            }
        }

        protected override void Reset()
        {
            // The base reset runs first, and the cached page is marked stale afterward.
            base.Reset();
            this.isDirty = true;
        }
    }
}
