/*
 * Builds a display DataView of the custom message type system table, with headers translated
 * through the view resources for the given culture or the current UI culture. It follows the same
 * copy, filter and rename steps as the other definition views. Its filter accepts every column, so
 * the removal list always stays empty and only the renaming changes the table.
 */
using System;
using System.Data;
using SelleZo.Sequence.Administration.Resources;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using System.Collections.Generic;

namespace SelleZo.Sequence.Administration.Views
{
    public class CustomMessageTypeDefinitionView : ISystemDefinitionView
    {
        public DataView GetView(SystemDataManager dataManager, Guid tableId)
        {
            return GetView(dataManager, tableId, null);
        }

        public DataView GetView(SystemDataManager dataManager, Guid tableId, string cultureName)
        {
            var credDef = dataManager.GetDataSourceDefinition(tableId) as DbSystemTableDataSourceDefinition;
            var culture = String.IsNullOrEmpty(cultureName) ? System.Globalization.CultureInfo.CurrentUICulture : new System.Globalization.CultureInfo(cultureName, false);

            var ds = credDef.GetExecutor().Execute() as DataSet;
            var viewTable = ds.Tables[credDef.TableName].Copy();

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

            // Columns without a resource entry keep their stored name, so the view can mix
            // translated and untranslated headers.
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
        /// Returns true for any column.
        /// </summary>
        private bool IsViewColumn(DataColumn column)
        {
            return true;
        }
    }
}
