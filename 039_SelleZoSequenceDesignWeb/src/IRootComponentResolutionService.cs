/*
 * Declares a service that finds the root component for a designer host.
 */
namespace SelleZo.Sequence.Design.Web
{
    public interface IRootComponentResolutionService
    {
        string BaseQuery { get; }

        object GetRootComponent(IComponentDesignerHost host);
    }
}
