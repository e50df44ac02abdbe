/*
 * User control that shows the rows of one system table, picked by TableId, in an inner grid and
 * lets permitted users page through, click and delete rows. DataBind drives everything: it settles
 * the user's table permission, loads the view and data source definition, and sets the grid's
 * keys, title, column generator and data. It shows a message when nothing can be listed. The
 * permission it stores is read again by the row-bound handler, which runs while the grid binds;
 * the paging and delete handlers call DataBind again. TableId, IsReadOnly, ShowDeleteButton and
 * DeleteImageUrl live in view state; most other properties pass straight through to the inner
 * grid.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Studio.Resources;
using System.ComponentModel;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Studio.Controls
{
	using DataKey = System.Web.UI.WebControls.DataKey; // the grid view's row keys
    [Designer("System.Web.UI.Design.WebControls.GridViewDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public class SystemTableGridView : UserControl
    {
        /// <summary>
        /// Set only by DataBind and not kept in view state, so it means something only after
        /// DataBind has run in the current request.
        /// </summary>
        private TablePermissionAccess permission;

        protected Label lblTitle;
        protected TextBox txtSearchCrt;
        protected ImageButton ibtnSearch;
        /// <summary>
        /// This is the GridView subclass from this namespace, not the stock one, because types in
        /// the enclosing namespace take precedence over imported ones.
        /// </summary>
        protected GridView tableGrid;
        protected HtmlGenericControl noItemsDiv;
        protected Label lblNoItems;
        protected HtmlInputButton btnAdd;
        protected HtmlInputButton btnClose;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Writes a script block that defines the client variable tableId. Response.Write
            // during load sends it ahead of the page's rendered markup, and it is written on every
            // request, postbacks included.
            StringBuilder sb = new StringBuilder();
            sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
            sb.AppendFormat("var tableId = \"{0}\";\n", TableId);
            sb.Append("//-->\n</script>\n");
            Response.Write(sb.ToString());

        }

        public new AdministrationPage Page
        {
            // The cast throws InvalidCastException when the control is hosted on a page that isn't
            // an AdministrationPage. DataBind depends on that page's services and current user.
            get { return ((AdministrationPage)base.Page); }
        }

        [PersistenceMode(PersistenceMode.Attribute)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DefaultValue("")]
        [Category("Data")]
        public Guid TableId
        {
            get
            {
                // Guid.Empty until a value has been stored.
                Guid val = Guid.Empty;

                if (ViewState["tableId"] != null)
                {
                    val = (Guid)ViewState["tableId"];
                }

                return val;
            }
            set
            {
                ViewState["tableId"] = value;
            }
        }

        [PersistenceMode(PersistenceMode.Attribute)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DefaultValue(true)]
        [Category("Behavior")]
        public bool IsReadOnly
        {
            get
            {
                // Defaults to true, so the grid stays read-only unless markup or code sets false.
                bool val = true;

                if (ViewState["isReadOnly"] != null)
                {
                    val = (bool)ViewState["isReadOnly"];
                }

                return val;
            }
            set
            {
                ViewState["isReadOnly"] = value;
            }
        }

        [
        PersistenceMode(PersistenceMode.Attribute),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        DefaultValue(true),
        Category("Behavior"),
        NotifyParentProperty(true)]
        public bool Enabled
        {
            // Kept in the inner grid's own state, as are the other pass-through properties below.
            get { return tableGrid.Enabled; }
            set { tableGrid.Enabled = value; }
        }

        [
        PersistenceMode(PersistenceMode.Attribute),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        DefaultValue(typeof(Unit), ""),
        Category("Layout"),
        NotifyParentProperty(true)]
        public new Unit Height
        {
            get { return tableGrid.Height; }
            set { tableGrid.Height = value; }
        }

        [
        PersistenceMode(PersistenceMode.Attribute),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        DefaultValue(typeof(Unit), ""),
        Category("Layout"),
        NotifyParentProperty(true)]
        public new Unit Width
        {
            get { return tableGrid.Width; }
            set { tableGrid.Width = value; }
        }

        [
        PersistenceMode(PersistenceMode.InnerProperty),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        DefaultValue(""),
        Category("Styles"),
        NotifyParentProperty(true)
        ]
        public TableItemStyle HeaderStyle
        {
            get { return tableGrid.HeaderStyle; }
            // The grid's style objects can't be replaced, so the given style's settings are copied
            // into the existing one. The same holds for the style setters that follow.
            set { tableGrid.HeaderStyle.CopyFrom(value); }
        }

        [
        PersistenceMode(PersistenceMode.InnerProperty),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        DefaultValue(""),
        Category("Styles"),
        NotifyParentProperty(true)
        ]
        public TableItemStyle RowStyle
        {
            get { return tableGrid.RowStyle; }
            set { tableGrid.RowStyle.CopyFrom(value); }
        }

        [
        PersistenceMode(PersistenceMode.InnerProperty),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        DefaultValue(""),
        Category("Styles"),
        NotifyParentProperty(true)
        ]
        public TableItemStyle FooterStyle
        {
            get { return tableGrid.FooterStyle; }
            set { tableGrid.FooterStyle.CopyFrom(value); }
        }

        [
        PersistenceMode(PersistenceMode.InnerProperty),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        DefaultValue(""),
        Category("Styles"),
        NotifyParentProperty(true)
        ]
        public TableItemStyle PagerStyle
        {
            get { return tableGrid.PagerStyle; }
            set { tableGrid.PagerStyle.CopyFrom(value); }
        }

        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Category("Styles")
        ]
        public CssStyleCollection GridStyle
        {
            get { return tableGrid.Style; }
        }

        [
        PersistenceMode(PersistenceMode.Attribute),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        CssClassProperty,
        DefaultValue(""),
        Category("Styles")
        ]
        public string GridCssClass
        {
            get { return tableGrid.CssClass; }
            set { tableGrid.CssClass = value; }
        }

        [
        PersistenceMode(PersistenceMode.Attribute),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        NotifyParentProperty(true)
        ]
        public FontInfo GridFont
        {
            get { return tableGrid.Font; }
        }

        [
        PersistenceMode(PersistenceMode.InnerProperty),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        DefaultValue(""),
        Category("Paging"),
        NotifyParentProperty(true)
        ]
        public PagerSettings PagerSettings
        {
            get { return tableGrid.PagerSettings; }
            set
            {
                // The grid's PagerSettings object can't be replaced, so each setting is copied one
                // by one. DataBind later overrides Visible, depending on whether the page has
                // rows.
                tableGrid.PagerSettings.FirstPageImageUrl = value.FirstPageImageUrl;
                tableGrid.PagerSettings.FirstPageText = value.FirstPageText;
                tableGrid.PagerSettings.LastPageImageUrl = value.LastPageImageUrl;
                tableGrid.PagerSettings.LastPageText = value.LastPageText;
                tableGrid.PagerSettings.Mode = value.Mode;
                tableGrid.PagerSettings.NextPageImageUrl = value.NextPageImageUrl;
                tableGrid.PagerSettings.NextPageText = value.NextPageText;
                tableGrid.PagerSettings.PageButtonCount = value.PageButtonCount;
                tableGrid.PagerSettings.Position = value.Position;
                tableGrid.PagerSettings.PreviousPageImageUrl = value.PreviousPageImageUrl;
                tableGrid.PagerSettings.PreviousPageText = value.PreviousPageText;
                tableGrid.PagerSettings.Visible = value.Visible;
            }
        }

        [
        PersistenceMode(PersistenceMode.Attribute),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public string DeleteImageUrl
        {
            // Null until set; SystemTableGridColumnGenerator reads it for the delete column's
            // image.
            get { return (string)ViewState["deleteImageUrl"]; }
            set { ViewState["deleteImageUrl"] = value; }
        }

        [
        PersistenceMode(PersistenceMode.Attribute),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        DefaultValue(10),
        Category("Paging"),
        NotifyParentProperty(true)]
        public int PageSize
        {
            get { return tableGrid.PageSize; }
            set { tableGrid.PageSize = value; }
        }

        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Category("Paging"),
        Browsable(true),
        DefaultValue(0)]
        public int PageIndex
        {
            get { return tableGrid.PageIndex; }
            set { tableGrid.PageIndex = value; }
        }

        [
        PersistenceMode(PersistenceMode.Attribute),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Category("Appearance"),
        Browsable(true),
        DefaultValue(GridLines.None)]
        public GridLines GridLines
        {
            get { return tableGrid.GridLines; }
            set { tableGrid.GridLines = value; }
        }


        [
        PersistenceMode(PersistenceMode.Attribute),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        DefaultValue(-1),
        Category("Layout")]
        public int GridCellPadding
        {
            get { return tableGrid.CellPadding; }
            set { tableGrid.CellPadding = value; }
        }


        [
        PersistenceMode(PersistenceMode.Attribute),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        DefaultValue(0),
        Category("Layout")]
        public int GridCellSpacing
        {
            get { return tableGrid.CellSpacing; }
            set { tableGrid.CellSpacing = value; }
        }


        [
        PersistenceMode(PersistenceMode.Attribute),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public BorderStyle GridBorderStyle
        {
            get { return tableGrid.BorderStyle; }
            set { tableGrid.BorderStyle = value; }
        }

        [
        PersistenceMode(PersistenceMode.Attribute),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        DefaultValue(typeof(Unit), "")
        ]
        public Unit GridBorderWidth
        {
            get { return tableGrid.BorderWidth; }
            set { tableGrid.BorderWidth = value; }
        }

        [
        PersistenceMode(PersistenceMode.Attribute),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        DefaultValue(typeof(System.Drawing.Color), ""),
        TypeConverter(typeof(WebColorConverter)),
        ]
        public System.Drawing.Color GridBorderColor
        {
            get { return tableGrid.BorderColor; }
            set { tableGrid.BorderColor = value; }
        }

        [
        PersistenceMode(PersistenceMode.Attribute),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        DefaultValue(false),
        Category("Behavior"),
        Browsable(true)
        ]
        public bool ShowDeleteButton
        {
            get
            {
                // False until set; SystemTableGridColumnGenerator reads it through the grid's
                // Parent to decide whether to add a delete column.
                bool val = false;

                if (ViewState["showDeleteButton"] != null)
                {
                    val = (bool)ViewState["showDeleteButton"];
                }

                return val;
            }
            set
            {
                ViewState["showDeleteButton"] = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GridViewRowCollection Rows
        {
            get { return tableGrid.Rows; }
        }

        public override void DataBind()
        {
            // Loaded before the permission check, so the view definition is fetched even when the
            // user turns out to have no access.
            ISystemDefinitionView view = Page.DefinitionService.DataManager.GetSystemDefinitionView(TableId);

            // Cleared first so a value from an earlier call in this request never carries over.
            this.permission = 0;
            // Administrators and developers get Write on every table without a permission lookup.
            if (Page.CurrentUser.IsAdministrator || Page.CurrentUser.IsDeveloper)
            {
                this.permission = TablePermissionAccess.Write;
            }
            else
            {
                this.permission = Page.AuthorizationService.GetTablePermission(Page.CurrentUser.UserId, TableId);
            }
            if (this.permission != TablePermissionAccess.None)
            {
                //When the user has only Read permission it behaves as it was in Read-Only, Otherwize, the behaviour is decided by the IsReadOnly property.
                bool isReadOnlyMode = this.IsReadOnly;
                if (this.permission == TablePermissionAccess.Read)
                    isReadOnlyMode = true;

                // The cast throws InvalidCastException if the table's data source definition is of
                // another type.
                DbSystemTableDataSourceDefinition dataSource = (DbSystemTableDataSourceDefinition)Page.DefinitionService.DataManager.GetDataSourceDefinition(TableId);
                DataView view2 = view.GetView(Page.DefinitionService.DataManager, TableId);

                // The key fields let DataKeys supply each row's key to the row-bound and delete
                // handlers.
                tableGrid.DataKeyNames = dataSource.KeyFields;

                LoadTitle(isReadOnlyMode, dataSource.TableName);

                // The generator gets every column of the underlying table plus the effective
                // read-only mode, which decides whether a delete column is added.
                tableGrid.ColumnsGenerator = new SystemTableGridColumnGenerator(view2.Table.Columns, isReadOnlyMode);
                tableGrid.DataSource = view2;
                // Only the grid is bound, since base.DataBind isn't called. tableGrid_RowDataBound
                // runs for each row during this call and reads the permission set above.
                tableGrid.DataBind();

                // Rows holds only the data rows of the current page, not header or padding rows.
                // An empty page therefore shows the no-items message and hides the pager.
                if (tableGrid.Rows.Count == 0)
                {
                    noItemsDiv.Style["display"] = "block";
                    lblNoItems.Text = RsText.NoItemsInView;
                    lblNoItems.Visible = true;
                    tableGrid.PagerSettings.Visible = false;
                }
                else
                {
                    noItemsDiv.Style["display"] = "none";
                    tableGrid.PagerSettings.Visible = true;
                }
            }
            else
            {
                // Without permission the grid is never bound; only the no-permission text is
                // placed in the no-items area.
                noItemsDiv.Style["display"] = "block";
                lblNoItems.Text = RsText.NoPermissionForTable;
            }
        }

        protected void tableGrid_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // These steps run for every row type, header and pager rows included.
            e.Row.Cells[0].Style["border-left"] = "0px solid black";
            e.Row.Cells[e.Row.Cells.Count - 1].Style["border-left"] = "0px solid black";
            e.Row.Cells[e.Row.Cells.Count - 1].Style["border-right"] = "0px solid black";

            // A row can have a single cell, such as the pager row. Then first and last are the
            // same cell, and index 1 doesn't exist.
            if (e.Row.Cells.Count > 1)
            {
                e.Row.Cells[1].Style["border-left"] = "0px solid black";
                e.Row.Cells[1].Style["border-right"] = "0px solid black";
            }

            switch (e.Row.RowType)
            {
                case DataControlRowType.DataRow:

                    System.Data.DataRowView row = (System.Data.DataRowView)e.Row.DataItem;
                    e.Row.Attributes.Add("style", "word-break:break-all;word-wrap:break-word;");
                    e.Row.Attributes["onmouseout"] = "this.style.backgroundColor=\"#ffffff\"";

                    //When the user has only Read permission it behaves as it was in Read-Only, Otherwize, the behaviour is decided by the IsReadOnly property.
                    bool isReadOnlyMode = this.IsReadOnly;
                    if (this.permission == TablePermissionAccess.Read)
                        isReadOnlyMode = true;
                    if (isReadOnlyMode)
                    {
                        e.Row.Attributes["onmouseover"] = "this.style.backgroundColor=\"lightgrey\";";
                    }
                    else
                    {
                        e.Row.Attributes["onmouseover"] = "this.style.backgroundColor=\"lightgrey\";this.style.cursor=\"hand\";";
                        // Only editable rows are clickable. The click passes the row's first key
                        // value to the page's client function tableGrid_onrowclick.
                        e.Row.Attributes["onclick"] = string.Format("tableGrid_onrowclick(\"{0}\")", tableGrid.DataKeys[e.Row.RowIndex].Value);
                    }
                    // DataKeys is indexed by RowIndex, the row's position on the current page, so
                    // each row element's id is its own key value.
                    e.Row.Attributes["id"] = tableGrid.DataKeys[e.Row.RowIndex].Value.ToString();
                    break;
            }

            foreach (TableCell cell in e.Row.Cells)
            {
                cell.Attributes.Add("style", ";min-width:120px;");
            }

        }

        protected void tableGrid_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // GridView throws when paging is requested with a DataSource and no handler for this
            // event. The new index is applied here, and the grid is rebound to show that page.
            tableGrid.PageIndex = e.NewPageIndex;
            DataBind();
        }

        protected void tableGrid_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            DataKey key = tableGrid.DataKeys[e.RowIndex];
            // The row's first key field is used, and its value must be a Guid for this cast.
            Guid id = (Guid)key.Value;

            // Rebinding after the delete makes the grid show the table without the removed row.
            Page.AdministrationService.DeleteSystemDefinition(id, TableId);
            DataBind();
        }

        protected void ibtnSearch_Click(object sender, ImageClickEventArgs e)
        {
        }

        #region Private Members

        private void LoadTitle(Boolean isReadOnly, String tableName)
        {
            // Read-only mode hides the add button.
            if (isReadOnly)
            {
                btnAdd.Visible = false;
            }
            tableGrid.Attributes["dir"] = GlobalizationInfo.Current.IsRightToLeft ? "rtl" : "ltr";

            // ResourceManager.GetString returns null when no resource carries the table's name,
            // which leaves the title empty.
            lblTitle.Text = RsTableNames.ResourceManager.GetString(tableName);
            btnAdd.Value = RsButtons.Add;
            btnClose.Value = RsButtons.Close;
        }
        #endregion
    }
}
