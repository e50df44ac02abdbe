/*
 * Maps ADO.NET provider names to singleton factories that create database objects managers. The
 * static constructor loads one factory type per provider by assembly-qualified name and reads its
 * static Instance property. CreateDataObjectManager then picks the factory by the definition's
 * Provider and calls that factory's Create.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data.Metadata;
using SelleZo.Sequence.UI.Metadata;
using SelleZo.Sequence.Runtime;

using System.Reflection;

namespace SelleZo.Sequence.Data
{
    internal abstract class DatabaseObjectsManagerFactory
    {
        private static Dictionary<string, DatabaseObjectsManagerFactory> factories;

        static DatabaseObjectsManagerFactory()
        {
            factories = new Dictionary<string, DatabaseObjectsManagerFactory>();

            // Appended to each type name so that Type.GetType loads the factories from that
            // strong-named assembly.
            const string ASSEMBLY_TOKEN = ", SelleZo.Sequence.Data, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";

            factories.Add("System.Data.SqlClient", CreateFactory("SelleZo.Sequence.Data.Sql.SqlDatabaseObjectsManagerFactory" + ASSEMBLY_TOKEN));
            factories.Add("System.Data.OracleClient", CreateFactory("SelleZo.Sequence.Data.Oracle.OracleDatabaseObjectsManagerFactory" + ASSEMBLY_TOKEN));
            factories.Add("System.Data.OleDb", CreateFactory("SelleZo.Sequence.Data.OleDb.OleDbDatabaseObjectsManagerFactory" + ASSEMBLY_TOKEN));
            factories.Add("System.Data.Odbc", CreateFactory("SelleZo.Sequence.Data.Odbc.OdbcDatabaseObjectsManagerFactory" + ASSEMBLY_TOKEN));
        }

        internal static DatabaseObjectsManager CreateDataObjectManager(IDbConnectionDefinition definition)
        {
            // The provider name must match one of the four registered keys exactly, otherwise the
            // dictionary indexer throws KeyNotFoundException.
            return factories[definition.Provider].Create(definition);
        }

        private static DatabaseObjectsManagerFactory CreateFactory(string typeName)
        {
            // Because of DeclaredOnly, Instance must be declared on the concrete factory type
            // itself, either public or non-public.
            return (DatabaseObjectsManagerFactory)Type.GetType(typeName).GetProperty("Instance", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly | BindingFlags.Public).GetValue(null, null);
        }

        protected abstract DatabaseObjectsManager Create(IDbConnectionDefinition definition);
    }
}
