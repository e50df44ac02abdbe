/*
 * A list request that carries filters, either as a map from field to value or as a nested filter
 * expression. Both setters scan the incoming values and replace those that parse as DataContract
 * JSON dates with DateTime objects. They change the passed dictionary or expression in place
 * before storing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.Serialization;
using SelleZo.Sequence.Flowtime.Services.Utility;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    [DataContract]
    public class FilteredListViewRequest : ListViewRequest
    {
        private Dictionary<string, object> filterFields;
        private SelleZo.Sequence.Views.Query.FilterExpression filterExpression;

        [DataMember]
        public Dictionary<string, object> FilterFields
        {
            get
            {
                return filterFields;
            }
            set
            {
                if (value != null)
                {
                    // The keys are copied to an array first, because assigning dictionary values
                    // while enumerating its Keys would invalidate the enumerator.
                    foreach (var key in value.Keys.ToArray())
                    {
                        DateTime dateValue;
                        if (DataContractJsonUtil.CanConvertToDateTime(value[key]) && DataContractJsonUtil.TryDataContractDateTimeParse(value[key], out dateValue))
                        {
                            // Replaces the value in the caller's dictionary, not in a copy.
                            value[key] = dateValue;
                        }
                    }
                }
                filterFields = value;
            }
        }

        [DataMember]
        public SelleZo.Sequence.Views.Query.FilterExpression FilterExpression
        {
            get
            {
                return filterExpression;
            }
            set
            {
                if (value != null)
                {
                    FixedFilterExpression(value);
                }
                filterExpression = value;
            }
        }

        /// <summary>
        /// Walks the expression tree depth first: it converts date values in this level's
        /// conditions by index, then recurses into each non-null child filter.
        /// </summary>
        private void FixedFilterExpression(SelleZo.Sequence.Views.Query.FilterExpression expression)
        {
            foreach (var condition in expression.Conditions)
            {
                for (int i = 0; i < condition.Values.Count; i++)
                {
                    DateTime dateValue;
                    // Null values are skipped before the date check.
                    if (condition.Values[i] != null && DataContractJsonUtil.CanConvertToDateTime(condition.Values[i]) && DataContractJsonUtil.TryDataContractDateTimeParse(condition.Values[i], out dateValue))
                    {
                        condition.Values[i] = dateValue;
                    }
                }
            }
            foreach (var filter in expression.Filters)
            {
                if(filter!=null)
                    FixedFilterExpression(filter);
            }
        }
    }
}
