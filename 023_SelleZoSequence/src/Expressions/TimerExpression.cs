using System;
using System.Text;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Specialized;
namespace SelleZo.Sequence.Expressions
{
	[Serializable]
	public abstract class TimerExpression : SqExpression
	{
		/// <summary>
		/// Not serialized, so after deserialization the interval expression is rebuilt on the first
		/// InvokeInterval call.
		/// </summary>
		[NonSerialized] TimerIntervalExpression intervalExpr;

		public TimerExpression()
		{
		}

		public virtual int Interval
		{
			get { return Get<int>("Interval"); }
			set { Set<int>("Interval", value); }
		}

		public virtual TimerExpressionUnits TimeUnits
		{
			get { return Get<TimerExpressionUnits>("TimeUnits"); }
			set { Set<TimerExpressionUnits>("TimeUnits", value); }
		}

		protected internal override SqExpressionFormat Format
		{
			get { return SqExpressionFormat.Object; }
		}

		/// <summary>
		/// Invokes the timer expression and gets the timeout interval.
		/// </summary>
		/// <param name="args">Arguments to use as the expression execution context.</param>
		/// <returns>The timeout timespan.</returns>
		public TimeSpan InvokeInterval(params object[] args)
		{
			// Double-checked creation under SyncRoot, so concurrent callers share one
			// TimerIntervalExpression and its compiled form.
			if (intervalExpr == null)
			{
				lock (SyncRoot)
				{
					if (intervalExpr == null)
					{
						//Create an interval expression configured for this parent timer expression,
						//this way the compiled expression can be reused.
						intervalExpr = new TimerIntervalExpression(this);
					}
				}
			}

			// The interval text is built from Interval and TimeUnits when the expression is
			// compiled, so the result follows those values.
			return intervalExpr.Invoke<TimeSpan>(args);
		}

		protected internal override void BuildExpressionString(StringBuilder sb)
		{
			BuildExpressionString(sb, false);
		}

		//For the internal parsing uses
		internal virtual void BuildExpressionString(StringBuilder sb, bool isIntervalExpression)
		{
			if (isIntervalExpression)
			{
				// TimeUnits is written as its byte value, e.g. Interval 5 with unit value 2 gives
				// "TimerInterval(rt, rt.CurrentDate, 5, 2, null)".
				sb.AppendFormat(
					"TimerInterval(rt, rt.CurrentDate, {0}, {1}, null)"
					, Interval
					, (byte)TimeUnits
				);
				return;
			}
		}

		// Represents an expression that evaluates a timer duration in a TimeSpan instance.
		class TimerIntervalExpression : SqExpression
		{
			TimerExpression parent;

			public TimerIntervalExpression(TimerExpression parent)
			{
				this.parent = parent;
			}

			protected internal override SqExpressionFormat Format
			{ 
				get { return SqExpressionFormat.Object; }
			}

			protected internal override void BuildExpressionString(StringBuilder sb)
			{
				parent.BuildExpressionString(sb, true);
			}
		}
	}
}
