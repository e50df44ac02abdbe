using System;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// Exception throw if a DashboardFilter already exists in collection specified
    /// </summary>
    public class DuplicateDashboardFilterException : ApplicationException
    {
        /// <summary>
        /// Creates and initializes a new instance of the DuplicateDashboardFilterException class
        /// </summary>
        /// <param name="dashboardFilterName">The name of the filter causing the failure</param>
        public DuplicateDashboardFilterException(string dashboardFilterName)
            : base(string.Concat("A filter with the name: ", dashboardFilterName, " already exists in the collection"))
        {
        }
    }

    /// <summary>
    /// Exception throw if a DashboardFilter contains the filter name seperator '##'
    /// </summary>
    [Serializable]
    internal class InvalidFilterNameException : ApplicationException
    {
        private string name;

        /// <summary>
        /// The class is internal, so only this assembly can raise it.
        /// </summary>
        public InvalidFilterNameException(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// No message is passed to the base constructor, so this override supplies the text, which
        /// is the same for a filter and a named value.
        /// </summary>
        public override string Message
        {
            get
            {
                return "The name of the DashboardFilter or DashboardFilterNamedValue is invalid. The name property should not contain the seperator value of '##'";
            }
        }
    }
}
