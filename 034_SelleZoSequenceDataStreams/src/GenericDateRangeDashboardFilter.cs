/*
 * Base class for date filters whose parameters are a From and To pair named after the filter.
 */
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.DataStreams
{
    public abstract class GenericDateRangeDashboardFilter : DashboardFilter
    {
        public override IList<string> Values
        {
            get 
            {
                return new List<string> { "From", "To" };
            }
        }
        /// <summary>
        /// For a filter named Period, the keys Period.From and Period.To map to Period##From and
        /// Period##To. The two list methods below return those keys and values in the same order.
        /// </summary>
        public override IDictionary<string, string> GetNamedParameters()
        {
            return Values.ToDictionary
                (
                    m => Name + "." + m, 
                    m => Name + FilterNameValueDelimiter + m
                );
        }
        public override IList<string> GetNamedParametersDisplayText()
        {
            return Values.Select(m => Name + "." + m).ToList();
        }
        public override IList<string> GetNamedParametersValues()
        {
            return Values.Select(m => Name + FilterNameValueDelimiter + m).ToList();
        }
    }
}
