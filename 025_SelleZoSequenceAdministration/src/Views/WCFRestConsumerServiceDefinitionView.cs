/*
 * Builds a display DataView of the WCF REST consumer service system table, keeping only the
 * fldGuid, fldName and fldDiscoveryUrl columns, compared without regard to case, and translating
 * their headers through the view resources. The table loaded for tableId is copied first, so the
 * DataSet returned by the executor keeps its full schema.
 */
using System;
using System.Data;
using SelleZo.Sequence.Administration.Resources;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using System.Collections.Generic;

namespace SelleZo.Sequence.Administration.Views
{
    public class WCFRestConsumerServiceDefinitionView : ISystemDefinitionView
    {
        public DataView GetView(SystemDataManager dataManager, Guid tableId)
        {
            return GetView(dataManager, tableId, null);
        }

        public DataView GetView(SystemDataManager dataManager, Guid tableId, string cultureName)
        {
            // The definition must be a DbSystemTableDataSourceDefinition; for any other type the
            // as cast gives null and the next member access throws.
            var wcfDef = dataManager.GetDataSourceDefinition(tableId) as DbSystemTableDataSourceDefinition;
            var culture = String.IsNullOrEmpty(cultureName) ? System.Globalization.CultureInfo.CurrentUICulture : new System.Globalization.CultureInfo(cultureName, false);

            var ds = wcfDef.GetExecutor().Execute() as DataSet;
            var viewTable = ds.Tables[wcfDef.TableName].Copy();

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
            
            // A column whose name has no resource entry for this culture or its fallbacks keeps
            // its stored name, since GetString then returns null.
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

        private bool IsViewColumn(DataColumn column)
        {
            return (String.Compare(column.ColumnName, "fldGuid", true) == 0) || (String.Compare(column.ColumnName, "fldName", true) == 0) || (String.Compare(column.ColumnName, "fldDiscoveryUrl", true) == 0);
        }
    }
}
