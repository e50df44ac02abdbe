using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Defines the activity instance query parameters.
    /// </summary>
    public sealed class ActivityInstanceSelectArguments
    {
        #region Fields

		private List<ActivityInstanceStatus> statusFilter;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityInstanceSelectArguments"/> class.
        /// </summary>
        public ActivityInstanceSelectArguments()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets activity ID.
        /// </summary>
        /// <value>The activity ID.</value>
        public Guid ActivityId { get; set; }

        /// <summary>
        /// Gets the status filter.
        /// </summary>
        /// <value>The status filter.</value>
        public List<ActivityInstanceStatus> StatusFilter
        {
			// Created on first read, so callers can add filters directly without assigning a list.
			get
			{
                if (null == this.statusFilter)
                {
                    this.statusFilter = new List<ActivityInstanceStatus>();
                }

				return this.statusFilter;
			}
		}

        /// <summary>
        /// Gets or sets the maximum number of rows to return.
        /// </summary>
        /// <returns>
        /// The maximum number of rows to return.
        /// </returns>
        public int MaximumRows { get; set; }

        /// <summary>
        /// Gets or sets the index of the first row element to return.
        /// </summary>
        /// <returns>
        /// The starting row index.
        /// </returns>
        public int StartRowIndex { get; set; }

        /// <summary>
        /// Gets or sets the id used to retrieve elements.
        /// </summary>
        /// <returns>
        /// The starting row id.
        /// </returns>
        public int StartRowId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to return executable activity instances only.
        /// </summary>
        /// <returns>
        /// <c>true</c> if returns executable activity instances only; otherwise, <c>false</c>.
        /// </returns>
        public bool ExecutableOnly { get; set; }

        #endregion
    }
}
