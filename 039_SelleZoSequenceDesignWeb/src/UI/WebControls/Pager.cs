/*
 * A paging bar for a list: a text label ("first-last of count items") followed by first, previous,
 * next and last image buttons in one inline table. PageIndex, ItemCount, PageSize and the display
 * options live in ViewState, so they survive postbacks. The child controls are built during Load,
 * so the buttons exist before their Click events are raised. Each click works out a target page,
 * raises OnPageIndexChanging with a cancellable GridViewPageEventArgs, and stores the page unless
 * a handler cancels. PreRender then sets the button images, enabled states, tooltips and client
 * click scripts from the final PageIndex.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    public class Pager : Control
    {
        public int outInt;

        /// <summary>
        /// Created in CreateChildControls and filled by DesignPager during PreRender.
        /// </summary>
        Label PagerInfo;

        /// <summary>
        /// Named with fixed IDs, so the postback of a click reaches the same button on the next
        /// request.
        /// </summary>
        protected ImageButton imgFirst;
        protected ImageButton imgPrev;
        protected ImageButton imgNext;
        protected ImageButton imgLast;

        /// <summary>
        /// A zero-based page index. The click handlers set it only when no OnPageIndexChanging
        /// handler cancels.
        /// </summary>
        public int PageIndex
        {
            get { return ViewState.Get<int>("PageIndex"); }
            set { ViewState.Set<int>("PageIndex", value); }
        }
        public int ItemCount
        {
            get { return ViewState.Get<int>("ItemCount"); }
            set { ViewState.Set<int>("ItemCount", value); }
        }
        public int PageSize
        {
            get { return ViewState.Get<int>("PageSize"); }
            set { ViewState.Set<int>("PageSize", value); }
        }
        public string CssClass
        {
            get { return ViewState.Get<string>("CssClass"); }
            set { ViewState.Set<string>("CssClass", value); }
        }

        public string FirstClientSideClick
        {
            get { return ViewState.Get<string>("FirstClientSideClick"); }
            set { ViewState.Set<string>("FirstClientSideClick", value); }
        }

        public string NextClientSideClick
        {
            get { return ViewState.Get<string>("NextClientSideClick"); }
            set { ViewState.Set<string>("NextClientSideClick", value); }
        }

        public string PrevClientSideClick
        {
            get { return ViewState.Get<string>("PrevClientSideClick"); }
            set { ViewState.Set<string>("PrevClientSideClick", value); }
        }

        public string LastClientSideClick
        {
            get { return ViewState.Get<string>("LastClientSideClick"); }
            set { ViewState.Set<string>("LastClientSideClick", value); }
        }

        public bool LeftToRight
        {
            // The second argument true is the fallback given to Get, so the bar is left-to-right
            // until the value is set.
            get { return ViewState.Get<bool>("LeftToRight", true); }
            set { ViewState.Set<bool>("LeftToRight", value); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Building the children in Load makes the image buttons and their Click wiring exist
            // before postback events are raised, which happens after Load.
            EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            Table baseTable = new Table();
            // For right-to-left, the table direction flips, and DesignPager also swaps the image
            // names, so each button shows the arrow that matches its screen position.
            baseTable.Attributes.Add("dir", this.LeftToRight ? "ltr" : "rtl");
            baseTable.Style.Add("display", "inline-table");

            TableRow row = new TableRow();

            TableCell cell = new TableCell();
            PagerInfo = new Label();
            // CssClass is read only here, when the children are built, so a later change does not
            // reach the label during the same request.
            if (!String.IsNullOrEmpty(CssClass))
            {
                PagerInfo.CssClass = CssClass;
            }
            cell.Controls.Add(PagerInfo);
            row.Controls.Add(cell);

            #region Building Pagaer Images
            cell = new TableCell();
            imgFirst = new ImageButton();
            imgFirst.ID = "imgFirst";
            imgFirst.Style.Add("cursor", "pointer");
            cell.Controls.Add(imgFirst);
            row.Controls.Add(cell);

            cell = new TableCell();
            imgPrev = new ImageButton();
            imgPrev.ID = "imgPrev";
            imgPrev.Style.Add("cursor", "pointer");
            cell.Controls.Add(imgPrev);
            row.Controls.Add(cell);

            cell = new TableCell();
            imgNext = new ImageButton();
            imgNext.ID = "imgNext";
            imgNext.Style.Add("cursor", "pointer");
            cell.Controls.Add(imgNext);
            row.Controls.Add(cell);

            cell = new TableCell();
            imgLast = new ImageButton();
            imgLast.ID = "imgLast";
            imgLast.Style.Add("cursor", "pointer");
            cell.Controls.Add(imgLast);
            row.Controls.Add(cell);
            #endregion


            baseTable.Controls.Add(row);
            this.Controls.Add(baseTable);

            // The handlers are attached after the buttons join the control tree. Each click raises
            // OnPageIndexChanging with the button as sender, not the pager.
            imgFirst.Click += OnFirsPagetClick;
            imgPrev.Click += OnPrevPageClick;
            imgNext.Click += OnNextPageClick;
            imgLast.Click += OnLastPageClick;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            imgNext.ToolTip = DesignRs.NextPage;
            imgPrev.ToolTip = DesignRs.PreviousPage;
            imgLast.ToolTip = DesignRs.LastPage;
            imgFirst.ToolTip = DesignRs.FirstPage;

            // Runs after any click handler, so the enabled states and the label reflect the
            // PageIndex just stored. The client events are registered second because they depend
            // on the Enabled values set here.
            DesignPager();
            RegisterClientSideEvents();
        }

        private void OnLastPageClick(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // With no items or no page size, no last page can be computed. The handler raises
            // LastPageClicked instead and leaves PageIndex unchanged.
            if (this.ItemCount == 0 || this.PageSize == 0)
            {
                if (LastPageClicked != null)
                {
                    LastPageClicked(
                        this,
                        EventArgs.Empty);
                }
                return;
            }
            // A zero-based last page. For example, 25 items at 10 per page have a remainder of 5,
            // so the last page is 25/10 = 2; 20 items at 10 per page have no remainder, so it is
            // 20/10 - 1 = 1.
            int lastPage = this.ItemCount % this.PageSize > 0 ? this.ItemCount / this.PageSize : (this.ItemCount / this.PageSize) - 1;
            GridViewPageEventArgs GridViewEventArgs = new GridViewPageEventArgs(lastPage);
            this.OnPageIndexChange(sender, GridViewEventArgs);

            // A handler can set Cancel to keep the current page, for example when it rejects the
            // move.
            if (!GridViewEventArgs.Cancel)
                this.PageIndex = lastPage;
        }

        private void OnNextPageClick(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Not clamped here. DesignPager disables Next on the last page, so this is normally
            // reached only when a next page exists.
            int nextPage = this.PageIndex + 1;
            GridViewPageEventArgs GridViewEventArgs = new GridViewPageEventArgs(nextPage);
            this.OnPageIndexChange(sender, GridViewEventArgs);

            if (!GridViewEventArgs.Cancel)
                this.PageIndex = nextPage;
        }

        private void OnPrevPageClick(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Not clamped either. Prev is disabled on page 0 by DesignPager.
            int prevPage = this.PageIndex - 1;
            GridViewPageEventArgs GridViewEventArgs = new GridViewPageEventArgs(prevPage);
            this.OnPageIndexChange(sender, GridViewEventArgs);

            if (!GridViewEventArgs.Cancel)
                this.PageIndex = prevPage;
        }

        private void OnFirsPagetClick(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            int firstPage = 0;
            GridViewPageEventArgs GridViewEventArgs = new GridViewPageEventArgs(firstPage);
            this.OnPageIndexChange(sender, GridViewEventArgs);

            if (!GridViewEventArgs.Cancel)
                this.PageIndex = firstPage;
        }

        private void BuildPagerItem(ImageButton img, bool enabled, string imageName)
        {
            // Disabled buttons use the same image name with a "_d" suffix, for example
            // "next_d.gif".
            if (!enabled)
                imageName += "_d";
            // An app-relative path that the ImageButton resolves against the application root.
            img.ImageUrl = string.Format("~/web/UI/Resources/Images/WebControls/{0}.gif", imageName);
            img.Style["cursor"] = enabled ? "pointer" : "auto";
            img.Enabled = enabled;
        }

        private void DesignPager()
        {
            EnsureChildControls();

            // Stays 0 when PageSize is 0, which disables next and last below.
            int pageCount = 0;
            if (this.PageSize != 0)
            {
                // Rounds up: 25 items at 10 per page give 3 pages, and 20 items give 2.
                pageCount = this.ItemCount % this.PageSize > 0 ? this.ItemCount / this.PageSize + 1 : this.ItemCount / this.PageSize;
            }

            // A page that is neither the first nor the last enables all four buttons. Otherwise
            // each button is enabled one by one. For example, with 1 page and index 0, all four
            // are disabled.
            if (this.PageIndex != 0 && this.PageIndex != pageCount - 1)
            {
                BuildPagerItem(this.imgNext, true, this.LeftToRight ? "next" : "prev");
                BuildPagerItem(this.imgLast, true, this.LeftToRight ? "last" : "first");
                BuildPagerItem(this.imgFirst, true, this.LeftToRight ? "first" : "last");
                BuildPagerItem(this.imgPrev, true, this.LeftToRight ? "prev" : "next");
            }
            else
            {
                // Next and last are disabled on the last page and when there are no pages. For
                // example, 3 pages at index 2 disable both.
                BuildPagerItem(this.imgNext, this.PageIndex != pageCount - 1 && pageCount != 0, this.LeftToRight ? "next" : "prev");
                BuildPagerItem(this.imgLast, this.PageIndex != pageCount - 1 && pageCount != 0, this.LeftToRight ? "last" : "first");
                BuildPagerItem(this.imgFirst, this.PageIndex != 0, this.LeftToRight ? "first" : "last");

                BuildPagerItem(this.imgPrev, this.PageIndex != 0, this.LeftToRight ? "prev" : "next");
            }
            // Example: index 2 with 10 per page starts at item 20. The end is min(20+10, 25) = 25
            // for 25 items, so the label reads "21-25", then the "of" text, then 25 and the
            // "items" text.
            int firstDisplayItem = this.PageIndex * this.PageSize;
            int lastDesplayItem = firstDisplayItem + PageSize < ItemCount ? firstDisplayItem + PageSize : ItemCount;

            // With no items, the range collapses to "0" instead of "1-0".
            PagerInfo.Text = string.Format("{0} {1} {2} {3}",
                ItemCount != 0 ? (firstDisplayItem + 1) + "-" + lastDesplayItem : "0",
                 DesignRs.Of,
                 ItemCount,
                 DesignRs.Items);
        }

        /// <summary>
        /// Raised before PageIndex changes. Handlers can read e.NewPageIndex and cancel the move.
        /// </summary>
        public event EventHandler<GridViewPageEventArgs> OnPageIndexChanging;
        public event EventHandler LastPageClicked;

        /// <summary>
        /// The sender is passed through from the clicked image button.
        /// </summary>
        protected void OnPageIndexChange(object sender, GridViewPageEventArgs e)
        {
            if (OnPageIndexChanging != null)
            {
                OnPageIndexChanging(sender, e);
            }
        }

        private void RegisterClientSideEvents()
        {
            // Client click scripts are attached only to enabled buttons with a non-empty script. A
            // disabled button keeps whatever OnClientClick it had before.
            if (imgFirst.Enabled && !String.IsNullOrEmpty(FirstClientSideClick))
            {
                imgFirst.OnClientClick = FirstClientSideClick;
            }

            if (imgNext.Enabled && !String.IsNullOrEmpty(NextClientSideClick))
            {
                imgNext.OnClientClick = NextClientSideClick;
            }

            if (imgPrev.Enabled && !String.IsNullOrEmpty(PrevClientSideClick))
            {
                imgPrev.OnClientClick = PrevClientSideClick;
            }

            if (imgLast.Enabled && !String.IsNullOrEmpty(LastClientSideClick))
            {
                imgLast.OnClientClick = LastClientSideClick;
            }
        }
    }
}
