/*
 * Owns the binding expressions of one control and drives them through the page lifecycle. Create
 * picks a shape by binding count: no manager for zero bindings, a single-expression manager for
 * one, a list-based manager for more. On the owner's Load, when the bound control adapter reports
 * Insert mode and initial values were not yet applied, it pushes initial values and records that
 * in a flag that survives through view state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using SelleZo.Sequence.Utility;


namespace SelleZo.Sequence.Web.UI
{
	internal abstract class BindingExpressionManager: IStateManager
	{

		#region Instance Fields

		private bool isTrackingViewState;
		private bool isInitialized;

		private BoundControlAdapter boundControlAdapter;
		private System.Web.UI.Control owner;

		#endregion

		#region Constructors

		protected BindingExpressionManager(System.Web.UI.Control owner)
		{
			this.owner = owner;

			// The adapter may be null; each use below checks for that.
			this.boundControlAdapter = BoundControlManager.GetBoundControlAdapter(this.owner);
			// Reads the owner directly; Create guards against null, but direct subclass
			// construction must pass a non-null owner.
			this.owner.Load += OnLoad;
		}

		#endregion

		#region Instance Properties

		internal System.Web.UI.Control Owner
		{
			get { return this.owner; }
		}

		internal BoundControlAdapter BoundControlAdapter
		{
			get { return this.boundControlAdapter; }
		}



		#endregion

		#region Abstract Instance Methods

		internal abstract void SetInitialValues();

		internal abstract void ExtractValues(IDictionary values);

		#endregion

		#region IStateManager Members

		internal void LoadViewState(object state)
		{
			// Expects the boxed bool written by SaveViewState; null leaves the flag unchanged.
			if (state != null)
				this.isInitialized = (bool) state;
		}

		internal object SaveViewState()
		{
			// Only a true flag is saved. False gives null, so nothing is stored until initial
			// values have been applied.
			if (this.isInitialized)
				return this.isInitialized;

			return null;
		}

		internal void TrackViewState()
		{
			// This flag is only reported through IStateManager.IsTrackingViewState.
			this.isTrackingViewState = true;
		}
		#endregion

		#region Static Methods

		internal static BindingExpressionManager Create(System.Web.UI.Control owner, BindingCollection bindings)
		{
			Guard.ArgumentNotNull("owner", owner);
			Guard.ArgumentNotNull("bindings", bindings);

			// Callers must handle a null manager; BindingGroupControl checks for it.
			if (bindings.Count == 0)
				return null;
				
			if (bindings.Count == 1)
			{
                return new SingleBindingExpressionManager(bindings[0], owner);
			}
			else
			{
                return new CollectionBindingExpressionManager(bindings, owner);
			}
		}

		internal static BindingExpressionManager Create(System.Web.UI.Control owner, BindingBase binding)
		{
			Guard.ArgumentNotNull("owner", owner);			
			Guard.ArgumentNotNull("binding", binding);
					
            return new SingleBindingExpressionManager(binding, owner);
		}

		#endregion

		#region Private Instance Methods

		private void OnLoad(Object sender, EventArgs e)
		{
			// Needs all three: not yet initialized, an adapter present, and the owner in Insert
			// mode.
			if (!this.isInitialized && this.boundControlAdapter != null && this.boundControlAdapter.GetMode(owner) == BoundControlMode.Insert)
			{
				this.SetInitialValues();
				// Set after the push so SaveViewState persists true; on a later postback
				// LoadViewState restores it before Load, and this branch is skipped.
				this.isInitialized = true;
			}
		}
		#endregion

		#region IStateManager Members

		bool IStateManager.IsTrackingViewState
		{
			get { return this.isTrackingViewState; }
		}

		void IStateManager.LoadViewState(object state)
		{
			this.LoadViewState(state);
		}

		object IStateManager.SaveViewState()
		{
			return this.SaveViewState();
		}

		void IStateManager.TrackViewState()
		{
			this.TrackViewState();
		}

		#endregion

		#region Nested Types

		private class SingleBindingExpressionManager : BindingExpressionManager
		{
			#region Instance Fields

			private BindingExpression bindingExpression;

			#endregion

			#region Constructors

			internal SingleBindingExpressionManager(BindingBase binding, System.Web.UI.Control owner)
				: base(owner)
			{
				// The base constructor has already run, so the expression can reach Owner and
				// BoundControlAdapter through this manager.
				this.bindingExpression = binding.CreateExpression(this);
			}

			#endregion

			#region Instance Methods

			internal override void SetInitialValues()
			{
				this.bindingExpression.SetInitialValues();
			}

			internal override void ExtractValues(IDictionary values)
			{
				this.bindingExpression.ExtractValues(values);
			}

			#endregion
		}

		private class CollectionBindingExpressionManager : BindingExpressionManager
		{
			#region Instance Fields

			private IList<BindingExpression> bindingExpressions;

			#endregion

			#region Constructors

			internal CollectionBindingExpressionManager(BindingCollection bindings, System.Web.UI.Control owner)
				: base(owner)
			{
				// Expressions are kept in collection order, and both SetInitialValues and
				// ExtractValues visit them in that order.
				this.bindingExpressions = new List<BindingExpression>();
				foreach (BindingBase binding in bindings)
					this.bindingExpressions.Add(binding.CreateExpression(this));
			}

			#endregion

			#region Instance Methods

			internal override void SetInitialValues()
			{
				foreach (BindingExpression bindingExpression in this.bindingExpressions)
					bindingExpression.SetInitialValues();
			}

			internal override void ExtractValues(IDictionary values)
			{
				foreach (BindingExpression bindingExpression in this.bindingExpressions)
					bindingExpression.ExtractValues(values);
			}
			#endregion
		}

		#endregion
	}
}
