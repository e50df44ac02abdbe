/*
 * Declares a web designer for a method proxy factory provider that creates its list editor from a
 * service provider.
 */
namespace SelleZo.Sequence.Design.Web.UI.Dynamic
{
    using System;

    public interface IMethodProxyFactoryProviderWebDesigner
    {
        IDynamicProxyFactoryListEditor CreateListControl(IServiceProvider serviceProvider);
        string DisplayName { get; }
        string ProviderName { get; }
    }
}
