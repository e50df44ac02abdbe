/*
 * Build result that carries the connection name the consumer was built against along with the
 * compiled assembly; SAPConsumerProxyFactoryProvider.CreateFactory reads it to construct the
 * factory.
 */
using SelleZo.Sequence.Dynamic;
using System;
using System.Reflection;

namespace SelleZo.Sequence.SAPConnector
{
    internal sealed class SAPConsumerProxyFactoryBuildResult : DynamicProxyFactoryBuildResult
    {
        #region Private Fields

        private String connectionName;

        #endregion


        #region Instance Construction

        internal SAPConsumerProxyFactoryBuildResult(Assembly assembly, String connectionName)
            : base(assembly)
        {
            this.connectionName = connectionName;
        }

        #endregion


        #region Internal Properties

        internal String ConnectionName
        {
            get { return connectionName; }
        }

        #endregion
    }
}
