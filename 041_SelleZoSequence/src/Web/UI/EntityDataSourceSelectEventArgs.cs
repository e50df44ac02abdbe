using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Sequence.Web.UI
{
    /// <summary>
    /// Provides data for the <see cref="EntityDataSource.Selecting" /> event.
    /// </summary>
    public class EntityDataSourceSelectEventArgs : CancelEventArgs
    {
        /// <summary>
        /// All six values are stored as given, without copies, so a Selecting handler that edits
        /// Arguments or any parameter dictionary edits the caller's own instances.
        /// </summary>
        private DataSourceSelectArguments arguments;

        private IDictionary<string, object> whereParameters;
        /// <summary>
        /// Order-by parameters are held in an IOrderedDictionary, which keeps entries in the order
        /// they were added; the other parameter sets are plain dictionaries with no order
        /// guarantee.
        /// </summary>
        private IOrderedDictionary orderByParameters;
        private IDictionary<string, object> groupByParameters;
        private IDictionary<string, object> orderGroupsByParameters;
        private IDictionary<string, object> selectParameters;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDataSourceSelectEventArgs" /> class.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <param name="whereParameters">The where parameters.</param>
        /// <param name="orderByParameters">The order by parameters.</param>
        /// <param name="groupByParameters">The group by parameters.</param>
        /// <param name="orderGroupsByParameters">The order groups by parameters.</param>
        /// <param name="selectParameters">The select parameters.</param>
        public EntityDataSourceSelectEventArgs(DataSourceSelectArguments arguments
            , IDictionary<string, object> whereParameters, IOrderedDictionary orderByParameters
            , IDictionary<string, object> groupByParameters, IDictionary<string, object> orderGroupsByParameters
            , IDictionary<string, object> selectParameters)
        {
            // No argument is checked, so any property can return null if null was passed for it.
            this.arguments = arguments;
            this.groupByParameters = groupByParameters;
            this.orderByParameters = orderByParameters;
            this.orderGroupsByParameters = orderGroupsByParameters;
            this.selectParameters = selectParameters;
            this.whereParameters = whereParameters;
        }

        /// <summary>
        /// Gets the arguments for the selected data operations.
        /// </summary>
        /// <value>The arguments.</value>
        public DataSourceSelectArguments Arguments
        {
            get { return arguments; }
        }

        /// <summary>
        /// Gets the parameters for the where clause.
        /// </summary>
        /// <value>The where parameters.</value>
        public IDictionary<string, object> WhereParameters
        {
            get { return whereParameters; }
        }

        /// <summary>
        /// Gets the parameters for the order-by clause.
        /// </summary>
        /// <value>The order by parameters.</value>
        public IOrderedDictionary OrderByParameters
        {
            get { return orderByParameters; }
        }

        /// <summary>
        /// Gets the parameters for the group-by clause.
        /// </summary>
        /// <value>The group by parameters.</value>
        public IDictionary<string, object> GroupByParameters
        {
            get { return groupByParameters; }
        }

        /// <summary>
        /// Gets the parameters for the order-groups-by clause.
        /// </summary>
        /// <value>The order groups by parameters.</value>
        public IDictionary<string, object> OrderGroupsByParameters
        {
            get { return orderGroupsByParameters; }
        }

        /// <summary>
        /// Gets the parameters for the result selector.
        /// </summary>
        /// <value>The select parameters.</value>
        public IDictionary<string, object> SelectParameters
        {
            get { return selectParameters; }
        }
    }
}
