/*
 * Keeps the list of dashboard items chosen for export in the control's view state, shows it in
 * gvItems, and lets the user delete rows, sort by column and request more items. The collection is
 * created in OnLoad on the first request and survives later postbacks through view state. The host
 * page adds to it directly and then calls BindGridView. Sorting is lazy: the collection's
 * ItemAdded event or a header click sets sortDataSource, and BindGridView sorts only when that
 * flag is set, using the order and direction also kept in view state. Each comparer breaks ties on
 * the two remaining text fields.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Deployment.Dashboard;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public partial class DashboardExportGrid : SequenceUserControl
    {
        #region Public Events

        /// <summary>
        /// Raised when the add link is clicked. The export page handles it by switching to the item
        /// picker page.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("OnAddItem")]
        public event EventHandler<EventArgs> AddItem;

        #endregion

        #region Properties

        /// <summary>
        /// Read-only. It is null until OnLoad has created the collection on the first request, so
        /// it must not be used earlier in the life cycle.
        /// </summary>
        public DashboardDeploymentItemCollection DataSource
        {
            get { return (DashboardDeploymentItemCollection)ViewState["dataSource"]; }
        }

        /// <summary>
        /// The first read stores Type as the default, so view state holds a value from then on.
        /// </summary>
        private SortOrder SortOrder
        {
            get
            {
                if (ViewState["sortOrder"] == null)
                    ViewState["sortOrder"] = SortOrder.Type;

                return (SortOrder)ViewState["sortOrder"];
            }

            set
            {
                ViewState["sortOrder"] = value;
            }
        }

        /// <summary>
        /// The first read stores Ascending as the default, in the same way as SortOrder.
        /// </summary>
        private SortDirection SortDirection
        {
            get
            {
                if (ViewState["sortDirection"] == null)
                    ViewState["sortDirection"] = SortDirection.Ascending;
                return (SortDirection)ViewState["sortDirection"];
            }

            set
            {
                ViewState["sortDirection"] = value;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only the first request binds here. Later postbacks rebind only when a handler calls
            // BindGridView.
            if (!IsPostBack)
                BindGridView();
        }

        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad raises the Load event, so Page_Load runs before the collection below is
            // created. On the first request it therefore binds while DataSource is still null.
            base.OnLoad(e);

            DashboardDeploymentItemCollection dataSource = null;

            // The collection is created once and kept in view state, so it must be serializable
            // for view state to persist it.
            if (ViewState["dataSource"] == null)
            {
                dataSource = new DashboardDeploymentItemCollection();
                ViewState["dataSource"] = dataSource;
            }
            else
            {
                dataSource = (DashboardDeploymentItemCollection)ViewState["dataSource"];
            }

            // Re-attached on every load because the handler belongs to the control instance of the
            // current request.
            dataSource.ItemAdded += new EventHandler<EventArgs>(dataSource_ItemAdded);
        }

        /// <summary>
        /// Adds the two grid stylesheet links to the page header on each request. Their paths are
        /// relative to the page's URL.
        /// </summary>
        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);

            HtmlLink css = new HtmlLink();

            css.Href = "../Resources/Styles/GridView/GridViewAccessibleHeader.css";
            css.Attributes["rel"] = "stylesheet";
            css.Attributes["type"] = "text/css";

            Page.Header.Controls.Add(css);

            css = new HtmlLink();
            css.Href = "../Resources/Styles/GridView/GridView.css";
            css.Attributes["rel"] = "stylesheet";
            css.Attributes["type"] = "text/css";

            Page.Header.Controls.Add(css);
        }

        /// <summary>
        /// A per-request field that is not stored in view state, so a pending re-sort only happens
        /// if BindGridView runs in the same request that set it.
        /// </summary>
        bool sortDataSource = false;
        protected void dataSource_ItemAdded(object sender, EventArgs e)
        {
            sortDataSource = true;
        }

        /// <summary>
        /// Fills each data row. Type, name and description are HTML-encoded for the labels, and the
        /// raw name and description go into the tooltips.
        /// </summary>
        protected void gvItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DashboardDeploymentItem item = (DashboardDeploymentItem)e.Row.DataItem;

                Label lblType = e.Row.FindControl<Label>("lblType");
                Label lblName = e.Row.FindControl<Label>("lblName");
                Label lblDescription = e.Row.FindControl<Label>("lblDescription");
                ImageButton ibtnDeleteButton = e.Row.FindControl<ImageButton>("ibtnDeleteButton");

                lblType.Text = AntiXss.HtmlEncode(item.Type);
                lblName.Text = AntiXss.HtmlEncode(item.Name);
                lblDescription.Text = AntiXss.HtmlEncode(item.Description);

                // The row index becomes the delete argument. It matches the item's position in
                // DataSource only while rows are bound in collection order, and gvItems_RowCommand
                // relies on that.
                ibtnDeleteButton.CommandArgument = e.Row.RowIndex.ToString();

                lblName.ToolTip = item.Name;
                lblDescription.ToolTip = item.Description;

            }

        }

        /// <summary>
        /// Example: argument "2" removes the third item and rebinds. An argument that does not
        /// parse as an integer is ignored.
        /// </summary>
        protected void gvItems_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "DeleteItem")
            {
                int idx = -1;

                if (int.TryParse(e.CommandArgument.ToString(), out idx))
                {
                    DataSource.RemoveAt(idx);
                    BindGridView();
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="AddItem"/> event
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnAddItem(object sender, EventArgs e)
        {
            // Raises the event only when someone has subscribed, so an unhandled click does
            // nothing.
            if (AddItem != null)
                AddItem(sender, e);
        }

        protected void lbtnAddItem_Click(object sender, EventArgs e)
        {
            OnAddItem(sender, e);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clears the flag before sorting, sorts if needed, then binds gvItems directly to the
        /// view-state collection.
        /// </summary>
        public void BindGridView()
        {
            if (sortDataSource)
            {
                sortDataSource = false;
                SortDataSource();
            }
            gvItems.DataSource = DataSource;
            gvItems.DataBind();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A SortOrder value outside the three cases leaves the collection in its current order.
        /// </summary>
        private void SortDataSource()
        {
            switch (SortOrder)
            {
                case SortOrder.Type:
                    DataSource.Sort(SortByType);
                    break;

                case SortOrder.Name:
                    DataSource.Sort(SortByName);
                    break;

                case SortOrder.Description:
                    DataSource.Sort(SortByDescription);
                    break;
            }
        }

        /// <summary>
        /// Example: with a descending sort, items (Chart, "A") and (Chart, "B") have equal types,
        /// so the reversed name comparison puts "B" first. string.Compare is culture-sensitive and
        /// ranks null before any string.
        /// </summary>
        private int SortByType(DashboardDeploymentItem x, DashboardDeploymentItem y)
        {
            int result = 0;

            if (SortDirection == SortDirection.Ascending)
                result = string.Compare(x.Type, y.Type);
            else
                result = string.Compare(y.Type, x.Type);

            if (result == 0)
            {
                if (SortDirection == SortDirection.Ascending)
                    result = string.Compare(x.Name, y.Name);
                else
                    result = string.Compare(y.Name, x.Name);
            }

            if (result == 0)
            {
                if (SortDirection == SortDirection.Ascending)
                    result = string.Compare(x.Description, y.Description);
                else
                    result = string.Compare(y.Description, x.Description);
            }

            return result;
        }

        /// <summary>
        /// Ranks by name first, then type, then description, reversing each comparison for a
        /// descending sort.
        /// </summary>
        private int SortByName(DashboardDeploymentItem x, DashboardDeploymentItem y)
        {
            int result = 0;

            if (SortDirection == SortDirection.Ascending)
                result = string.Compare(x.Name, y.Name);
            else
                result = string.Compare(y.Name, x.Name);

            if (result == 0)
            {
                if (SortDirection == SortDirection.Ascending)
                    result = string.Compare(x.Type, y.Type);
                else
                    result = string.Compare(y.Type, x.Type);
            }

            if (result == 0)
            { 
                if (SortDirection == SortDirection.Ascending)
                    result = string.Compare(x.Description, y.Description);
                else
                    result = string.Compare(y.Description, x.Description);
            }

            return result;
        }

        /// <summary>
        /// Ranks by description first, then type, then name, with the same direction handling as
        /// the other comparers.
        /// </summary>
        private int SortByDescription(DashboardDeploymentItem x, DashboardDeploymentItem y)
        {
            int result = 0;

            if (SortDirection == SortDirection.Ascending)
                result = string.Compare(x.Description, y.Description);
            else
                result = string.Compare(y.Description, x.Description);

            if (result == 0)
            {
                if (SortDirection == SortDirection.Ascending)
                    result = string.Compare(x.Type, y.Type);
                else
                    result = string.Compare(y.Type, x.Type);
            }

            if (result == 0)
            {
                if (SortDirection == SortDirection.Ascending)
                    result = string.Compare(x.Name, y.Name);
                else
                    result = string.Compare(y.Name, x.Name);
            }

            return result;

        }

        /// <summary>
        /// The sort expression must be the exact name of a SortOrder member, otherwise Enum.Parse
        /// throws. Example: while sorted by Name ascending, clicking Name gives descending;
        /// clicking Type then gives Type ascending.
        /// </summary>
        protected void gvItems_Sorting(object sender, GridViewSortEventArgs e)
        {
            SortOrder sortOrder = (SortOrder)Enum.Parse(typeof(SortOrder), e.SortExpression);

            if (SortOrder == sortOrder)
            {
                e.SortDirection = SortDirection == SortDirection.Ascending ? SortDirection.Descending : SortDirection.Ascending;
                SortDirection = e.SortDirection;
            }
            else
            {
                SortOrder = sortOrder;
                SortDirection = SortDirection.Ascending;
                // The comparers read the stored SortDirection, not e.SortDirection.
                e.SortDirection = SortDirection.Descending;
            }
            SortOrder = sortOrder;
            // Forces BindGridView to re-sort even when no items were added.
            sortDataSource = true;
            BindGridView();
        }

        #endregion
    }
}
