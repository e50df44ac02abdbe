/*
 * Pager control that draws a one-row table holding an item-range label and first, previous, next
 * and last image buttons. Page index, item count, page size and validation settings live in view
 * state. A button click changes PageIndex and raises OnPageIndexChanging with a
 * GridViewPageEventArgs, leaving the host to rebind its data. The host sets ItemCount and PageSize
 * and calls Update to refresh button images, enabled states and the label. OnPreRender then adds
 * text direction, tooltips and client click scripts, and images are mirrored for right-to-left
 * cultures.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Runtime.Web.UI.WebControls;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Runtime.Web.UI.Localization;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Runtime.Web.UI.Controls
{
    /// <summary>
    /// Provide navigate funcnality for data 
    /// </summary>
    public class Pager : Control
    {
        
        /// <summary>
        /// Scratch target for int.TryParse in the integer getters. A value that fails to parse
        /// reads as 0.
        /// </summary>
        public int outInt;
        /// <summary>
        /// Zero-based. Missing view state means page 0; the key is not prefixed with UniqueID.
        /// </summary>
        public int PageIndex
        {
            get
            {
                if (ViewState["PageIndex"] == null)
                    return 0;
                int.TryParse(ViewState["PageIndex"].ToString(), out outInt);
                return outInt;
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
                // The key is prefixed with UniqueID; a missing entry reads as 0, and Update then
                // shows "0 of 0".
                if (ViewState[this.UniqueID + "ItemCount"] == null)
                    return 0;
                int.TryParse(ViewState[this.UniqueID + "ItemCount"].ToString(), out outInt);
                return outInt;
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
                // A page size of 0 makes Update report no pages and makes the last-page button
                // raise LastPageClicked.
                if (ViewState[this.UniqueID + "PageSize"] == null)
                    return 0;
                int.TryParse(ViewState[this.UniqueID + "PageSize"].ToString(), out outInt);
                return outInt;
            }
            set
            {
                ViewState[this.UniqueID + "PageSize"] = value;
            }
        }

        public bool CausesValidation
        {
            get
            {
                // Copied onto the buttons only while CreateChildControls runs, so a value set
                // after the buttons exist does not reach them. The Pager(false) constructor defers
                // that step.
                if (ViewState[this.UniqueID + "CausesValidation"] == null)
                    return false;
                return (bool)ViewState[this.UniqueID + "CausesValidation"];
            }
            set
            {
                ViewState[this.UniqueID + "CausesValidation"] = value;
            }
        }

        public string ValidationGroup
        {
            // Null when unset, and copied onto the buttons at the same moment as CausesValidation.
            get { return (string)ViewState[this.UniqueID + "ValidationGroup"]; }
            set { ViewState[this.UniqueID + "ValidationGroup"] = value; }
        }

        private bool IsLeftToRight
        {
            // Drives both the dir attribute and the mirrored image choice in GetImageUrl.
            get { return GlobalizationInfo.Current.IsLeftToRight; }
        }

        private Label pagerInfo;
        public Pager()
        {
            // Builds the buttons at once, so Update can be called right after construction.
            this.EnsureChildControls();
        }

        public Pager(bool loadChildControls)
        {
            // Passing false leaves the building of child controls to OnLoad or to the first
            // EnsureChildControls call.
            if (loadChildControls)
            {
                this.EnsureChildControls();
            }            
        }

        /// <summary>
        /// Created in CreateChildControls. Update, OnPreRender and RegisterClientSideEvents all use
        /// them, so each of these needs the child controls built first.
        /// </summary>
        private ImageButton imgFirst, imgPrev, imgNext, imgLast;
        protected Table t;
        protected TableRow row;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // EnsureChildControls does nothing once the controls exist, so this builds them only
            // when the constructor skipped it.
            this.EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The row holds the info label cell, then the first, previous, next and last button
            // cells, in that order.
            t = new Table();
            row = new TableRow();
            TableCell c = new TableCell();
            pagerInfo = new Label();
            // CssClass defaults to empty, so the label gets a class only when one was set; the
            // table and buttons do not use it.
            if (this.CssClass != String.Empty)
            {
                pagerInfo.CssClass = this.CssClass;
            }

            c.CssClass = "ms-WPBody";
            c.Controls.Add(pagerInfo);
            row.Controls.Add(c);
            c = new TableCell();
            // The fixed IDs keep each button's postback mapped to the same control across
            // requests.
            imgFirst = new RuntimeImageButton();
            imgFirst.ID = "imgFirst";
            imgFirst.CausesValidation = this.CausesValidation;
            imgFirst.ValidationGroup = this.ValidationGroup;
            imgFirst.AddCssClass("sequence-image");
            c.Controls.Add(imgFirst);
            row.Controls.Add(c);
            c = new TableCell();
            imgPrev = new RuntimeImageButton();
            imgPrev.ID = "imgPrev";
            imgPrev.CausesValidation = this.CausesValidation;
            imgPrev.ValidationGroup = this.ValidationGroup;
            imgPrev.AddCssClass("sequence-image");
            c.Controls.Add(imgPrev);
            row.Controls.Add(c);
            c = new TableCell();
            imgNext = new RuntimeImageButton();
            imgNext.ID = "imgNext";
            imgNext.CausesValidation = this.CausesValidation;
            imgNext.ValidationGroup = this.ValidationGroup;
            imgNext.AddCssClass("sequence-image");
            c.Controls.Add(imgNext);
            row.Controls.Add(c);
            c = new TableCell();
            imgLast = new RuntimeImageButton();
            imgLast.ID = "imgLast";
            imgLast.CausesValidation = this.CausesValidation;
            imgLast.ValidationGroup = this.ValidationGroup;
            imgLast.AddCssClass("sequence-image");
            c.Controls.Add(imgLast);
            row.Controls.Add(c);

            t.Controls.Add(row);
            this.Controls.Add(t);

            // Each click handler updates PageIndex before raising OnPageIndexChanging.
            imgFirst.Click += new ImageClickEventHandler(imgFirst_Click);
            imgPrev.Click += new ImageClickEventHandler(imgPrev_Click);
            imgNext.Click += new ImageClickEventHandler(imgNext_Click);
            imgLast.Click += new ImageClickEventHandler(imgLast_Click);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Direction follows the current globalization culture.
            if (IsLeftToRight)
            {
                t.Attributes.Add("dir", "ltr");
            }
            else
            {
                t.Attributes.Add("dir", "rtl");
            }

            t.AddCssClass("sequence-pager-table");
            // Tooltips are fetched by resource key on every render.
            imgNext.ToolTip = RsManager.GetString("NextPage");
            imgPrev.ToolTip = RsManager.GetString("PreviousPage");
            imgLast.ToolTip = RsManager.GetString("LastPage");
            imgFirst.ToolTip = RsManager.GetString("FirstPage");

            // Relies on the Enabled states set by Update, so disabled buttons receive no client
            // click script.
            RegisterClientSideEvents();
        }

        private void imgLast_Click(object sender, ImageClickEventArgs e)
        {

            // With no items or no page size the last index cannot be computed. LastPageClicked is
            // raised instead, and PageIndex is left unchanged.
            if (this.ItemCount == 0 || this.PageSize == 0)
            {
                if (this.LastPageClicked != null)
                    this.LastPageClicked(this, EventArgs.Empty);
                return;
            }

            // Computes the last zero-based index. With 25 items of 10, 25 % 10 = 5, so the index
            // is 25/10 = 2; with 30 items, 30 % 10 = 0, so the index is 30/10 - 1 = 2.
            if ((ItemCount % PageSize) > 0)
                PageIndex = (ItemCount / PageSize);
            else
                PageIndex = (ItemCount / PageSize) - 1;

            GridViewPageEventArgs x = new GridViewPageEventArgs(PageIndex);
            OnPageIndexChange(sender, x);
        }

        private void imgNext_Click(object sender, ImageClickEventArgs e)
        {
            // Moves one page forward from the stored index; Update disables this button on the
            // last page.
            PageIndex++;
            GridViewPageEventArgs x = new GridViewPageEventArgs(PageIndex);
            OnPageIndexChange(sender, x);
        }

        private void imgPrev_Click(object sender, ImageClickEventArgs e)
        {
            // Moves one page back; Update disables this button on page 0.
            PageIndex--;
            GridViewPageEventArgs x = new GridViewPageEventArgs(PageIndex);
            OnPageIndexChange(sender, x);
        }

        private void imgFirst_Click(object sender, ImageClickEventArgs e)
        {
            PageIndex = 0;
            GridViewPageEventArgs x = new GridViewPageEventArgs(PageIndex);
            OnPageIndexChange(sender, x);
        }

        /// <summary>
        /// Call this after setting ItemCount, PageSize and PageIndex on each request that shows the
        /// pager. It sets the button images, enabled states, CSS classes and the range label.
        /// </summary>
        public void Update()
        {
            EnsureChildControls();

            int pageCount = 0;
            // Page count rounds up: 25 items of 10 give 3 pages, and 30 items also give 3. With a
            // PageSize of 0 the count stays 0.
            if (PageSize != 0)
            {
                if ((ItemCount % PageSize) > 0)
                    pageCount = ItemCount / PageSize + 1;
                else
                    pageCount = ItemCount / PageSize;
            }

            // A middle page enables all four buttons; on an edge page each side is decided
            // separately below.
            if (PageIndex != 0 && PageIndex != pageCount - 1)
            {
                imgNext.ImageUrl = GetImageUrl("next", true);
                imgNext.AddCssClass("sequence-image");
                imgNext.Enabled = true;
                imgLast.ImageUrl = GetImageUrl("last", true);
                imgLast.AddCssClass("sequence-image");
                imgLast.Enabled = true;
                imgFirst.ImageUrl = GetImageUrl("first", true);
                imgFirst.AddCssClass("sequence-image");
                imgFirst.Enabled = true;
                imgPrev.ImageUrl = GetImageUrl("prev", true);
                imgPrev.AddCssClass("sequence-image");
                imgPrev.Enabled = true;
            }
            else
            {

                // Next and last are disabled on the final page or when there are no pages. For
                // example, index 2 of 3 pages disables them, and so does index 0 with 0 pages,
                // since 0 != -1 but pageCount is 0.
                imgNext.ImageUrl = GetImageUrl("next", (PageIndex != (pageCount - 1) && pageCount != 0));
                imgNext.Enabled = (PageIndex != (pageCount - 1) && pageCount != 0);
                imgNext.AddCssClass((PageIndex != (pageCount - 1) && pageCount != 0) ? "sequence-image" : "sequence-image-disabled");

                imgLast.ImageUrl = GetImageUrl("last", (PageIndex != (pageCount - 1) && pageCount != 0));
                imgLast.Enabled = (PageIndex != (pageCount - 1) && pageCount != 0);
                imgLast.AddCssClass((PageIndex != (pageCount - 1) && pageCount != 0) ? "sequence-image" : "sequence-image-disabled");

                // First and previous are disabled only on index 0.
                imgFirst.ImageUrl = GetImageUrl("first", (PageIndex != 0));
                imgFirst.Enabled = (PageIndex != 0);
                imgFirst.AddCssClass((PageIndex != 0) ? "sequence-image" : "sequence-image-disabled");

                imgPrev.ImageUrl = GetImageUrl("prev", (PageIndex != 0));
                imgPrev.Enabled = (PageIndex != 0);
                imgPrev.AddCssClass((PageIndex != 0) ? "sequence-image" : "sequence-image-disabled");
            }

            // Builds the item range. Index 2, size 10 and 25 items give start 20 and end min(30,
            // 25) = 25, shown as "21-25" followed by the localized "of" and "items" words.
            var startingItem = (PageIndex * PageSize);
            var endingItem = (startingItem + PageSize) < ItemCount ? startingItem + PageSize : ItemCount;

            if (ItemCount != 0)
            {
                pagerInfo.Text = (startingItem + 1).ToString() + "-" + endingItem.ToString() +
                                 " " + RsManager.GetString("of") + " " + ItemCount + " " + RsManager.GetString("items");
            }
            else
            {
                // With no items the label starts at 0 instead of showing a range.
                pagerInfo.Text = "0 " + RsManager.GetString("of") + " " + ItemCount + " " + RsManager.GetString("items");
            }
        }
        /// <summary>
        /// Returns the theme image for a button name, using the _d files for the disabled state. In
        /// right-to-left mode the first and last images swap, as do prev and next.
        /// </summary>
        protected virtual String GetImageUrl(string name, bool enabled)
        {
            string currentThemePath = PathUtil.ThemePath;

            if (!enabled)
            {
                switch (name)
                {
                    case "first":
                        return currentThemePath + (IsLeftToRight ? "/Flowtime/Images/pager/first_d.png" : "/Flowtime/Images/pager/last_d.png");

                    case "prev":
                        return currentThemePath + (IsLeftToRight ? "/Flowtime/Images/pager/prev_d.png" : "/Flowtime/Images/pager/next_d.png");

                    case "next":
                        return currentThemePath + (IsLeftToRight ? "/Flowtime/Images/pager/next_d.png" : "/Flowtime/Images/pager/prev_d.png");

                    case "last":
                        return currentThemePath + (IsLeftToRight ? "/Flowtime/Images/pager/last_d.png" : "/Flowtime/Images/pager/first_d.png");
                }
            }
            else
            {
                switch (name)
                {
                    case "first":
                        return currentThemePath + (IsLeftToRight ? "/Flowtime/Images/pager/first.png" : "/Flowtime/Images/pager/last.png");

                    case "prev":
                        return currentThemePath + (IsLeftToRight ? "/Flowtime/Images/pager/prev.png" : "/Flowtime/Images/pager/next.png");

                    case "next":
                        return currentThemePath + (IsLeftToRight ? "/Flowtime/Images/pager/next.png" : "/Flowtime/Images/pager/prev.png");

                    case "last":
                        return currentThemePath + (IsLeftToRight ? "/Flowtime/Images/pager/last.png" : "/Flowtime/Images/pager/first.png");
                }
            }

            // Reached only for names other than first, prev, next and last.
            return string.Empty;
        }

        /// <summary>
        /// Occurs before the control is going to raise OnPageIndexChanging event to enable the user to cancel the paging operation.
        /// </summary>
        public event EventHandler<GridViewPageEventArgs> OnPageIndexChanging;

        /// <summary>
        /// Occurs when user attempts to go to last page, 
        /// particularly when user tries to get last page
        /// In the event that the pagersize & Items is 0, 
        /// this event is triggered rather than 
        /// render an error or set the last page index to -1
        /// when doing the math.
        /// </summary>
        public event EventHandler LastPageClicked;
        /// <summary>
        /// PageIndex already holds the new value when this fires; without a subscriber, a click
        /// only changes the stored index.
        /// </summary>
        protected void OnPageIndexChange(object sender, GridViewPageEventArgs e)
        {
            if (OnPageIndexChanging != null)
            {
                OnPageIndexChanging(sender, e);
            }
        }

        #region Client Side support

        /// <summary>
        /// Kept in a field rather than in view state, so it is not restored on postback.
        /// CreateChildControls copies it to the info label.
        /// </summary>
        string cssClass = string.Empty;
        /// <summary>
        /// gets/sets CSS Class for the pager table
        /// </summary>
        public string CssClass
        {
            get { return cssClass; }
            set { cssClass = value; }
        }

        /// <summary>
        /// gets/sets OnClick client side event for the first page button
        /// </summary>
        public string FirstClientSideClick
        {
            get { return (string)ViewState["first_onclick"]; }
            set { ViewState["first_onclick"] = value; }
        }
        /// <summary>
        /// gets/sets OnClick client side event for the next page button
        /// </summary>
        public string NextClientSideClick
        {
            get { return (string)ViewState["next_onclick"]; }
            set { ViewState["next_onclick"] = value; }
        }
        /// <summary>
        /// gets/sets OnClick client side event for the previous page button
        /// </summary>
        public string PrevClientSideClick
        {
            get { return (string)ViewState["prev_onclick"]; }
            set { ViewState["prev_onclick"] = value; }
        }

        /// <summary>
        /// gets/sets OnClick client side event for the last page button
        /// </summary>
        public string LastClientSideClick
        {
            get { return (string)ViewState["last_onclick"]; }
            set { ViewState["last_onclick"] = value; }
        }

        /// <summary>
        /// A script is assigned only when its button is enabled and a script was set; an existing
        /// OnClientClick is never cleared.
        /// </summary>
        private void RegisterClientSideEvents()
        {
            //clientside onclick events
            if (this.imgFirst.Enabled && !string.IsNullOrEmpty(this.FirstClientSideClick))
            {
                this.imgFirst.OnClientClick = this.FirstClientSideClick;
            }
            if (this.imgNext.Enabled && !string.IsNullOrEmpty(this.NextClientSideClick))
            {
                this.imgNext.OnClientClick = this.NextClientSideClick;
            }
            if (this.imgPrev.Enabled && !string.IsNullOrEmpty(this.PrevClientSideClick))
            {
                this.imgPrev.OnClientClick = this.PrevClientSideClick;
            }
            if (this.imgLast.Enabled && !string.IsNullOrEmpty(this.LastClientSideClick))
            {
                this.imgLast.OnClientClick = this.LastClientSideClick;
            }
        } 
        #endregion
    }
}
