using System;
using System.Globalization;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Studio.BaseControls;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.Expressions
{
	/// <summary>
	/// This control provides the first step of the timer expression designer
	/// </summary>
	public class TimerBasedExpressionBuilder : WorkflowControl
	{
		/// <summary>
		/// The default timer interval in case the timer is created from scratch
		/// </summary>
		private const int DefaultInterval = 10;

		protected TextBox IntervalTextBox;
		protected DropDownList TimeUnitsDropDownList;

		/// <summary>
		/// Gets or sets the timer expression
		/// </summary>
		public StandardTimerExpression Expression
		{
			get
			{
				// Ensure the child controls have been created at point of extraction.
				// There is a chance this is not true and the expression is extracted before the page loads
				EnsureChildControls();
				return GetExpression();
			}
			set
			{
				// Ensure the child controls have been created before assigning a value
				EnsureChildControls();
				ViewState["Expression"] = value;
				// In case we are assigning a value after the child controls have been initialized,
				// (likely because this is being called in a function called from postback events), then
				// mark as child controls as not initialized, so that the values can be updated on pre-render.
				Initialized = false;
			}
		}

		/// <summary>
		/// Gets or sets the expression body
		/// </summary>
		public String Body
		{
			get
			{
				return this.ViewState.Get<String>("Body");
			}
			set
			{
				this.ViewState.Set<String>("Body", value);
			}
		}

		/// <summary>
		/// Gets or sets a boolean value indicating whether the child controls have been intialized
		/// </summary>
		protected Boolean Initialized
		{
			get
			{
				return this.ViewState.Get<Boolean>("Initialized");
			}
			set
			{
				this.ViewState.Set<Boolean>("Initialized", value);
			}
		}

		/// <summary>
		/// Gets the timer expression from the interface elements
		/// </summary>
		/// <returns></returns>
		private StandardTimerExpression GetExpression()
		{
			StandardTimerExpression expression = ViewState["Expression"] as StandardTimerExpression;

			if (expression == null)
				expression = new StandardTimerExpression();

			int interval;
			// Text that is not a whole number falls back to the default of 10 instead of failing.
			if (Int32.TryParse(IntervalTextBox.Text, out interval))
				expression.Interval = interval;
			else
				expression.Interval = DefaultInterval;

			// The drop-down values are the unit's byte value in invariant text, as set in
			// OnPreRender; Enum.Parse accepts such numeric strings.
			expression.TimeUnits = (TimerExpressionUnits)Enum.Parse(typeof(TimerExpressionUnits), TimeUnitsDropDownList.SelectedValue);
			expression.Body = Body;

			return expression;
		}

		/// <summary>
		/// Sets the expression to the web controls
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Controls are filled from the stored expression only once, so later postbacks keep
			// what the user typed; the Expression setter clears the flag to force a refill.
			if (!Initialized)
			{
				StandardTimerExpression expression = ViewState["Expression"] as StandardTimerExpression;
				if (expression != null)
				{
					IntervalTextBox.Text = expression.Interval.ToString();
					TimeUnitsDropDownList.SelectedValue = ((Byte)expression.TimeUnits).ToString(CultureInfo.InvariantCulture);
				}
				else
				{
					IntervalTextBox.Text = DefaultInterval.ToString();
					TimeUnitsDropDownList.SelectedValue = ((Byte)TimerExpressionUnits.Seconds).ToString(CultureInfo.InvariantCulture);
				}

				Initialized = true;
			}
		}
	}
}
