/*
 * Proxy type for SAP consumers that adds nothing to DynamicProxy; its behaviors and extensions are
 * attached by SAPConsumerProxyFactory.CreateProxy.
 */
using System;

using SelleZo.Sequence.Dynamic;

namespace SelleZo.Sequence.SAPConnector
{
    internal sealed class SAPConsumerProxy : DynamicProxy
    {
        #region Instance Construction

        internal SAPConsumerProxy(Type proxyType, SAPConsumerProxyFactory factory, DynamicProxySettings settings)
            : base(proxyType, factory, settings)
        {
        }

        #endregion

    }
}
