/*
 * The service returns a component for a provider and a parent, and its factory tries to build one
 * from query values.
 */
using System;
using System.Collections.Specialized;

namespace SelleZo.Sequence.Client.Web
{
    public interface IComponentResolutionService
    {
        string BaseQuery { get; }

        object GetComponent(IServiceProvider provider, object parent);
    }

    public interface IComponentResolutionServiceFactory
    {
        bool TryCreate(NameValueCollection query, out IComponentResolutionService service);
    }
}
