namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// A button of a toolbar (a plain button or a button of a drop-down or split button); the
    /// toolbar's designer gives such items a template.
    /// </summary>
    public interface IRadToolBarButton
    {
    }
}
