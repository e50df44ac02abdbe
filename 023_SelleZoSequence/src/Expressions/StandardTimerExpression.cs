namespace SelleZo.Sequence.Expressions
{
    using SelleZo.Sequence.ComponentModel;
    using System;
    using System.Text;

	/// <summary>
	/// Expression representing a timer <see cref="SqExpression"/>
	/// </summary>
	[Serializable]
	public sealed class StandardTimerExpression : TimerExpression
	{
		/// <summary>
		/// Ctor
		/// </summary>
		public StandardTimerExpression()
			: base()
		{			
		}

		/// <summary>
		/// Gets or sets a body assigned to this expression.
		/// </summary>
		public string Body
		{
			get { return Get<string>("Body"); }
			set { Set("Body", value); }
		}

		/// <summary>
		/// Builds <see cref="SqExpression"/> into string.
		/// </summary>
		/// <param name="sb"><see cref="StringBuilder"/> instance.</param>
		/// <param name="isIntervalExpression">
		/// Indicates whether an expression is defining the interval 
		/// (if <c>false</c> it means it defines the target activity expression). 
		/// </param>
		internal override void BuildExpressionString(StringBuilder sb, bool isIntervalExpression)
		{
			// For a target-activity expression the raw Body is emitted as it is; interval
			// expressions use the base format.
			if (!isIntervalExpression)
			{
				sb.Append(this.Body);
			}
			else
			{
				base.BuildExpressionString(sb, isIntervalExpression);
			}
		}
	}
}
