namespace SelleZo.Rad.Web.UI
{
    /// <summary>A grid column whose value is HTML, edited with an editor.</summary>
    public class GridHTMLEditorColumn : GridBoundColumn
    {
    }
}
