/*
 * Binding extension that SAPConsumerProxyFactory attaches to each proxy. It hands out the instance
 * provider cached for the proxy's type and supplies no custom type descriptor.
 */
using System;
using System.ComponentModel;
using System.Web;

using SelleZo.Sequence.Dynamic;

namespace SelleZo.Sequence.SAPConnector
{
    internal sealed class SAPConsumerBindingExtension : BindingExtension
    {
        #region Private Fields

        private SAPConsumerProxyFactory factory;
        private IDynamicProxyInstanceProvider instanceProvider;

        private static Object lockObj = new Object();

        #endregion


        #region Instance Construction

        internal SAPConsumerBindingExtension(SAPConsumerProxyFactory factory, IDynamicProxyInstanceProvider instanceProvider)
        {
            this.factory = factory;
            this.instanceProvider = instanceProvider;
        }

        #endregion


        #region BindingExtension Members

        /// <summary>
        /// Ignores the context: every call returns the provider passed at construction.
        /// </summary>
        public override IDynamicProxyInstanceProvider GetInstanceProvider(BindingContext context)
        {
            return instanceProvider;
        }

        public override ICustomTypeDescriptor GetBindingTypeDescriptor(TypeTypeBinding proxyBinding)
        {
            return null;
        }

        #endregion
    }
}
