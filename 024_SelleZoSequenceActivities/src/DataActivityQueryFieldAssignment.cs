using System;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Activities
{

	/// <summary>
	/// Represents a database query field assignment
	/// </summary>
	[Serializable]
	public class DataActivityQueryFieldAssignment : WorkflowElement
	{
		/// <summary>
		/// Gets or sets the database query field name.
		/// </summary>
		public String FieldName
		{
			// Name of the target field that receives the evaluated value.
			get { return Get<String>("FieldName"); }
			set { Set<String>("FieldName", value); }
		}


		/// <summary>
		/// Gets or sets the database query field value expression.
		/// </summary>
		public SqExpression Value
		{
			// Evaluated once per source row against the reader's current row.
			get { return Get<SqExpression>("Value"); }
			set { Set<SqExpression>("Value", value); }
		}

	}

}
