/*
 * A list of query field rows that tracks which fields a query groups by and which it aggregates,
 * and turns them into a select expression. The constructor seeds one blank grouping row and one
 * blank field row. Merges fill those blank placeholders first, before matching or adding named
 * rows. The UsingAggregations setter pushes its value onto every existing row, and
 * GetSelectExpression reads the rows to build the projection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    [Serializable]
    public class QueryFieldsData : List<QueryFieldsDataRow>
    {
        /// <summary>
        /// Backing field for UsingAggregations; AddEmptyFieldRow also copies it into new blank
        /// rows.
        /// </summary>
        bool usingAggregation;

        public QueryFieldsData()
        {
            Initialize();
        }

        public bool IsServiceQuery { get; set; }

        public bool UsingAggregations
        {
            get
            {
                return usingAggregation;
            }
            set
            {
                usingAggregation = value;
                // Rows added later do not follow this value, except blank field rows made by
                // AddEmptyFieldRow.
                this.ToList().ForEach(m =>
                {
                    m.Aggregated = value;

                });
            }
        }

        void Initialize()
        {
            AddEmptyGroupRow();
            AddEmptyFieldRow();
        }

        public void MergeAggregateFieldsData(EntityModelDataView dataview, EntityQuery query)
        {
            // A null or parameterizable query contributes no aggregated rows.
            if (query == null || query.IsParameterizable)
                return;

            try
            {
                foreach (var item in EntityModelDataViewAggregatedFieldsFinder.Find(dataview, query).AggregationFields)
                    MergeQueryFieldsDataRow(new QueryFieldsDataRow() { Name = item.Item1, Function = item.Item2, Aggregated = true, Valid = true });
            }
            catch (Exception) { }
        }

        public void MergeQueryFieldsData(List<QueryFieldsDataRow> queryFieldsData)
        {
            queryFieldsData.ForEach(m =>
            {
                MergeQueryFieldsDataRow(m);

            });
        }

        public void MergeQueryFieldsDataRow(QueryFieldsDataRow queryFieldsDataRow)
        {
            // A nameless row cannot fill or match anything, so it is dropped.
            if (string.IsNullOrEmpty(queryFieldsDataRow.Name))
                return;

            QueryFieldsDataRow row = null;

            // Blank placeholder with the same Grouping value; a null Grouping only matches a blank
            // row whose Grouping is also null.
            var existingGroupByNameFunctionEmpty = this.Where(m =>
                m.Name == string.Empty &&
                m.Grouping == queryFieldsDataRow.Grouping
            );

            // For a non-grouping row, any blank row that is not grouping can be filled.
            var existingGroupByEmptyName = this.Where(m =>
                m.Name == string.Empty &&
                m.Grouping != true &&
                queryFieldsDataRow.Grouping != true
            );

            // Named rows match on both name and function, ignoring case, so "Price/Sum" and
            // "Price/Avg" stay separate rows.
            var existing = this.Where(m =>
                string.Equals(m.Name, queryFieldsDataRow.Name, StringComparison.OrdinalIgnoreCase) &&
                (string.IsNullOrEmpty(m.Name) ||
                    string.Equals(m.Function, queryFieldsDataRow.Function, StringComparison.OrdinalIgnoreCase))
            );

            // Order matters: blank placeholders are filled before a matching named row is updated.
            // On a fresh list, merging a non-grouping "Price" fills the seeded blank field row
            // instead of adding a third row.
            if (existingGroupByNameFunctionEmpty.Count() > 0)
                row = existingGroupByNameFunctionEmpty.FirstOrDefault();
            else if (existingGroupByEmptyName.Count() > 0)
                row = existingGroupByEmptyName.FirstOrDefault();
            else if (existing.Count() > 0)
                row = existing.FirstOrDefault();

            if (row == null)
            {
                row = queryFieldsDataRow;
                Add(row);
            }
            else
            {
                // Only non-empty Function and Render values and a non-null Grouping overwrite the
                // existing row; Aggregated and Valid keep the existing row's values.
                row.Name = queryFieldsDataRow.Name;

                if (!string.IsNullOrEmpty(queryFieldsDataRow.Function))
                    row.Function = queryFieldsDataRow.Function;

                if(!string.IsNullOrEmpty(queryFieldsDataRow.Render))
                    row.Render = queryFieldsDataRow.Render;

                if (queryFieldsDataRow.Grouping.HasValue)
                    row.Grouping = queryFieldsDataRow.Grouping;
            }
        }

        public void AddEmptyGroupRow()
        {
            Add(new QueryFieldsDataRow()
            {
                Name = string.Empty,
                Grouping = true,
                Aggregated = false,
                Valid = true
            });
        }

        public void AddEmptyFieldRow()
        {
            Add(new QueryFieldsDataRow()
            {
                Name = string.Empty,
                Grouping = false,
                Function = "Sum",
                Aggregated = usingAggregation,
                Valid = true
            });
        }

        public string GetSelectExpression()
        {
            var expressions = new List<string>();

            var select = "new (";
            // The grouping key always comes first.
            expressions.Add("it.Key");

            // Only valid, non-grouping rows with a non-empty Alias become aggregate calls.
            this.Where(m => m.Grouping != true && m.Valid).ToList().ForEach(x =>
           {
               if (!string.IsNullOrEmpty(x.Alias))
               {
                   // "*" becomes an empty argument list, so a Count over "*" yields "it.Count() as
                   // ...".
                   var name = x.Name != "*" ? x.Name : string.Empty;

                   expressions.Add($"it.{x.Function}({name}) as {x.Alias}");
               }
           });

            // With one non-aggregated row Name "Price" and Function "Sum", this returns "new
            // (it.Key, it.Sum(Price) as Price)"; Distinct removes repeated entries.
            return $"{select}{string.Join(", ", expressions.Distinct().ToList())})";
        }

        /// <summary>
        /// Hides List.Add so rows get Id = highest Id + 1, or 1 on an empty list. Calls made
        /// through a List&lt;QueryFieldsDataRow&gt; reference bypass this.
        /// </summary>
        public new void Add(QueryFieldsDataRow item)
        {
            item.Id = this.Count() > 0 ? this.Max(m => m.Id) + 1 : 1;
            base.Add(item);
        }
    }
}
