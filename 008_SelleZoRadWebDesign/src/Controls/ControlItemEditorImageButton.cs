namespace SelleZo.Rad.Web.Design
{
    /// <summary>The image button of the item editors (context menu targets).</summary>
    public class ControlItemEditorImageButton : RadImageButton
    {
    }
}
