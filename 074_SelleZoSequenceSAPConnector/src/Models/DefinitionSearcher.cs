/*
 * Searches SAP function modules and dictionary tables by name pattern and returns the hits as
 * Name/Description rows in a DataTable. The R3Connection is built lazily from a named connection
 * definition resolved through the service provider, then cached and reused by every search.
 * SearchFunction opens the connection when a ping fails, calls RFC_FUNCTION_SEARCH, copies the
 * rows and closes the connection again. Any failure becomes a plain Exception with a user-facing
 * message.
 */
using ERPConnect;
using ERPConnect.Utils;
using SelleZo.Sequence.SAPConnector.Utility;
using System;
using System.Data;

namespace SelleZo.Sequence.SAPConnector.Models
{
    internal sealed class DefinitionSearcher
    {
        private IServiceProvider provider;        
        private string connectionName;
        /// <summary>
        /// Null until Connection is first read; after that the same instance serves every search
        /// and is opened and closed around each one.
        /// </summary>
        private R3Connection connection;

        public DefinitionSearcher(IServiceProvider provider, string connectionName)
        {
            Guard.ArgumentNotNull("provider", provider);
            Guard.ArgumentNotNullOrEmpty("connectionName", connectionName);
            
            this.provider = provider;            
            this.connectionName = connectionName;
        }

        internal R3Connection Connection
        {
            get
            {
                this.EnsureConnection();
                return this.connection;
            }
        }

        /// <summary>
        /// Builds and configures the connection but does not open it; once the field is set, later
        /// calls do nothing.
        /// </summary>
        private void EnsureConnection()
        {
            if (this.connection == null)
            {
                SAPConnectionDefinition connection = SAPConnectionDefinition.GetConnection(this.provider, this.connectionName);
                this.connection = new R3Connection(connection.ToERPContextConntectionString());
                this.connection.Protocol = ClientProtocol.NWRFC;
            }
        }

        internal DataTable SearchFunction(string searchText)
        {
            try
            {
                if (!this.Connection.Ping())
                    this.Connection.Open();

                // Call "RFC_FUNCTION_SEARCH" to check the object type, as wildcard has issue finding an object
                RFCFunction function = this.Connection.CreateFunction("RFC_FUNCTION_SEARCH");
                // Null search text becomes empty, and the '%' wildcard is turned into the '*' this
                // function takes, e.g. 'BAPI_%' becomes 'BAPI_*'.
                function.Exports["FUNCNAME"].ParamValue = (searchText ?? string.Empty).Replace("%", "*");
                function.Execute();

                DataTable table = new DataTable();
                table.Columns.Add(new DataColumn("Name"));
                table.Columns.Add(new DataColumn("Description"));

                foreach (DataRow row in function.Tables["FUNCTIONS"].ToADOTable().Rows)
                {
                    DataRow newRow = table.NewRow();
                    newRow["Name"] = row["FUNCNAME"];
                    newRow["Description"] = row["STEXT"];
                    table.Rows.Add(newRow);
                }

                this.Connection.Close();

                return table;
            }
            catch (Exception ex)
            {
                // The NO_FUNCTION_FOUND text is tested first, so a search with no hits gets the
                // refine-your-search message even when the failure arrives as an ERPException.
                if (ex.Message.Contains("NO_FUNCTION_FOUND"))
                    throw new Exception("No objects found. Please refine your search or may apply a pattern match search unsing the '%' sign.");
                else if (ex is ERPException)
                    throw new Exception("An error occurred during processing the search request.\n\nMessage:\n" + ex.Message);
                else
                    throw new Exception("The application could not access the SAP system.");
            }
        }

        private DataTable SearchTable(string searchText)
        {
            ReadTable readTable = new ReadTable(this.Connection);
            readTable.TableName = "DD02V";
            readTable.AddField("TABNAME");
            readTable.AddField("DDTEXT");
            // Wildcards go the other way here: '*' becomes the LIKE wildcard '%', e.g. 'MARA*'
            // gives TABNAME LIKE 'MARA%'. Single quotes are stripped before the text goes inside
            // the quoted literal, and the language filter comes from the connection.
            readTable.WhereClause = string.Format("TABNAME LIKE '{0}' AND ( TABCLASS = 'VIEW' OR TABCLASS = 'TRANSP' OR TABCLASS = 'POOL' OR TABCLASS = 'CLUSTER') AND DDLANGUAGE = '{1}'", searchText.Replace("*", "%").Replace("'", ""), this.Connection.Language);
            readTable.Run();
            // The two result columns follow AddField order, TABNAME then DDTEXT, and are renamed
            // to the Name/Description schema that SearchFunction returns.
            readTable.Result.Columns[0].ColumnName = "Name";
            readTable.Result.Columns[1].ColumnName = "Description";
            return readTable.Result;
        }
    }
}
