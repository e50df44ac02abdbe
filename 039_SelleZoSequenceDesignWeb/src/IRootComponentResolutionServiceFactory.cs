/*
 * Declares a factory that may build a root-component resolution service from a host and query
 * values, using the try-pattern.
 */
namespace SelleZo.Sequence.Design.Web
{
    using System.Collections.Specialized;

    public interface IRootComponentResolutionServiceFactory
    {
        bool TryCreate(IComponentDesignerHost host, NameValueCollection query, out IRootComponentResolutionService service);
    }
}
