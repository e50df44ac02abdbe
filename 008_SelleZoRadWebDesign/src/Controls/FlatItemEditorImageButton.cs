namespace SelleZo.Rad.Web.Design
{
    /// <summary>The image button of the flat item editors and the grid and list view dialogs.</summary>
    public class FlatItemEditorImageButton : RadImageButton
    {
    }
}
