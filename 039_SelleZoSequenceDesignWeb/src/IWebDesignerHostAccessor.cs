/*
 * Declares an internal hook through which a ComponentDesignerHost is given to an object.
 */
namespace SelleZo.Sequence.Design.Web
{
    internal interface IWebDesignerHostAccessor
    {
        // Methods
        void SetHost(ComponentDesignerHost host);
    }
}
