/*
 * Maps a connection's provider name to a singleton factory loaded by reflection, and passes
 * CreateDataSourceExecutor calls on to that factory's Create. The table is built once in the
 * static constructor. If a factory type cannot be loaded, type initialization fails and every
 * later use of this class throws.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

using SelleZo.Sequence.Localization;
using System.Data;

namespace SelleZo.Sequence.Data
{
    internal abstract class DbDataSourceExecutorFactory
    {
        static Dictionary<string, DbDataSourceExecutorFactory> factories;

        static DbDataSourceExecutorFactory()
            {
            factories = new Dictionary<string, DbDataSourceExecutorFactory>();
            // The SqlClient key comes from SqlClientFactory's namespace, System.Data.SqlClient;
            // the other three keys are written out.
            factories.Add(System.Data.SqlClient.SqlClientFactory.Instance.GetType().Namespace, CreateFactory("SelleZo.Sequence.Data.Sql.SqlDataSourceExecutorFactory, SelleZo.Sequence.Data, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1"));
            factories.Add("System.Data.OracleClient", CreateFactory("SelleZo.Sequence.Data.Oracle.OracleDataSourceExecutorFactory, SelleZo.Sequence.Data, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1"));
            factories.Add("System.Data.OleDb", CreateFactory("SelleZo.Sequence.Data.OleDb.OleDbDataSourceExecutorFactory, SelleZo.Sequence.Data, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1"));
            factories.Add("System.Data.Odbc", CreateFactory("SelleZo.Sequence.Data.Odbc.OdbcDataSourceExecutorFactory, SelleZo.Sequence.Data, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1"));
        }

        internal static DbDataSourceExecutor CreateDataSourceExecutor(DbDataSourceDefinition definition)
        {
            // The lookup is exact and case-sensitive; a provider that is not one of the four keys
            // throws KeyNotFoundException.
            return factories[definition.ConnectionDefinition.Provider].Create(definition);
        }

        private static DbDataSourceExecutorFactory CreateFactory(string typeName)
        {
            Type type = Type.GetType(typeName);
            // Each factory type must declare its own static Instance property, public or not; its
            // value is the one shared factory used for every definition with that provider.
            var instanceProperty = type.GetProperty("Instance", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);

            return (DbDataSourceExecutorFactory)instanceProperty.GetValue(null, null);
        }

        #region Methods

        protected abstract DbDataSourceExecutor Create(DbDataSourceDefinition definition);

        #endregion

    }
}
