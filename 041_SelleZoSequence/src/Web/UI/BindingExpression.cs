/*
 * Runtime form of one binding. It builds the target and source item expressions from the binding,
 * then moves values between them. SetInitialValues, SetValues and HandleControlDataBinding read
 * the source expression and write a target. ExtractValues reads the target and hands the value to
 * the source expression, which stores it in a dictionary. The data item is taken from the owner
 * control's binding container.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Compilation;

namespace SelleZo.Sequence.Web.UI
{
	internal class BindingExpression
	{
        #region Instance Fields

		private BindingExpressionManager bindingExpressionManager;
		private BindingBase binding;
		private SourceBindingItemExpressionBase sourceBindingExpressionBase;
		private TargetBindingItemExpressionBase targetBindingExpressionBase;

        #endregion

        #region Constructors

		internal BindingExpression(BindingBase binding, BindingExpressionManager manager)
		{
			Guard.ArgumentNotNull("binding", binding);
			Guard.ArgumentNotNull("manager", manager);

			this.binding = binding;
            
            this.bindingExpressionManager = manager;

			// Both item expressions receive this object before the constructor finishes, so while
			// the target expression is being created the source expression field is still null.
			this.targetBindingExpressionBase = binding.TargetBindingItemBase.CreateExpression(this);
			this.sourceBindingExpressionBase = binding.SourceBindingItemBase.CreateExpression(this);
		}
		#endregion

		#region Instance Properties

		internal BindingBase Binding
		{
			get { return this.binding; }
		}

		internal SourceBindingItemExpressionBase SourceBindingExpression
		{
			get { return sourceBindingExpressionBase; }
		}

		internal TargetBindingItemExpressionBase TargetBindingExpression
		{
			get { return this.targetBindingExpressionBase; }
		}

		internal System.Web.UI.Control Owner
		{
			get { return this.bindingExpressionManager.Owner; }
		}

		internal BoundControlAdapter BoundControlAdapter
		{
			get { return this.bindingExpressionManager.BoundControlAdapter; }
		}

		internal BindingManager BindingManager
		{
			get
			{
				var boundControlAdapter = this.BoundControlAdapter;
				// Null when the manager found no bound control adapter for the owner.
				return boundControlAdapter == null ? null : boundControlAdapter.BindingManager;
			}
		}
		#endregion

		#region Instance Methods

		internal void SetInitialValues()
		{
			// Skips the data-item lookup, so this works even when the owner has no binding
			// container; the null data item makes InBinding false.
			this.SetValues(CreateBindingContext(null));
		}

		internal void SetValues()
		{
            object bindingDataItem = this.GetBindingDataItem();
			// Nothing is pushed when the container has no data item, for example before it is
			// data-bound.
			if (bindingDataItem != null)
				this.SetValues(CreateBindingContext(bindingDataItem));
		}

		internal void ExtractValues(IDictionary dictionary)
		{
			// OneWay bindings never write back; every other mode extracts.
			if (this.binding.Mode != BindingMode.OneWay)
			{
                object bindingDataItem = this.GetBindingDataItem();
				// Extraction goes ahead even when the data item is null.
				this.ExtractValues(dictionary, CreateBindingContext(bindingDataItem));
			}
		}

		internal void HandleControlDataBinding(TargetBindingItemExpression targetBindingItemExpression)
		{
            object bindingDataItem = this.GetBindingDataItem();
			if (bindingDataItem != null)
				this.HandleControlDataBinding(targetBindingItemExpression, CreateBindingContext(bindingDataItem));
		}

        internal bool ShouldUseDefaultBindingValue(Control control)
        {
            // For OneWayToSource the source never feeds the target, so the default value applies.
            if (this.Binding.Mode == BindingMode.OneWayToSource) return true;

            var boundControlAdapter = this.BoundControlAdapter;
            // A control in Insert mode also uses the default, since there is no existing record to
            // display.
            if (boundControlAdapter != null && boundControlAdapter.GetMode(control) == BoundControlMode.Insert) return true;

            
            return false;
        }


		protected virtual void HandleControlDataBinding(TargetBindingItemExpression targetBindingItemExpression, BindingContext context)
		{
			// Writes to the target item expression that was passed in, not to the one this binding
			// owns.
			targetBindingItemExpression.SetValue(this.sourceBindingExpressionBase.GetValue(context), context);
		}

		protected virtual void SetValues(BindingContext context)
		{
			this.targetBindingExpressionBase.SetValue(this.sourceBindingExpressionBase.GetValue(context), context);
		}

		protected virtual void ExtractValues(IDictionary dictionary, BindingContext context)
		{
			// Reverse direction: the target's current value is stored into the dictionary by the
			// source expression.
			this.sourceBindingExpressionBase.SetValue(dictionary, this.targetBindingExpressionBase.GetValue(context), context);
		}

		private BindingContext CreateBindingContext(object dataItem)
		{
			return new BindingContext(this, dataItem);
		}

		private object GetBindingDataItem()
		{
			System.Web.UI.Control control = this.Owner;

			// Any call that needs a data item throws here when the owner has no binding container.
			System.Web.UI.Control bindingContainer = control.BindingContainer;
			if (bindingContainer == null)
			{
                throw ThrowUtilEx.WebBindingControlDoesNotHaveBindingContainer(control.ID);
			}

			// Returns the container's current data item, or null when it has none.
			return DataBinder.GetDataItem(bindingContainer);
		}

		#endregion
	}
}
