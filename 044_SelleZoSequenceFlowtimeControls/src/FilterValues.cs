/*
 * Serializable pair of a parameter name and the string values chosen for it. All constructors
 * chain to the first, so ParameterValues is never null and starts empty before any given value is
 * added.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace SelleZo.Sequence.Flowtime.Controls
{
    [Serializable]
    public class FilterValues
    {

        private string parameterName;
        private StringCollection values;


        /// <summary>
        /// Initializes a new instance of the <see cref="T:FilterValues"/> class.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        public FilterValues(string parameterName)
        {
            this.parameterName = parameterName;
            values = new StringCollection();
        }

        public FilterValues(string parameterName, string value)
            : this(parameterName)
        {
            this.ParameterValues.Add(value);
        }

        public FilterValues(string parameterName, string[] values)
            : this(parameterName)
        {
            // The array's items are appended in order, and duplicates are kept.
            this.ParameterValues.AddRange(values);
        }

        /// <summary>
        /// Gets the name of the parameter.
        /// </summary>
        /// <value>The name of the parameter.</value>
        public string ParameterName
        {
            get
            {
                return parameterName;
            }
        }

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <value>The values.</value>
        public StringCollection ParameterValues
        {
            // Returns the live collection, so callers add or remove values on it directly.
            get
            {
                return values;
            }
        }
    }
}
