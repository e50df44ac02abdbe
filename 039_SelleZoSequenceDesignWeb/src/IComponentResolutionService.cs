/*
 * Declares a service that finds a component from its host and parent.
 */
namespace SelleZo.Sequence.Design.Web
{
    public interface IComponentResolutionService
    {
        string BaseQuery { get; }

        object GetComponent(IComponentDesignerHost host, object parent);
    }
}
