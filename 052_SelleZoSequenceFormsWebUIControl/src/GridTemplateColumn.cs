namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    // The forms grid's template column, as its other columns (GridColumns.cs), used by
    // 039's roles-in-group page.

    public class GridTemplateColumn : SelleZo.Rad.Web.UI.GridTemplateColumn
    {
    }
}
