/*
 * Builds a display DataView of the credential system table that shows only the fldGuid and fldName
 * columns, compared without regard to case, with headers translated through the view resources.
 * The table loaded for tableId is copied and the unwanted columns are removed. Then each remaining
 * column whose name has a resource entry is renamed. An empty or null culture name falls back to
 * the current UI culture.
 */
using System;
using System.Data;
using SelleZo.Sequence.Administration.Resources;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using System.Collections.Generic;

namespace SelleZo.Sequence.Administration.Views
{
    public class CredentialDefinitionView : ISystemDefinitionView
    {
        public DataView GetView(SystemDataManager dataManager, Guid tableId)
        {
            return GetView(dataManager, tableId, null);
        }

        public DataView GetView(SystemDataManager dataManager, Guid tableId, string cultureName)
        {
            // The definition must be a DbSystemTableDataSourceDefinition; for another type the as
            // cast gives null and the next member access throws.
            var credDef = dataManager.GetDataSourceDefinition(tableId) as DbSystemTableDataSourceDefinition;
            var culture = String.IsNullOrEmpty(cultureName)? System.Globalization.CultureInfo.CurrentUICulture : new System.Globalization.CultureInfo(cultureName, false);

            var ds = credDef.GetExecutor().Execute() as DataSet;
            var viewTable = ds.Tables[credDef.TableName].Copy();

            // Columns are collected first and removed afterwards because changing a
            // DataColumnCollection while a foreach enumerates it throws.
            var removeColumns = new List<DataColumn>();
            foreach (DataColumn column in viewTable.Columns)
            {
                if (!IsViewColumn(column))
                {
                    removeColumns.Add(column);
                }
            }
            foreach (var column in removeColumns)
            {
                viewTable.Columns.Remove(column);
            }

            foreach (DataColumn column in viewTable.Columns)
            {
                // GetString returns null when no entry exists in the culture or its fallbacks, and
                // in that case the column keeps its stored name.
                var newColumnName = ViewsRs.ResourceManager.GetString(column.ColumnName, culture);
                if (newColumnName != null)
                {
                    column.ColumnName = newColumnName;
                }
            }
            return viewTable.AsDataView();
        }

        private bool IsViewColumn(DataColumn column)
        {
            return (String.Compare(column.ColumnName, "fldGuid", true) == 0) || (String.Compare(column.ColumnName, "fldName", true) == 0);
        }
    }
}
