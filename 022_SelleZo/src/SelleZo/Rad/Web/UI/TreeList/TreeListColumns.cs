using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    // The tree list's other column kinds, which the designer's column editor offers. The bound
    // kinds show their field's value as the bound column does; the others show their control.

    /// <summary>A column of a yes/no field.</summary>
    public class TreeListCheckBoxColumn : TreeListBoundColumn
    {
    }

    /// <summary>A column of a date field.</summary>
    public class TreeListDateTimeColumn : TreeListBoundColumn
    {
    }

    /// <summary>A column of a number field.</summary>
    public class TreeListNumericColumn : TreeListBoundColumn
    {
    }

    /// <summary>A column of a value calculated from the record's fields.</summary>
    public class TreeListCalculatedColumn : TreeListBoundColumn
    {
    }

    /// <summary>A column of buttons posting their command.</summary>
    public class TreeListButtonColumn : TreeListColumn
    {
        public string Text { get; set; }

        public string CommandName { get; set; }

        public override void InitializeCell(TableCell cell, TreeListDataItem item)
        {
            cell.Controls.Add(new LinkButton { Text = Text, CommandName = CommandName });
        }
    }

    /// <summary>A column of links.</summary>
    public class TreeListHyperLinkColumn : TreeListColumn
    {
        public string Text { get; set; }

        public string NavigateUrl { get; set; }

        public override void InitializeCell(TableCell cell, TreeListDataItem item)
        {
            cell.Controls.Add(new HyperLink { Text = Text, NavigateUrl = NavigateUrl });
        }
    }

    /// <summary>A column of images.</summary>
    public class TreeListImageColumn : TreeListColumn
    {
        public string ImageUrl { get; set; }

        public override void InitializeCell(TableCell cell, TreeListDataItem item)
        {
            cell.Controls.Add(new Image { ImageUrl = ImageUrl });
        }
    }
}
