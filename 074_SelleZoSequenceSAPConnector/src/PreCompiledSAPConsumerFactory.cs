/*
 * Looks up the dynamic proxy runtime from the service provider, picks the named factory provider,
 * and asks it for a factory named after the consumer definition. While that call runs, the
 * definition is pushed as the current consumer. A provider that reads
 * SAPConsumerDefinitionContext.Current during CreateFactory can then use this in-memory definition
 * instead of loading one from stored data.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.Security.Cryptography;

using SelleZo.Sequence.SAPConnector.Models;
using SelleZo.Sequence.SAPConnector.Utility;

using SelleZo.Sequence.Dynamic;

namespace SelleZo.Sequence.SAPConnector
{
    internal sealed class PreCompiledSAPConsumerFactory
    {
        #region Instance Construction

        internal PreCompiledSAPConsumerFactory() { }

        #endregion

        #region Internal Methods

        internal static IDynamicProxyFactory Compile(IServiceProvider provider, string providerName, SAPConsumerDefinition definition)
        {
            Guard.ArgumentNotNull("provider", provider);
            Guard.ArgumentNotNull("providerName", providerName);
            Guard.ArgumentNotNull("definition", definition);

            IDynamicProxyFactory factory = null;

            try
            {
                // The runtime must be registered as a service; a missing one ends the call with an
                // exception before any provider is touched.
                IDynamicProxyRuntime runtime = (IDynamicProxyRuntime)provider.GetService(typeof(IDynamicProxyRuntime));

                if (runtime == null)
                {
                    throw ThrowUtil.DynamicProxyRuntimeServiceRequired();
                }

                IDynamicProxyFactoryProvider factoryProvider = runtime.GetProvider(providerName);

                // Disposing the context after CreateFactory returns or throws pops the definition,
                // so it does not stay current for later calls.
                using (SAPConsumerDefinitionContext context = new SAPConsumerDefinitionContext(definition))
                {
                    factory = factoryProvider.CreateFactory(definition.Name);
                }
            }
            catch
            {
                throw;
            }

            return factory;
        }

        #endregion
    }
}
