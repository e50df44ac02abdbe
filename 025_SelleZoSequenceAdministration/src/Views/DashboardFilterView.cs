/*
 * Builds a display DataView of the dashboard filter system table, limited to the fldGuid and
 * fldName columns, translated for a culture and ordered by name. Cultures come from
 * GlobalizationInfo: its current UI culture when no name is given, otherwise one it creates from
 * the name. After the copy is filtered and renamed, the rows are sorted through LINQ to DataSet
 * and returned as a DataView.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using SelleZo.Sequence.Administration.Resources;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Administration.Views
{
    public sealed class DashboardFilterView : ISystemDefinitionView
    {
        public DataView GetView(SystemDataManager dataManager, Guid tableId)
        {
            return GetView(dataManager, tableId, null);
        }

        public DataView GetView(SystemDataManager dataManager, Guid tableId, string cultureName)
        {
            var dataDefinition = dataManager.GetDataSourceDefinition(tableId) as DbSystemTableDataSourceDefinition;
            var culture = String.IsNullOrEmpty(cultureName) ? GlobalizationInfo.Current.UICulture : GlobalizationInfo.CreateCulture(cultureName);

            var dataSet = dataDefinition.GetExecutor().Execute() as DataSet;
            var viewTable = dataSet.Tables[dataDefinition.TableName].Copy();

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
                var newColumnName = ViewsRs.ResourceManager.GetString(column.ColumnName, culture);
                if (newColumnName != null)
                {
                    column.ColumnName = newColumnName;
                }
            }

            // The sort key must follow the rename. fldName was renamed to its resource string in
            // this culture, so the same lookup is repeated here, and when no entry exists the
            // column kept the name fldName. For example, if the resource maps fldName to Name, the
            // rows are ordered by the Name column.
            var sortByColumn = ViewsRs.ResourceManager.GetString("fldName", culture);
            if (sortByColumn == null)
            {
                sortByColumn = "fldName";
            }
            return viewTable.AsEnumerable().OrderBy(r => r.Field<string>(sortByColumn)).AsDataView();
        }

        private bool IsViewColumn(DataColumn column)
        {
            return (String.Compare(column.ColumnName, "fldGuid", true) == 0) || (String.Compare(column.ColumnName, "fldName", true) == 0);
        }
    }
}
