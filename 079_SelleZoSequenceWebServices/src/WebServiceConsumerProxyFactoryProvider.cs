/*
 * Proxy factory provider exposed under the name WebServiceConsumerProvider. It resolves a consumer
 * definition by factory name and hands it to a WebServiceConsumerProxyFactoryBuilder. It then
 * wraps the built assembly in a WebServiceConsumerProxyFactory whose type resolver searches that
 * assembly.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Services;
using SelleZo.Sequence.Web.Services.Utility;

namespace SelleZo.Sequence.Web.Services
{
  [Designer("SelleZo.Sequence.Design.Web.UI.Web.Services.MethodProxyFactoryProviderWebDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
    "SelleZo.Sequence.Design.Web.UI.Dynamic.IMethodProxyFactoryProviderWebDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
  public class WebServiceConsumerProxyFactoryProvider : WebServiceProxyFactoryProvider 
  {
    #region Constants

    public const string ProviderName = "WebServiceConsumerProvider";

    #endregion // Constants

    #region Constructors

    public WebServiceConsumerProxyFactoryProvider()
    {
    }

    #endregion // Constructors

    #region WebServiceProxyFactoryProvider Members

    protected override DynamicProxyFactoryBuilder CreateFactoryBuilder(string factoryName, object state)
    {
      // This cast holds because the override below returns only a WebServiceConsumerDefinition or
      // throws.
      return new WebServiceConsumerProxyFactoryBuilder((WebServiceConsumerDefinition)this.GetWebServiceDefinition(factoryName), this.Runtime);
    }

    protected override DynamicProxyFactory CreateFactory(string factoryName, DynamicProxyFactoryBuildResult result, object state)
    {
      // The resolver searches only the assembly from the build result.
      return new WebServiceConsumerProxyFactory(this.CreateTypeResolver(new Assembly[] { result.Assembly }, state));
    }

    protected override WebServiceDefinition GetWebServiceDefinition(string factoryName)
    {
      // Tries the base lookup first and then the stored consumer with that name. A base result of
      // another definition type counts as missing.
      WebServiceConsumerDefinition webServiceConsumerDefinition = base.GetWebServiceDefinition(factoryName) as WebServiceConsumerDefinition;
      if (webServiceConsumerDefinition == null)
      {
        webServiceConsumerDefinition = WebServiceConsumerDefinition.GetWebServiceConsumer(this.Runtime, factoryName);
      }
      if (webServiceConsumerDefinition == null)
      {
        // Throws instead of returning null, so callers never receive a missing definition.
        throw WsThrowUtil.WebServiceConsumerDoesNotExist(factoryName);
      }
      return webServiceConsumerDefinition;
    }

    #endregion // WebServiceProxyFactoryProvider Members
  }
}
