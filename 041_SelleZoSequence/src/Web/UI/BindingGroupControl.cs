/*
 * Non-visual control that holds bindings declared as an inner property and takes part in two-way
 * data binding as an IBindableControl. In OnInit it creates a BindingExpressionManager for those
 * bindings. It then forwards ExtractValues and view state tracking, loading and saving to that
 * manager. Its view state is a Pair of the base control's state and the manager's state.
 */
using System;
using System.Web.UI;
using SelleZo.Sequence.Utility;
using System.ComponentModel;
using System.Collections.Specialized;

namespace SelleZo.Sequence.Web.UI
{
	[NonVisualControlAttribute()]
	[ParseChildren(true)]
	[Bindable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class BindingGroupControl : Control, IBindableControl
	{
		#region Instance Fields

		private BindingCollection bindings;
		private BindingExpressionManager bindingExpressionManager;

		#endregion

		#region Constructors

		public BindingGroupControl()
		{
		}

		#endregion

		#region Instance Properties

		[Browsable(false)]
		[DefaultValue(null)]
		[MergableProperty(false)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public BindingCollection Bindings
		{
			get
			{
				// Created on first access so Bindings never returns null, and page parsing can add
				// items to it.
				if (this.bindings == null)
					this.bindings = new BindingCollection();
				return this.bindings;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override bool EnableTheming
		{
			get
			{
				return base.EnableTheming;
			}
			set
			{
				base.EnableTheming = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override string SkinID
		{
			get
			{
				return base.SkinID;
			}
			set
			{
				base.SkinID = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}

		#endregion

		#region Instance Methods

		#region IBindableControl Members

		public void ExtractValues(IOrderedDictionary dictionary)
		{
			// The manager is null when there are no bindings, no page, or design mode; the
			// dictionary is then left untouched.
			if (this.bindingExpressionManager != null)
				this.bindingExpressionManager.ExtractValues(dictionary);
		}

		#endregion

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Skipped in the designer and when the control is not on a page; with an empty
			// Bindings list Create returns null.
			if (this.Page != null && !this.DesignMode)
				this.bindingExpressionManager = BindingExpressionManager.Create(this, this.Bindings);
		}

		protected override void TrackViewState()
		{
			base.TrackViewState();

			// OnInit runs before view state tracking starts, so a manager created there already
			// exists at this point.
			if (this.bindingExpressionManager != null)
				this.bindingExpressionManager.TrackViewState();
		}

		protected override void LoadViewState(object savedState)
		{
			// Null means SaveViewState found nothing to store in either part.
			if (savedState == null)
			{
				base.LoadViewState(savedState);
				return;
			}

			// Assumes the state is the Pair produced by SaveViewState.
			Pair pairContents = (Pair) savedState;
			base.LoadViewState(pairContents.First);

			if (pairContents.Second != null)
			{
				if (this.bindingExpressionManager != null)
					this.bindingExpressionManager.LoadViewState(pairContents.Second);
			}
		}

		protected override object SaveViewState()
		{
			Pair pairContents = new Pair();
			pairContents.First = base.SaveViewState();

			if (this.bindingExpressionManager != null)
				pairContents.Second = this.bindingExpressionManager.SaveViewState();

			// Example: no base state and a manager not yet initialized gives two nulls, so nothing
			// is stored at all.
			if ((pairContents.First == null) && (pairContents.Second == null))
			{
				return null;
			}
			return pairContents;
		}
		#endregion
	}
}
