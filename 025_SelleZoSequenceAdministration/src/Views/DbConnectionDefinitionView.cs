/*
 * Builds a display DataView of the database connection system table, with headers translated for
 * the given culture or, when none is given, the GlobalizationInfo current UI culture. Unlike most
 * definition views it filters by exclusion: it drops fldCredentials, matched without regard to
 * case, and keeps every other column of the table.
 */
using System;
using System.Data;
using System.Collections.Generic;
using SelleZo.Sequence.Administration.Resources;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Administration.Views
{
    public class DbConnectionDefinitionView : ISystemDefinitionView
    {
        public DataView GetView(SystemDataManager dataManager, Guid tableId)
        {
            return GetView(dataManager, tableId, null);
        }

        public DataView GetView(SystemDataManager dataManager, Guid tableId, string cultureName)
        {
            var dbConnectionDefinition = dataManager.GetDataSourceDefinition(tableId) as DbSystemTableDataSourceDefinition;
            var culture = String.IsNullOrEmpty(cultureName) ? GlobalizationInfo.Current.UICulture : GlobalizationInfo.CreateCulture(cultureName);

            var dataSet = dbConnectionDefinition.GetExecutor().Execute() as DataSet;
            var viewTable = dataSet.Tables[dbConnectionDefinition.TableName].Copy();

            // Removals are deferred to a second loop because the column collection cannot change
            // while it is being enumerated.
            var removeColumns = new List<DataColumn>();
            foreach (DataColumn column in viewTable.Columns)
            {
                if (IsNotViewColumn(column))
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
                var newColumnName = ViewsRs.ResourceManager.GetString(column.ColumnName, culture);
                if (newColumnName != null)
                {
                    column.ColumnName = newColumnName;
                }
            }

            return viewTable.AsDataView();
        }

        /// <summary>
        /// Returns true only for fldCredentials in any casing; for example, fldName gives false and
        /// FLDCREDENTIALS gives true.
        /// </summary>
        private bool IsNotViewColumn(DataColumn column)
        {
            return (String.Compare(column.ColumnName, "fldCredentials", true) == 0);
        }
    }
}
