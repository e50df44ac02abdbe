/*
 * Supplies workflow definition data contexts backed by an entity connection. Initialize wraps the
 * configured provider in an EntityDataProvider and registers its connection string with
 * TransactionScopeConnections. Inside an ambient transaction, CreateContext therefore receives the
 * shared EntityConnection; otherwise it builds a new closed one.
 */
namespace SelleZo.Sequence.Data
{
    using System.Collections.Specialized;
    using System.Data.Common;
    using System.Data.EntityClient;
    using SelleZo.Sequence.Data.Entities;
    using SelleZo.Sequence.Providers;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Data.Sql;

    internal sealed class WorkflowDefinitionDataProvider : IWorkflowDefinitionDataProvider
    {
        private EntityDataProvider provider;

        static WorkflowDefinitionDataProvider()
        {
        }

        #region IDataProvider Members

        void IDataProvider.Initialize(NameValueCollection config)
        {
            DataProvider dataProvider = DataProviderFactory.Create(config);
            this.provider = new EntityDataProvider(dataProvider.ConnectionString, dataProvider.Factory);

            // Registration is what makes TransactionScopeConnections open an EntityConnection for
            // this connection string instead of a plain store connection.
            TransactionScopeConnections.RegisterEntityDataProvider(dataProvider);
        }

        #endregion

        #region IWorkflowDefinitionDataProvider Members

        IRetryErrorDetectionPolicy IWorkflowDefinitionDataProvider.ErrorDetection
        {
            // The SQL retry policy is returned whatever provider is configured.
            get { return SqlDbRetryErrorPolicy.Instance; }
        }

        IWorkflowDefinitionDataContext IWorkflowDefinitionDataProvider.CreateContext()
        {
            return ((IWorkflowDefinitionDataProvider)this).CreateContext(null);
        }

        IWorkflowDefinitionDataContext IWorkflowDefinitionDataProvider.CreateContext(int? commandTimeout)
        {
            DbConnection connection = TransactionScopeConnections.GetConnection(this.provider);

            EntityConnection entityConnection;

            // When there is no transaction, or the shared connection is not an EntityConnection, a
            // fresh closed connection is created and the flag passed is true. The shared
            // transaction connection is passed with false, because TransactionScopeConnections
            // disposes it when the transaction completes.
            if (connection == null || ((entityConnection = connection as EntityConnection) == null))
            {
                return new WorkflowDefinitionDataContext((EntityConnection)this.provider.GetNewClosedConnection(), true, commandTimeout);
            }
            else
            {
                return new WorkflowDefinitionDataContext(entityConnection, false, commandTimeout);
            }
        }

        #endregion
    }
}
