// Stands in for the scripting and dependency objects of SQL Server Management Objects (SMO), which
// no package serves with the System.Data.SqlClient API part 033 calls. The Scripter scripts
// modules (procedures, views, functions, triggers) from their stored definitions; discovering
// dependencies needs SMO itself and is refused.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using Microsoft.SqlServer.Management.Sdk.Sfc;

namespace Microsoft.SqlServer.Management.Smo
{
    public enum SqlServerVersion
    {
        Version80,
        Version90,
        Version100,
        Version105,
        Version110,
        Version120,
        Version130
    }

    public class ScriptingOptions
    {
        public bool Default { get; set; }
        public Encoding Encoding { get; set; }
        public bool ClusteredIndexes { get; set; }
        public bool Indexes { get; set; }
        public bool Triggers { get; set; }
        public bool XmlIndexes { get; set; }
        public bool WithDependencies { get; set; }
        public SqlServerVersion TargetServerVersion { get; set; }
        public bool IncludeIfNotExists { get; set; }
        public bool ScriptDrops { get; set; }
        public bool Statistics { get; set; }
        public bool NoCollation { get; set; }
    }

    public class Scripter
    {
        private readonly Server server;

        public Scripter(Server server)
        {
            this.server = server;
            Options = new ScriptingOptions();
        }

        public ScriptingOptions Options { get; set; }

        /// <summary>
        /// The scripts of the objects the URNs name, in order.
        /// </summary>
        public StringCollection Script(Urn[] urns)
        {
            var result = new StringCollection();
            foreach (Urn urn in urns)
            {
                Database database = server.Databases[GetDatabaseName(urn)];
                string name = urn.GetAttribute("Name"), schema = urn.GetAttribute("Schema");
                ScriptSchemaObjectBase target;
                switch (urn.Type)
                {
                    case "Table": target = database.Tables[name, schema]; break;
                    case "View": target = database.Views[name, schema]; break;
                    case "StoredProcedure": target = database.StoredProcedures[name, schema]; break;
                    case "UserDefinedFunction": target = database.UserDefinedFunctions[name, schema]; break;
                    // Only tables, views, stored procedures and user-defined functions can be
                    // scripted in this stub; any other URN type throws NotSupportedException,
                    // unlike SMO's Scripter, which scripts other object types as well.
                    default: throw new NotSupportedException("Scripting '" + urn.Type + "' objects needs SQL Server Management Objects.");
                }
                if (target != null)
                    foreach (string line in target.Script(Options))
                        result.Add(line);
            }
            return result;
        }

        private static string GetDatabaseName(Urn urn)
        {
            foreach (string level in urn.Value.Split('/'))
                if (level.StartsWith("Database[", StringComparison.Ordinal))
                    return new Urn(level).GetAttribute("Name");
            return null;
        }
    }

    public delegate bool ScriptingFilter(Urn urn);

    public class DependencyWalker
    {
        public DependencyWalker(Server server)
        {
            Server = server;
        }

        public Server Server { get; private set; }

        public ScriptingFilter FilterCallbackFunction { get; set; }

        /// <summary>
        /// Always throws in this stub, whatever the URNs, where SMO reads the server's dependencies
        /// and returns a tree; WalkDependencies below likewise always throws.
        /// </summary>
        public DependencyTree DiscoverDependencies(Urn[] urns, bool parents)
        {
            throw new NotSupportedException("Discovering dependencies between database objects needs SQL Server Management Objects.");
        }

        public DependencyCollection WalkDependencies(DependencyTree tree)
        {
            throw new NotSupportedException("Discovering dependencies between database objects needs SQL Server Management Objects.");
        }
    }

    public class DependencyTree
    {
    }

    public class DependencyCollectionNode
    {
        public Urn Urn { get; set; }

        public bool IsSchemaBound { get; set; }
    }

    public class DependencyCollection : List<DependencyCollectionNode>
    {
    }

    public class DependencyRequest
    {
        public Urn[] Urns { get; set; }

        public bool ParentDependencies { get; set; }
    }

    public class DependencyChainCollection : List<object>
    {
    }
}
