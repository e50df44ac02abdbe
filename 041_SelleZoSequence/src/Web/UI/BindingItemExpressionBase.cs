/*
 * Base for the runtime expressions built from a binding item. It pairs the item with the
 * BindingExpression it belongs to, which gives access to the owner control and manager, and leaves
 * the value Type to subclasses.
 */
using System;
using System.Web;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
	internal abstract class BindingItemExpressionBase
	{

		#region Instance Fields

		private BindingItemBase bindingItem;
		private BindingExpression bindingExpression;

		#endregion

		#region Constructors

		protected BindingItemExpressionBase(BindingItemBase bindingItem, BindingExpression bindingExpression)
		{
			this.bindingItem = bindingItem;
			this.bindingExpression = bindingExpression;
		}
		#endregion

		#region Instance Properties

		internal BindingItemBase BindingItem
		{
			get { return this.bindingItem; }
		}

		internal BindingExpression BindingExpression
		{
			get { return this.bindingExpression; }
		}

		internal abstract Type Type
		{
			get;
		}
		#endregion
	}
}
