/*
 * Dynamic proxy factory provider for SAP consumers, named by ProviderName. It resolves a factory
 * name to a consumer definition. A definition pushed by SAPConsumerDefinitionContext is used when
 * its name matches; otherwise the definition is loaded by name from stored data. The id and
 * HashString form the factory hash, and HashString alone keys the builder. The build result's
 * assembly and connection name become a new SAPConsumerProxyFactory.
 */
using System;

using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.SAPConnector.Utility;
using System.ComponentModel;

namespace SelleZo.Sequence.SAPConnector
{
    [Designer("SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.MethodProxyFactoryProviderWebDesigner, SelleZo.Sequence.SAPConnector.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.Design.Web.UI.Dynamic.IMethodProxyFactoryProviderWebDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    internal sealed class SAPConsumerProxyFactoryProvider : DynamicProxyFactoryProvider
    {
        #region Constants

        public const string ProviderName = "SAPConsumerFactoryProvider";

        #endregion

        #region Instance Construction

        public SAPConsumerProxyFactoryProvider() { }

        #endregion

        #region DynamicProxyFactoryProvider overrides

        protected override object GetFactoryState(String factoryName)
        {
            return GetConsumerDefinition(factoryName);
        }

        protected override String GetFactoryHash(String factoryName, Object state)
        {
            SAPConsumerDefinition definition = (SAPConsumerDefinition)state;
            // For id "x" and HashString "h" this gives "x|h"; a change to the definition bytes or
            // the connection name changes the part after the bar.
            return definition.Id.ToString() + "|" + definition.HashString;
        }

        protected override String GetFactoryBuilderHash(String factoryName, String factoryHash, Object state)
        {
            // Leaving out the id means two consumers with the same connection name and definition
            // bytes share a builder hash.
            return ((SAPConsumerDefinition)state).HashString;
        }

        protected override DynamicProxyFactory CreateFactory(String factoryName, DynamicProxyFactoryBuildResult result, Object state)
        {
            DynamicProxyTypeResolver resolver = new SAPConsumerProxyTypeResolver(result.Assembly);
            String connectionName = ((SAPConsumerProxyFactoryBuildResult)result).ConnectionName;


            return new SAPConsumerProxyFactory(resolver, connectionName);
        }

        protected override DynamicProxyFactoryBuilder CreateFactoryBuilder(String factoryName, Object state)
        {
            return new SAPConsumerProxyFactoryBuilder((SAPConsumerDefinition) state, Runtime);
        }

        #endregion

        #region Private Methods

        private SAPConsumerDefinition GetConsumerDefinition(String factoryName)
        {
            SAPConsumerDefinition consumer = SAPConsumerDefinitionContext.Current;

            // The ambient definition counts only on an exact, case-sensitive name match, while the
            // stored lookup ignores case; Current named "Orders" with factoryName "orders" falls
            // through to the table.
            if (consumer != null && consumer.Name != factoryName)
                consumer = null;

            if (consumer == null)
                consumer = SAPConsumerDefinition.GetConsumer(Runtime, factoryName);

            // Throwing here means the overrides above can cast state to SAPConsumerDefinition
            // without null checks.
            if (consumer == null)
                throw ThrowUtil.SAPConsumerDoesNotExist(Name, factoryName);

            return consumer;
        }

        #endregion  
    }
}
