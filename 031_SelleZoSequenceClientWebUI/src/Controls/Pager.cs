/*
 * Builds a one-row table that holds a range label and first, previous, next and last image
 * buttons, and turns button clicks into page-index changes. Each click handler works out a target
 * index and raises the cancelable OnPageIndexChanging event. Unless a handler cancels, it stores
 * that index in view state. Update, called by the consumer, derives the page count from ItemCount
 * and PageSize, enables or disables the buttons with matching images, and writes the range text.
 * OnPreRender sets the text direction and tooltips and attaches any client click scripts to the
 * enabled buttons.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System;

namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    class Pager : Control
    {

        #region fields
        /// <summary>
        /// Shared target for the TryParse calls in the three getters; a failed parse sets it to 0,
        /// so that getter returns 0.
        /// </summary>
        public int outInt;
        #endregion

        #region Controls

        private Label pagerInfo;
        private ImageButton imgFirst;
        private ImageButton imgPrev;
        private ImageButton imgNext;
        private ImageButton imgLast;
        protected Table t;
        protected TableRow row;

        #endregion

        #region Public properties

        /// <summary>
        /// Stored under a fixed key, while ItemCount and PageSize use keys prefixed with UniqueID;
        /// all three read as 0 when never set.
        /// </summary>
        public int PageIndex
        {
            get
            {
                if (ViewState["PageIndex"] == null)
                {
                    return 0;
                }
                else
                {
                    Int32.TryParse(ViewState["PageIndex"].ToString(), out outInt);    // This handles 1 and -1
                    return outInt;
                }
            }
            set
            {
                ViewState["PageIndex"] = value;
            }
        }

        public int ItemCount
        {
            get
            {
                if (ViewState[this.UniqueID + "ItemCount"] == null)
                {
                    return 0;
                }
                else
                {
                    Int32.TryParse(ViewState[this.UniqueID + "ItemCount"].ToString(), out outInt);    // This handles 1 and -1
                    return outInt;
                }
            }
            set
            {
                ViewState[this.UniqueID + "ItemCount"] = value;
            }
        }

        public int PageSize
        {
            get
            {
                if (ViewState[this.UniqueID + "PageSize"] == null)
                {
                    return 0;
                }
                else
                {
                    Int32.TryParse(ViewState[this.UniqueID + "PageSize"].ToString(), out outInt);    // This handles 1 and -1
                    return outInt;
                }
            }
            set
            {
                ViewState[this.UniqueID + "PageSize"] = value;
            }
        }

        #endregion

        #region Ctors
        /// <summary>
        /// Builds the child table during construction, before any property can be assigned, so a
        /// CssClass set afterwards never reaches the label.
        /// </summary>
        public Pager()
        {
            this.EnsureChildControls();
        }

        /// <summary>
        /// Passing false defers creation to OnLoad or Update, which lets CssClass be set first.
        /// </summary>
        public Pager(bool loadChildControls)
        {
            if (loadChildControls)
                this.EnsureChildControls();
        }
        #endregion


        #region Overriden methods
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Creates the children if no constructor did; EnsureChildControls does nothing once
            // they exist.
            this.EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Create HMTL Table
            t = new Table();

            // Create HTML table row
            row = new TableRow();


            // Add pager info label and cells with image buttons to the table
            TableCell c = new TableCell();
            pagerInfo = new Label();
            // CssClass is read only here, and its field is not kept in view state, so it must be
            // set on every request before creation.
            if (this.CssClass != string.Empty)
                pagerInfo.CssClass = this.CssClass;
            c.CssClass = "ms-WPBody";
            c.Controls.Add(pagerInfo);
            row.Controls.Add(c);

            // Fixed IDs give the buttons the same names on every request, which postback needs to
            // route a click back to its handler.
            c = new TableCell();
            imgFirst = new ImageButton();
            imgFirst.ID = "imgFirst";
            imgFirst.Style.Add("cursor", "pointer");
            c.Controls.Add(imgFirst);
            row.Controls.Add(c);

            c = new TableCell();
            imgPrev = new ImageButton();
            imgPrev.ID = "imgPrev";
            imgPrev.Style.Add("cursor", "pointer");
            c.Controls.Add(imgPrev);
            row.Controls.Add(c);

            c = new TableCell();
            imgNext = new ImageButton();
            imgNext.ID = "imgNext";
            imgNext.Style.Add("cursor", "pointer");
            c.Controls.Add(imgNext);
            row.Controls.Add(c);

            c = new TableCell();
            imgLast = new ImageButton();
            imgLast.ID = "imgLast";
            imgLast.Style.Add("cursor", "pointer");
            c.Controls.Add(imgLast);
            row.Controls.Add(c);


            // Add Rows to the table
            t.Controls.Add(row);

            // Add table as a control to this Pager
            this.Controls.Add(t);

            // Attach the OnClick event to the images
            imgFirst.Click += new ImageClickEventHandler(imgFirst_Click);
            imgPrev.Click += new ImageClickEventHandler(imgPrev_Click);
            imgNext.Click += new ImageClickEventHandler(imgNext_Click);
            imgLast.Click += new ImageClickEventHandler(imgLast_Click);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Matches the table direction to the culture; GetImageUrl swaps the arrow images for
            // right-to-left as well.
            if (IsLeftToRight)
                t.Attributes.Add("dir", "ltr");
            else
                t.Attributes.Add("dir", "rtl");

            t.Style.Add("display", "inline-table");

            imgNext.ToolTip = Rs.GetString("NextPage");
            imgPrev.ToolTip = Rs.GetString("PreviousPage");

            imgLast.ToolTip = Rs.GetString("LastPage");
            imgFirst.ToolTip = Rs.GetString("FirstPage");

            // Client scripts are attached according to each button's Enabled state at this point.
            RegisterClientSideEvents();
        }

        #endregion

        private void imgLast_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // With nothing to page, no index is computed; LastPageClicked is raised instead and
            // PageIndex stays unchanged.
            if (ItemCount == 0 || PageSize == 0)
            {
                if (LastPageClicked != null)
                    LastPageClicked(this, EventArgs.Empty);

                return;
            }

            int _last;
            // Zero-based index of the last page: 25 items with size 10 gives 25 % 10 = 5 > 0, so
            // 25 / 10 = 2; 30 items gives 30 % 10 = 0, so 3 - 1 = 2.
            _last = (ItemCount % PageSize) > 0 ? (ItemCount / PageSize) : (ItemCount / PageSize) - 1;

            // Notify consumers that the image has been clicked
            GridViewPageEventArgs args = new GridViewPageEventArgs(_last);
            // A handler may set Cancel on the args to keep the current index.
            OnPageIndexChange(sender, args);
            if (!args.Cancel)
                PageIndex = _last;
        }

        private void imgNext_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // There is no range check here; Update disables next and last on the final page.
            int _next = PageIndex + 1;

            // Notify consumers that the image has been clicked
            GridViewPageEventArgs args = new GridViewPageEventArgs(_next);
            OnPageIndexChange(sender, args);
            if (!args.Cancel)
                PageIndex = _next;
        }

        private void imgPrev_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // There is no range check here; Update disables previous and first on page 0.
            int _prev = PageIndex - 1;

            // Notify consumers that the image has been clicked
            GridViewPageEventArgs args = new GridViewPageEventArgs(_prev);
            OnPageIndexChange(sender, args);
            if (!args.Cancel)
                PageIndex = _prev;
        }

        private void imgFirst_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Notify consumers that the image has been clicked
            int _first = 0;
            GridViewPageEventArgs args = new GridViewPageEventArgs(_first);
            OnPageIndexChange(sender, args);
            if (!args.Cancel)
                PageIndex = _first;
        }

        public void Update()
        {
            EnsureChildControls();

            // Here _last is a page count, not an index: 25 items with size 10 gives 2 + 1 = 3
            // pages; 0 items or PageSize 0 gives 0.
            int _last = 0;
            if (PageSize != 0)
                _last = (ItemCount % PageSize) > 0 ? (ItemCount / PageSize) + 1 : (ItemCount / PageSize);
            else
                _last = 0;

            // Buttons only need disabling at either end; every other index enables all four.
            if (PageIndex == 0 || PageIndex == _last - 1)
            {
                // Next and last are off on the final page or when there are no pages; with 0
                // pages, PageIndex 0 takes this branch and all four buttons end up disabled.
                imgNext.ImageUrl = GetImageUrl("next", (PageIndex != _last - 1) && _last != 0);
                imgNext.Enabled = (PageIndex != _last - 1) && _last != 0;
                // The cursor follows Enabled, so a disabled button shows the default cursor
                // instead of the pointer.
                imgNext.Style["cursor"] = (imgNext.Enabled) ? "pointer" : "auto";

                imgLast.ImageUrl = GetImageUrl("last", (PageIndex != _last - 1) && _last != 0);
                imgLast.Enabled = (PageIndex != _last - 1) && _last != 0;
                imgLast.Style["cursor"] = (imgLast.Enabled) ? "pointer" : "auto";

                imgFirst.ImageUrl = GetImageUrl("first", PageIndex != 0);
                imgFirst.Enabled = PageIndex != 0;
                imgFirst.Style["cursor"] = (imgFirst.Enabled) ? "pointer" : "auto";

                imgPrev.ImageUrl = GetImageUrl("prev", PageIndex != 0);
                imgPrev.Enabled = PageIndex != 0;
                imgPrev.Style["cursor"] = (imgPrev.Enabled) ? "pointer" : "auto";
            }
            else
            {
                imgNext.ImageUrl = GetImageUrl("next", true);
                imgNext.Style["cursor"] = "pointer";
                imgNext.Enabled = true;

                imgLast.ImageUrl = GetImageUrl("last", true);
                imgLast.Style["cursor"] = "pointer";
                imgLast.Enabled = true;

                imgFirst.ImageUrl = GetImageUrl("first", true);
                imgFirst.Style["cursor"] = "pointer";
                imgFirst.Enabled = true;

                imgPrev.ImageUrl = GetImageUrl("prev", true);
                imgPrev.Style["cursor"] = "pointer";
                imgPrev.Enabled = true;
            }

            // Get indexes for range of items
            int _first = PageIndex * PageSize;
            // The range end is capped at ItemCount: PageIndex 2, size 10 and 25 items give a start
            // of 20 and an end of min(30, 25) = 25, shown as 21-25 followed by the of, count and
            // items text.
            int _last1 = _first + PageSize < ItemCount ? _first + PageSize : ItemCount;

            // With no items the label starts at 0 rather than at 1.
            if (ItemCount != 0)
                pagerInfo.Text = (_first + 1) + "-" + _last1 + " " + Rs.GetString("of") + " " + ItemCount + " " + Rs.GetString("items");
            else
                pagerInfo.Text = "0 " + Rs.GetString("of") + " " + ItemCount + " " + Rs.GetString("items");
        }

        /// <summary>
        /// Folder of the pager images under the shared resources path; GetImageUrl appends the file
        /// name.
        /// </summary>
        public string ImagesLocaltion
        {
            get
            {
                return SelleZo.Sequence.Web.Utility.PathUtil.SharedResourcesVirtualPath + "Components/WorkflowExplorer/Images/FormGrid/";
            }
        }


        /// <summary>
        /// Disabled buttons use the _d variant of each image. Right-to-left cultures swap first
        /// with last and prev with next, so the arrows suit the reversed cell order. An unknown
        /// name yields an empty string.
        /// </summary>
        protected virtual string GetImageUrl(string name, bool enabled)
        {
            string path = ImagesLocaltion;

            if (!enabled)
            {
                switch (name)
                {
                    case "first":
                        return path + (IsLeftToRight ? "first_d.gif" : "last_d.gif");
                    case "prev":
                        return path + (IsLeftToRight ? "prev_d.gif" : "next_d.gif");
                    case "next":
                        return path + (IsLeftToRight ? "next_d.gif" : "prev_d.gif");
                    case "last":
                        return path + (IsLeftToRight ? "last_d.gif" : "first_d.gif");
                    default:
                        return string.Empty;
                }
            }
            else
            {
                switch (name)
                {
                    case "first":
                        return path + (IsLeftToRight ? "first.gif" : "last.gif");
                    case "prev":
                        return path + (IsLeftToRight ? "prev.gif" : "next.gif");
                    case "next":
                        return path + (IsLeftToRight ? "next.gif" : "prev.gif");
                    case "last":
                        return path + (IsLeftToRight ? "last.gif" : "first.gif");
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Raised by every click handler with the target index; LastPageClicked fires only when
        /// ItemCount or PageSize is 0.
        /// </summary>
        public event EventHandler<GridViewPageEventArgs> OnPageIndexChanging;
        public event EventHandler LastPageClicked;

        // Wraps OnPageIndexChanging event. Use this to raise the event

        protected void OnPageIndexChange(object sender, GridViewPageEventArgs e)
        {
            // The sender passed on is the clicked ImageButton, not the Pager.
            if (OnPageIndexChanging != null)
                OnPageIndexChanging(sender, e);
        }

        /// <summary>
        /// A plain field, so its value is lost between requests unless set again.
        /// </summary>
        private string cssClass = string.Empty;
        public string CssClass
        {
            get { return cssClass; }
            set { cssClass = value; }
        }


        /// <summary>
        /// Client click script for the first button, kept in view state; it is null when never set.
        /// </summary>
        public string FirstClientSideClick
        {
            get { return (string)ViewState["first_onclick"]; }
            set { ViewState["first_onclick"] = value; }
        }

        public string NextClientSideClick
        {
            get { return (string)ViewState["next_onclick"]; }
            set { ViewState["next_onclick"] = value; }
        }

        public string PrevClientSideClick
        {
            get { return (string)ViewState["prev_onclick"]; }
            set { ViewState["prev_onclick"] = value; }
        }

        public string LastClientSideClick
        {
            get { return (string)ViewState["last_onclick"]; }
            set { ViewState["last_onclick"] = value; }
        }

        private void RegisterClientSideEvents()
        {


            // Applied only when a script is given and the button is enabled, so a disabled button
            // never gets the client handler.
            if (imgFirst.Enabled && !string.IsNullOrEmpty(FirstClientSideClick))
                imgFirst.OnClientClick = FirstClientSideClick;

            if (imgNext.Enabled && !string.IsNullOrEmpty(NextClientSideClick))
                imgNext.OnClientClick = NextClientSideClick;

            if (imgPrev.Enabled && !string.IsNullOrEmpty(PrevClientSideClick))
                imgPrev.OnClientClick = PrevClientSideClick;

            if (imgLast.Enabled && !string.IsNullOrEmpty(LastClientSideClick))
                imgLast.OnClientClick = LastClientSideClick;

        }
        private bool IsLeftToRight
        {
            get
            {
                // Read from the current globalization info on every access; it drives both the
                // table direction and the image swap.
                return SelleZo.Sequence.Globalization.GlobalizationInfo.Current.IsLeftToRight;
            }
        }
    }
}
