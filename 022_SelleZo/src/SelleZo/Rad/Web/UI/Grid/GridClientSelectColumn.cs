namespace SelleZo.Rad.Web.UI
{
    using System.Web.UI.WebControls;

    /// <summary>
    /// A column of check boxes that select rows in the browser: one in each data row (checked when the row is
    /// selected) and one in the header that checks them all.
    /// </summary>
    public class GridClientSelectColumn : GridColumn
    {
        public override void InitializeCell(TableCell cell, int columnIndex, GridItem inItem)
        {
            base.InitializeCell(cell, columnIndex, inItem);
            if (inItem is GridHeaderItem)
            {
                cell.Text = string.Empty;
                var all = new CheckBox { ID = UniqueName + "SelectCheckBox" };
                all.InputAttributes["onclick"] = "var t=this.parentNode;while(t&&t.tagName!='TABLE'){t=t.parentNode;}if(t){var c=t.getElementsByTagName('input');for(var i=0;i<c.length;i++){if(c[i].type=='checkbox'&&c[i]!=this){c[i].checked=this.checked;}}}";
                cell.Controls.Add(all);
            }
            else if (inItem is GridDataItem)
            {
                cell.Controls.Add(new CheckBox { ID = UniqueName + "SelectCheckBox", Checked = inItem.Selected });
            }
        }
    }
}
