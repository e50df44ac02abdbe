/*
 * Declares a view that exposes the ApplicationWindow it is shown in.
 */
namespace SelleZo.Sequence.Design.Web
{
    using SelleZo.Sequence.Design.Web.UI.Shell;

    public interface IComponentWindowView
    {
        // Properties
        ApplicationWindow Window { get; }
    }
}
