/*
 * Declares retrieval of predefined data source definitions for system tables, either overall or
 * for a given reflection Assembly.
 */
using System.Collections.Generic;
using System.Reflection;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Providers
{
    internal interface IDbSystemDataSourceProvider : IDataProvider
    {
        IEnumerable<DbPredefinedDataSourceDefinition> GetSystemTablesDataSources();

        IEnumerable<DbPredefinedDataSourceDefinition> GetSystemTablesDataSources(Assembly assembly);
    }
}
