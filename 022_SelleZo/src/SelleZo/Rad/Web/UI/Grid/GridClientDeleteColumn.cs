namespace SelleZo.Rad.Web.UI
{
    using System.Web.UI.WebControls;

    /// <summary>
    /// A column of delete buttons that take their row out of the table in the browser, without a
    /// post back (the button's Text, "Delete" by default; ConfirmText asks first).
    /// </summary>
    public class GridClientDeleteColumn : GridButtonColumn
    {
        public GridClientDeleteColumn()
        {
            CommandName = "Delete";
            Text = "Delete";
        }

        public override void InitializeCell(TableCell cell, int columnIndex, GridItem inItem)
        {
            base.InitializeCell(cell, columnIndex, inItem);
            if (inItem is GridDataItem)
            {
                cell.Controls.Clear();
                var link = new HyperLink { ID = UniqueName + "DeleteLink", Text = Text, NavigateUrl = "javascript:void(0)" };
                string remove = "var r=this.parentNode;while(r&&r.tagName!='TR'){r=r.parentNode;}if(r){r.parentNode.removeChild(r);}return false;";
                link.Attributes["onclick"] = string.IsNullOrEmpty(ConfirmText)
                    ? remove
                    : "if(!confirm(" + System.Web.HttpUtility.JavaScriptStringEncode(ConfirmText, true) + ")){return false;}" + remove;
                cell.Controls.Add(link);
            }
        }
    }

    /// <summary>A narrow column at the start of each row that marks it (the handle rows are resized by).</summary>
    public class GridRowIndicatorColumn : GridColumn
    {
        public override void InitializeCell(TableCell cell, int columnIndex, GridItem inItem)
        {
            base.InitializeCell(cell, columnIndex, inItem);
            cell.CssClass = "rgRowIndicator";
            if (inItem is GridHeaderItem)
            {
                cell.Text = "&nbsp;";
            }
        }
    }
}
