using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>Links a detail table's records to its parent's: MasterKeyField = DetailKeyField.</summary>
    public class GridRelationFields
    {
        public string MasterKeyField { get; set; }
        public string DetailKeyField { get; set; }
    }

    public class GridRelationFieldsCollection : Collection<GridRelationFields>
    {
    }

    public class GridGroupByField
    {
        public string FieldName { get; set; }
        public string FieldAlias { get; set; }
        public GridSortOrder SortOrder { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(FieldAlias) || FieldAlias == FieldName ? FieldName : FieldName + " " + FieldAlias;
        }
    }

    /// <summary>
    /// Groups rows by fields; its text form is "FieldName Group By FieldName", e.g. for a column
    /// bound to Country: "Country Group By Country".
    /// </summary>
    public class GridGroupByExpression
    {
        private readonly List<GridGroupByField> selectFields = new List<GridGroupByField>();
        private readonly List<GridGroupByField> groupByFields = new List<GridGroupByField>();

        public GridGroupByExpression()
        {
        }

        public GridGroupByExpression(GridColumn column)
        {
            GridBoundColumn bound = column as GridBoundColumn;
            string field = bound != null ? bound.DataField : column.UniqueName;
            selectFields.Add(new GridGroupByField { FieldName = field, FieldAlias = field });
            groupByFields.Add(new GridGroupByField { FieldName = field, SortOrder = GridSortOrder.Ascending });
        }

        public List<GridGroupByField> SelectFields
        {
            get { return selectFields; }
        }

        public List<GridGroupByField> GroupByFields
        {
            get { return groupByFields; }
        }

        public string Expression
        {
            get
            {
                return string.Join(", ", selectFields.Select(f => f.ToString())) + " Group By " + string.Join(", ", groupByFields.Select(f => f.FieldName));
            }
        }

        public override string ToString()
        {
            return Expression;
        }
    }

    public class GridGroupByExpressionCollection : Collection<GridGroupByExpression>
    {
    }

    public class GridSortExpression
    {
        public string FieldName { get; set; }
        public GridSortOrder SortOrder { get; set; }

        /// <summary>
        /// The sort order a word names: "ASC"/"Ascending" or "DESC"/"Descending" (any case);
        /// None for any other word.
        /// </summary>
        public static GridSortOrder SortOrderFromString(string order)
        {
            string word = (order ?? string.Empty).Trim();
            if (word.Equals("ASC", StringComparison.OrdinalIgnoreCase) || word.Equals("Ascending", StringComparison.OrdinalIgnoreCase))
            {
                return GridSortOrder.Ascending;
            }
            if (word.Equals("DESC", StringComparison.OrdinalIgnoreCase) || word.Equals("Descending", StringComparison.OrdinalIgnoreCase))
            {
                return GridSortOrder.Descending;
            }
            return GridSortOrder.None;
        }

        /// <summary>"Name ASC", "Name DESC" or just "Name" when unsorted.</summary>
        public override string ToString()
        {
            switch (SortOrder)
            {
                case GridSortOrder.Ascending:
                    return FieldName + " ASC";
                case GridSortOrder.Descending:
                    return FieldName + " DESC";
                default:
                    return FieldName;
            }
        }
    }

    /// <summary>The sort expressions of a table view, at most one per field.</summary>
    public class GridSortExpressionCollection : Collection<GridSortExpression>
    {
        /// <summary>
        /// Whether the view sorts by several fields at once (as the view's own setting): a sort
        /// command then adds its field to the others instead of replacing them.
        /// </summary>
        public bool AllowMultiColumnSorting { get; set; }

        public bool TryGetExpression(string fieldName, out GridSortExpression expression)
        {
            expression = this.FirstOrDefault(e => e.FieldName == fieldName);
            return expression != null;
        }

        public void AddSortExpression(GridSortExpression expression)
        {
            GridSortExpression existing;
            if (TryGetExpression(expression.FieldName, out existing))
            {
                Remove(existing);
            }
            Add(expression);
        }

        public void RemoveSortExpression(GridSortExpression expression)
        {
            Remove(expression);
        }
    }
}
