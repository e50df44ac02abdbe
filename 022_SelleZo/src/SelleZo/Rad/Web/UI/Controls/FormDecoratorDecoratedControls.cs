namespace SelleZo.Rad.Web.UI
{
    /// <summary>The kinds of page elements a form decorator styles.</summary>
    public enum FormDecoratorDecoratedControls
    {
    }
}
