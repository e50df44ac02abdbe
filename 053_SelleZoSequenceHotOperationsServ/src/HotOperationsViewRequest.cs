/*
 * Base request contract for hot-operations grids. It adds solution, group and propagation settings
 * to the filtered list request and turns the inherited SortField and SortDirection into a
 * SortExpression. The defaults are an empty solution id, group 0 and propagation on. The services
 * return null for a request whose SolutionId is still empty.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.HotOperations.Services
{
    /// <summary>
    /// request container for rendering tasks list
    /// </summary>
    [DataContract]
    public class HotOperationsViewRequest : FilteredListViewRequest
    {
        public HotOperationsViewRequest()
            : base()
        {
            SolutionId = Guid.Empty;
            GroupId = 0;
            IncludePropagation = true; //by default propagation will always be shown
        }

        /// <summary>
        /// ID of the Sequence.HotOperations solution
        /// </summary>
        [DataMember]
        public Guid SolutionId { get; set; }

        /// <summary>
        /// ID of the group (operations manager group or regular operations team)
        /// </summary>
        [DataMember]
        public int GroupId { get; set; }

        /// <summary>
        /// Flag if propagation should be included in requested data
        /// </summary>
        [DataMember]
        public bool IncludePropagation { get; set; }

        /// <summary>
        /// The sort the request's SortField and SortDirection ask for; null when it names none.
        /// </summary>
        public SortExpression SortExpression
        {
            get
            {
                // A null or empty SortField, or SortDirection.None, means no sort.
                if (string.IsNullOrEmpty(SortField) || SortDirection == SortDirection.None)
                {
                    return null;
                }
                var expression = new SortExpression();
                // Only Descending maps to descending; every other remaining direction sorts
                // ascending. For example, SortField "Name" with Descending yields a single field,
                // Name, in descending order.
                expression.AddField(SortField, SortDirection == SortDirection.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending);
                return expression;
            }
        }
    }
}
