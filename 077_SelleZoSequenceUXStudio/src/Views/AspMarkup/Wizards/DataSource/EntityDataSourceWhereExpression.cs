/*
 * One condition of a where clause: a field name, a comparison operator parsed from text, and the
 * name of the parameter it compares against. ToString renders it as the field, the operator and an
 * @-prefixed parameter name.
 */
using System;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
    /// <summary>
    /// A single where expression (setting).
    /// </summary>
	[Serializable]
	internal sealed class EntityDataSourceWhereExpression
	{
		private string fieldName;
		private EntityDataSourceOperators dataSourceOperator;
		private string paramName;

		internal string FieldName
		{
            get { return this.fieldName; }
        }

		internal EntityDataSourceOperators Operator 
		{
			get { return this.dataSourceOperator; }
        }

		internal string ParameterName 
		{
			get { return this.paramName; }
        }

        /// <summary>
        /// The operator text is resolved once here, and only the parsed operator is stored.
        /// </summary>
        internal EntityDataSourceWhereExpression(string fieldName, string operatorText, string parameterName)
		{
			this.fieldName = fieldName;
			this.dataSourceOperator = EntityDataSourceOperators.GetOperator(operatorText);
            this.paramName = parameterName;
        }

		internal EntityDataSourceWhereExpression()
		{
		}

		public override string ToString()
		{
            return this.fieldName + " " + this.dataSourceOperator.ToString() + " @" + this.paramName;
        }
	}
}
