using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Holder of context of the executing datasource.
    /// </summary>
    public class DataSourceExecutionContext
    {
        /// <summary>
        /// The collections are created once in the constructor and exposed without setters, so
        /// callers fill them in place.
        /// </summary>
        private List<object> expressionParameters;
        private IDictionary<string, object> executionParameters;
        private bool retrieveOutputParameters;
        private IDictionary<string, object> outputParameters;
        private bool allowDefaultValuesOverrides;
        private bool throwOnErrorInvoking;
        private IDataSourceExecutionInterceptor executionInterceptor;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSourceExecutionContext"/> class.
        /// </summary>
        public DataSourceExecutionContext()
        {
            expressionParameters = new List<object>();
            // Parameter names are looked up case-insensitively, so "Id" and "ID" map to the same
            // entry.
            executionParameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            // Output names follow the same case-insensitive rule as the execution parameters.
            outputParameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the expression parameters.
        /// </summary>
        public List<object> ExpressionParameters
        {
            get { return expressionParameters; }
        }

        /// <summary>
        /// Gets the execution parameters.
        /// </summary>
        public IDictionary<string, object> ExecutionParameters
        {
            get { return executionParameters; }
        }

        /// <summary>
        /// Gets or sets a a value to indicates wether to retrieve the output parameters of the data source execution.
        /// </summary>
        public bool RetrieveOutputParameters
        {
            get { return retrieveOutputParameters; }
            set { retrieveOutputParameters = value; }
        }

        /// <summary>
        /// Gets the output parameters.
        /// </summary>
        public IDictionary<string, object> OutputParameters
        {
            get { return outputParameters; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to overrides default value of the activity parameters.
        /// </summary>
        public bool AllowDefaultValuesOverrides
        {
            get { return allowDefaultValuesOverrides; }
            set { allowDefaultValuesOverrides = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to Surface errors generated from the datasource execution.
        /// </summary>
        public bool ThrowOnErrorInvoking
        {
            get { return throwOnErrorInvoking; }
            set { throwOnErrorInvoking = value; }
        }

        /// <summary>
        /// Gets or sets the execution interceptor.
        /// </summary>
        public IDataSourceExecutionInterceptor ExecutionInterceptor
        {
            get { return this.executionInterceptor; }
            set { this.executionInterceptor = value; }
        }
    }
}
