/*
 * Base class for the per-type editors. It keeps the edited list in view state, builds the value
 * controls and then the validation controls on demand, and reports changes through
 * PickerListValueChanged after all postback events have run.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker
{
	public abstract class RecipientPickerListSourceEditor : Panel, INamingContainer
	{
		/// <summary>
		/// Subclasses set this in control event handlers, and it is checked at LoadComplete.
		/// </summary>
		protected bool hasChanges;

		internal abstract Type SupportedListType { get; }

		public event EventHandler<EventArgs> PickerListValueChanged;

		internal virtual RecipientPickerList PickerList
		{
			get
			{
				return this.ViewState.Get<RecipientPickerList>("List");
			}
			set
			{
				// Child controls must exist before Initialize copies the list's values into them.
				EnsureChildControls();
				ViewState.Set("List", value);
				Initialize(value);
			}
		}

		/// <summary>
		/// Creates the list value controls.
		/// </summary>
		protected abstract void CreateListValueControls();

		/// <summary>
		/// Creates the validation controls.
		/// </summary>
		protected virtual void CreateValidationControls()
		{
		}

		/// <summary>
		/// Initializes the editor controls with the specified list.
		/// </summary>
		/// <param name="list">The list.</param>
		protected virtual void Initialize(RecipientPickerList list)
		{
		}

		protected override void OnLoad(System.EventArgs e)
		{
			// force PickerListValueChanged event to be handled at the end of page life cycle
			Page.LoadComplete += OnPageLoadComplete;
		}

		protected override void CreateChildControls()
		{
			CreateListValueControls();
			CreateValidationControls();
		}

		protected virtual void OnPickerListValueChanged()
		{
			if (PickerListValueChanged != null)
			{
				PickerListValueChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Postback change events fire after Load and before LoadComplete, so by this point every
		/// handler has had its chance to set hasChanges.
		/// </summary>
		private void OnPageLoadComplete(object sender, EventArgs e)
		{
			if (hasChanges)
			{
				OnPickerListValueChanged();
			}
		}
	}
}
