/*
 * Builds the list of predefined data source definitions from an XML resource embedded in an
 * assembly, picking the resource by the configured database provider name.
 * GetSystemTablesResourceName maps the provider name to a file name. GetSystemTablesResourceStream
 * finds the manifest resource whose name ends with that file name. GetSystemTablesDataSources then
 * turns each Table element into either a system table definition or a plain predefined definition.
 * Initialize does nothing, so no configuration call is required first.
 */
namespace SelleZo.Sequence.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using SelleZo.Sequence.Data.Utility;
    using SelleZo.Sequence.Providers;
    using SelleZo.Sequence.Utility;
    using System.IO;
    using System.Collections.Specialized;

    internal sealed class DbSystemDataSourceProvider : IDbSystemDataSourceProvider
    {
        #region IDbSystemDataSourceProvider Members

        public IEnumerable<DbPredefinedDataSourceDefinition> GetSystemTablesDataSources()
        {
            // Passing null makes the overload fall back to the assembly that contains this class.
            return this.GetSystemTablesDataSources(null);
        }

        public IEnumerable<DbPredefinedDataSourceDefinition> GetSystemTablesDataSources(Assembly assembly)
        {
            if (assembly == null)
            {
                assembly = typeof(DbSystemDataSourceProvider).Assembly;
            }

            List<DbPredefinedDataSourceDefinition> definitions = new List<DbPredefinedDataSourceDefinition>();

            // The provider name comes from the configured database, so which resource is read
            // depends on configuration; an unrecognised provider name throws before any stream is
            // opened.
            using (Stream resourceStream = this.GetSystemTablesResourceStream(assembly, ConfigUtil.GetDatabase().Provider))
            {
                using (XmlReader reader = XmlReader.Create(resourceStream))
                {
                    XDocument xmlDocument = XDocument.Load(reader);

                    // The "//Table" path matches Table elements at any depth, so tables at the top
                    // level and tables nested inside a TableSet are both picked up.
                    foreach (XElement tableElement in xmlDocument.XPathSelectElements("//Table"))
                    {
                        string tableName = (string)tableElement.Attribute("name");

                        string schemaName = (string)tableElement.Attribute("schemaName");

                        // The explicit Guid conversion throws if the guid attribute is missing or
                        // malformed, while the string and nullable bool conversions simply yield
                        // null for absent attributes.
                        Guid guid = (Guid)tableElement.Attribute("guid");

                        bool? isSystemTable = (bool?)tableElement.Attribute("isSystemDataTable");

                        string view = (string)tableElement.Attribute("view");

                        bool? isUpdatable = (bool?)tableElement.Attribute("isUpdatable");

                        bool? supportCaching = (bool?)tableElement.Attribute("supportsCaching");

                        // Descendants gathers KeyField elements at any depth below the Table in
                        // document order; a KeyField without a name attribute contributes a null
                        // entry.
                        string[] keyFields = tableElement.Descendants("KeyField").Select(f => (string)f.Attribute("name")).ToArray();

                        DbPredefinedDataSourceDefinition definition;

                        // Only an explicit true in isSystemDataTable selects the system table
                        // definition; an absent or false attribute falls through to the plain
                        // definition.
                        if (isSystemTable != null && isSystemTable.Value)
                        {
                            definition = new DbSystemTableDataSourceDefinition(keyFields, guid, view);

                            // The comparison is case-sensitive (ignoreCase is false), so only a
                            // parent named exactly "TableSet" supplies the set name.
                            if (string.Compare(tableElement.Parent.Name.LocalName, "TableSet", false) == 0)
                            {
                                ((DbSystemTableDataSourceDefinition)definition).SetName = (string)tableElement.Parent.Attribute("name");
                            }
                        }
                        else
                        {
                            // Missing attributes default to not updatable and caching supported;
                            // these two attributes are read for every table but used only on this
                            // branch.
                            definition = new DbPredefinedDataSourceDefinition(keyFields, guid, isUpdatable.HasValue ? isUpdatable.Value : false, supportCaching.HasValue ? supportCaching.Value : true);
                        }

                        definition.SchemaName = schemaName;
                        definition.TableName = tableName;

                        definitions.Add(definition);
                    }
                }
            }

            return definitions;
        }

        void IDataProvider.Initialize(NameValueCollection config)
        {
        }

        #endregion

        private Stream GetSystemTablesResourceStream(Assembly assembly, string providerName)
        {
            string resourceName = this.GetSystemTablesResourceName(providerName);

            foreach (string rsName in assembly.GetManifestResourceNames())
            {
                // The suffix match ignores case and tolerates the namespace prefix carried by
                // embedded resource names; the first match in enumeration order is returned.
                if (rsName.EndsWith(resourceName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return assembly.GetManifestResourceStream(rsName);
                }
            }

            throw DbThrowUtil.ResourceFileDoesNotExist(resourceName, assembly);
        }

        private string GetSystemTablesResourceName(string providerName)
        {
            // Matching is exact and case-sensitive, so any other value, including null, reaches
            // the throw below.
            switch (providerName)
            {
                case "System.Data.SqlClient":
                    return "SqlSystemTables.xml";
                case "System.Data.OracleClient":
                    return "OracleSystemTables.xml";
                case "System.Data.Odbc":
                    return "OdbcSystemTables.xml";
                case "System.Data.OleDb":
                    return "OleDbSystemTables.xml";
            }

            throw ThrowUtil.ArgumentOutOfRangeException("providerName");
        }
    }
}
