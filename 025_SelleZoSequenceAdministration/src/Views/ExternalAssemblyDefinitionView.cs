/*
 * Builds a display DataView of the external assembly system table, with headers translated through
 * the view resources. The two overloads differ in more than culture. The two-argument one uses the
 * current UI culture and drops the fldBehaviorName column, while the culture-specific one keeps
 * every column. In both, columns without a resource entry keep their stored names.
 */
using System;
using System.Data;
using SelleZo.Sequence.Administration.Resources;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Administration.Views
{
    public class ExternalAssemblyDefinitionView : ISystemDefinitionView
    {
        public DataView GetView(SystemDataManager dataManager, Guid tableId)
        {
            var assemblyDefinition = dataManager.GetDataSourceDefinition(tableId) as DbSystemTableDataSourceDefinition;
            var ds = assemblyDefinition.GetExecutor().Execute() as DataSet;
            var viewTable = ds.Tables[assemblyDefinition.TableName].Copy();
            // Remove by name throws an ArgumentException when the table has no such column, so the
            // loaded table must contain fldBehaviorName.
            viewTable.Columns.Remove("fldBehaviorName");
            foreach (DataColumn column in viewTable.Columns)
            {
                var newColumnName = ViewsRs.ResourceManager.GetString(column.ColumnName);
                if (newColumnName != null)
                {
                    column.ColumnName = newColumnName;
                }
            }
            return viewTable.AsDataView();
        }

        public DataView GetView(SystemDataManager dataManager, Guid tableId, string cultureName)
        {
            var assemblyDefinition = dataManager.GetDataSourceDefinition(tableId) as DbSystemTableDataSourceDefinition;
            // cultureName must name a valid culture; user overrides of its settings are not
            // applied.
            var culture = new System.Globalization.CultureInfo(cultureName, false);
            
            var ds = assemblyDefinition.GetExecutor().Execute() as DataSet;
            var viewTable = ds.Tables[assemblyDefinition.TableName].Copy();

            foreach (DataColumn column in viewTable.Columns)
            {
                var newColumnName = ViewsRs.ResourceManager.GetString(column.ColumnName, culture);
                if (newColumnName != null)
                {
                    column.ColumnName = newColumnName;
                }
            }
            return viewTable.AsDataView();
        }
    }
}
