/*
 * Declares a view that can write its edited values into a component.
 */
namespace SelleZo.Sequence.Design.Web
{
    public interface IComponentDesignerView
    {
        void SaveTo(object component);
    }
}
