/*
 * When OnTableCreated runs for a workflow variable table, adds a SQL Server Management Objects
 * foreign key from its fldIWfId column to fldId of tblInstanceWorkflows, in the table's own
 * schema.
 */
using Microsoft.SqlServer.Management.Smo;

namespace SelleZo.Sequence.Data.Sql
{
    internal sealed class SqlWorkflowVariableDataTableManager : SqlDbTableManager
    {
        #region Fields

        private SqlDbTableManager parent;

        #endregion

        #region Constructors

        public SqlWorkflowVariableDataTableManager(SqlDbTableManager parent)
            : base(parent)
        {
            this.parent = parent;
        }

        #endregion

        protected override void OnTableCreated(Table table)
        {
            // For a table named Vars the key is named FK_Vars_tblInstanceWorkflows.
            string foreignKeyName = "FK_" + table.Name + "_tblInstanceWorkflows";

            ForeignKey foreignKey = new ForeignKey(table, foreignKeyName);
            ForeignKeyColumn foreignKeyColumn = new ForeignKeyColumn(foreignKey, "fldIWfId", "fldId");
            foreignKey.Columns.Add(foreignKeyColumn);

            foreignKey.ReferencedTable = "tblInstanceWorkflows";
            foreignKey.ReferencedTableSchema = table.Schema;
            // Deleting a row in tblInstanceWorkflows also deletes the rows in this table that
            // reference it.
            foreignKey.DeleteAction = ForeignKeyAction.Cascade;
            // Creates the key on the server immediately, so the table must already exist there.
            foreignKey.Create();
        }
    }
}
