/*
 * Supplies the listener kind of web-service proxy factory. A factory name resolves to a
 * WebServiceListenerDefinition, WebServiceListenerProxyFactoryBuilder generates the code, and a
 * WebServiceListenerProxyFactory is created over the compiled assembly. Factory keys carry the
 * definition hash plus the access flags, while builder keys carry the hash alone. Two definitions
 * with the same hash and different flags therefore get distinct factory keys but one builder key.
 */
namespace SelleZo.Sequence.Web.Services
{
    using System;
    using System.Reflection;
    using Dynamic;
    using Utility;

    public class WebServiceListenerProxyFactoryProvider : WebServiceProxyFactoryProvider
    {
        public const string ProviderName = "WebServiceListenerProvider";

        public WebServiceListenerProxyFactoryProvider()
        {
        }

        // Returns a string that is used to identify each factory.
        // Overrides with the access flags.
        protected override String GetFactoryHash(String factoryName, Object state)
        {
            WebServiceListenerDefinition definition = (WebServiceListenerDefinition)state;
            // The key is the base hash, a slash, then the flags' ToString text.
            return base.GetFactoryHash(factoryName, state) + "/" + definition.AccessFlags.ToString();
        }

        // Returns a string that is used to identify each factory builder.
        // Strips the access flags.
        protected override String GetFactoryBuilderHash(String factoryName, String factoryHash, Object state)
        {
            // This calls base.GetFactoryHash rather than the override above, which leaves the flag
            // suffix out; factoryHash is not used.
            return base.GetFactoryHash(factoryName, state);
        }

        protected override DynamicProxyFactoryBuilder CreateFactoryBuilder(String factoryName, Object state)
        {
            return new WebServiceListenerProxyFactoryBuilder((WebServiceListenerDefinition)state, this.Runtime);
        }

        protected override DynamicProxyFactory CreateFactory(String factoryName, DynamicProxyFactoryBuildResult result, Object state)
        {
            // The resolver is given only the single assembly the builder compiled.
            DynamicProxyTypeResolver typeResolver = base.CreateTypeResolver(new Assembly[] { result.Assembly }, state);
            WebServiceListenerDefinition listenerDefinition = (WebServiceListenerDefinition)state;
            return new WebServiceListenerProxyFactory(typeResolver, listenerDefinition.AccessFlags);
        }

        protected override WebServiceDefinition GetWebServiceDefinition(string factoryName)
        {
            // The definition from the current scope comes first; failing that, the listener is
            // looked up by name through Runtime, and when both miss an exception is thrown, so the
            // result is never null.
            WebServiceListenerDefinition definition = base.GetWebServiceDefinition(factoryName) as WebServiceListenerDefinition;
            
            if (definition == null)
            {
                definition = WebServiceListenerDefinition.GetWebServiceListener(Runtime, factoryName);
            }

            if (definition == null)
            {
                throw WsThrowUtil.WebServiceListenerDoesNotExist(factoryName);
            }

            return definition;
        }
    }
}
