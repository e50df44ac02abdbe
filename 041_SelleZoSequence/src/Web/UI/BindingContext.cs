/*
 * Carries what one binding evaluation needs: the owning expression, the current data item and a
 * cache slot for target item expressions that callers may fill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
	public sealed class BindingContext
	{
		#region Instance Fields

		private BindingExpression bindingExpression;
		private IDictionary targetBindingItemExpressionCache;
		private object dataItem;

		#endregion

		#region Constructors

		internal BindingContext(BindingExpression bindingExpression, object dataItem)
		{
			this.bindingExpression = bindingExpression;
			this.dataItem = dataItem;
		}

		#endregion

		#region Instance Properties

		public object DataItem
		{
			get { return this.dataItem; }
		}

		/// <summary>
		/// SetInitialValues builds its context with a null data item, so this is false there;
		/// ExtractValues may also pass null when the container has no data item.
		/// </summary>
		public Boolean InBinding
		{
			get { return dataItem != null; }
		}

		internal BindingExpression BindingExpression
		{
			get { return this.bindingExpression; }
		}

		internal BindingManager BindingManager
		{
			// Forwards through the expression, so this is null when the owner has no bound control
			// adapter.
			get { return this.bindingExpression.BindingManager; }
		}

		internal IDictionary TargetBindingItemExpressionCache
		{
			get
			{
				return this.targetBindingItemExpressionCache;
			}
			set
			{
				this.targetBindingItemExpressionCache = value;
			}
		}
		#endregion
	}
}
