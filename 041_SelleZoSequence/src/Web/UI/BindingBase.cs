/*
 * Abstract binding between a source item and a target item with a direction mode. Subclasses
 * supply both items, and CreateExpression turns the binding into the BindingExpression that a
 * manager drives at runtime.
 */
using System.ComponentModel;

namespace SelleZo.Sequence.Web.UI
{
	public abstract class BindingBase
	{

		#region Instance Fields

		/// <summary>
		/// DefaultValue on Mode only tells designers and serializers the default; it does not set
		/// this field.
		/// </summary>
		private BindingMode mode;

		#endregion


		#region Constructors

		protected BindingBase()
		{
		}

		#endregion

		#region Instance Properties

		[DefaultValue(BindingMode.TwoWay)]
		[Category("Data")]
		public BindingMode Mode
		{
			get { return this.mode; }
			set { this.mode = value; }
		}

		internal abstract SourceBindingItemBase SourceBindingItemBase
		{
			get;
		}

		internal abstract TargetBindingItemBase TargetBindingItemBase
		{
			get;
		}

		#endregion

		#region Instance Methods

		internal virtual BindingExpression CreateExpression(BindingExpressionManager manager)
		{
			return new BindingExpression(this, manager);
		}

		#endregion
	}
}
