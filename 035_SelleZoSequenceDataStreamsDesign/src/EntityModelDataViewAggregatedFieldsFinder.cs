using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// The aggregations a data view's Select projects, as the visual editors write it
    /// (QueryFieldsData.GetSelectExpression: "new (it.Key, it.Sum(Amount) as SumAmount, it.Count() as Count)"):
    /// each as (field, function), the field "*" for an aggregate over whole rows. Fields the query's element type
    /// does not have are left out.
    /// </summary>
    internal sealed class EntityModelDataViewAggregatedFieldsFinder
    {
        private static readonly Regex Aggregation = new Regex(@"\bit\.(?<function>\w+)\(\s*(?<field>[\w\.]*)\s*\)", RegexOptions.CultureInvariant);

        private EntityModelDataViewAggregatedFieldsFinder(List<Tuple<string, string>> aggregationFields)
        {
            AggregationFields = aggregationFields;
        }

        /// <summary>
        /// (field, function) pairs in the order the Select names them, each once.
        /// </summary>
        public IEnumerable<Tuple<string, string>> AggregationFields { get; private set; }

        public static EntityModelDataViewAggregatedFieldsFinder Find(EntityModelDataView dataView, EntityQuery query)
        {
            var fields = new List<Tuple<string, string>>();
            string select = dataView?.Select;
            if (!string.IsNullOrWhiteSpace(select))
            {
                var members = query?.ElementType?.Members;
                foreach (Match match in Aggregation.Matches(select))
                {
                    string field = match.Groups["field"].Value;
                    if (field.Length == 0)
                    {
                        field = "*";
                    }
                    else if (members != null && !members.Any(m => m.Name == field))
                    {
                        continue;
                    }

                    var pair = Tuple.Create(field, match.Groups["function"].Value);
                    if (!fields.Contains(pair))
                    {
                        fields.Add(pair);
                    }
                }
            }

            return new EntityModelDataViewAggregatedFieldsFinder(fields);
        }
    }
}
