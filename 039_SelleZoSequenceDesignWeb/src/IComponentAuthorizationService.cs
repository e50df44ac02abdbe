/*
 * Declares checks that answer whether a component may be read or written under a given designer
 * host.
 */
namespace SelleZo.Sequence.Design.Web
{
    public interface IComponentAuthorizationService
    {
        bool CheckReadAccess(object component, ComponentDesignerHost host);
        bool CheckWriteAccess(object component, ComponentDesignerHost host);
    }
}
