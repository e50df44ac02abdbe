/*
 * Declares a component page that exposes its designer host, its designer view and the window type
 * it is shown in.
 */
namespace SelleZo.Sequence.Design.Web.UI
{
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Design.Web;

    public interface IComponentPage
    {
        // Properties
        ComponentDesignerHost Host { get; }
        IComponentDesignerView View { get; }
        WebDesignerWindowType WindowType { get; }
    }
}
