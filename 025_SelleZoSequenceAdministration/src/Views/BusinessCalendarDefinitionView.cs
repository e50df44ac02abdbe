/*
 * Builds a display DataView over the business calendar system table, with column headers replaced
 * by resource strings. Both overloads load the table through the data source definition registered
 * under tableId and work on a copy, so the loaded DataSet is not changed. They rename each column
 * that has a resource entry and drop each column that has none. The two-argument overload looks
 * names up in the current UI culture, and the three-argument one uses the named culture.
 */
using System;
using System.Data;
using SelleZo.Sequence.Administration.Resources;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Administration.Views
{
    public class BusinessCalendarDefinitionView : ISystemDefinitionView
    {
        public DataView GetView(SystemDataManager dataManager, Guid tableId)
        {
            var credDef = dataManager.GetDataSourceDefinition(tableId) as DbSystemTableDataSourceDefinition;
            var ds = credDef.GetExecutor().Execute() as DataSet;
            var viewTable = ds.Tables[credDef.TableName].Copy();
            // The loop enumerates the source table's columns, not the copy's, so removing columns
            // from the copy does not alter the collection being iterated. Looking up the copy's
            // column by its original name still works because each column is touched only once.
            foreach (DataColumn column in ds.Tables[credDef.TableName].Columns)
            {
                var newColumnName = ViewsRs.ResourceManager.GetString(column.ColumnName);
                if (newColumnName != null)
                {
                    viewTable.Columns[column.ColumnName].ColumnName = newColumnName;
                }
                else
                {
                    viewTable.Columns.Remove(column.ColumnName);
                }
            }
            return viewTable.AsDataView();
        }

        public DataView GetView(SystemDataManager dataManager, Guid tableId, string cultureName)
        {
            var credDef = dataManager.GetDataSourceDefinition(tableId) as DbSystemTableDataSourceDefinition;
            // The culture is built with user overrides off, and cultureName must name a valid
            // culture.
            var culture = new System.Globalization.CultureInfo(cultureName, false);

            var ds = credDef.GetExecutor().Execute() as DataSet;
            var viewTable = ds.Tables[credDef.TableName].Copy();

            foreach (DataColumn column in ds.Tables[credDef.TableName].Columns)
            {
                var newColumnName = ViewsRs.ResourceManager.GetString(column.ColumnName, culture);
                if (newColumnName != null)
                {
                    viewTable.Columns[column.ColumnName].ColumnName = newColumnName;
                }
                else
                {
                    viewTable.Columns.Remove(column.ColumnName);
                }
            }
            return viewTable.AsDataView();
        }
    }
}
