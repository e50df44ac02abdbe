using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
	/// <summary>
	/// Extends the specified control for data-binding over the <see cref="IBindableControl"/> contract.
	/// </summary>
	[Designer("SelleZo.Sequence.Web.UI.Design.BindableControlDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
	public sealed class BindableControl : DataControlExtender, IBindableControl, IReadOnlyControl
	{
		private ControlBindingExpressionManager bindingExpressionManager;
		private ControlBinding binding;

		/// <summary>
		/// Gets or sets the <see cref="Control"/> ID corresponding to the Web server control associated with the current <see cref="BindableControl"/> instance.
		/// </summary>
		/// <returns>The identifier of the bound Web server control.</returns>
		public override string TargetControlID
		{
			get
			{
				// A null control ID reads back as an empty string, matching the base class getter.
				string controlID = this.Binding.ControlID;
				if (controlID != null)
				{
					return controlID;
				}

				return string.Empty;
			}
			set
			{
				this.Binding.ControlID = value;
			}
		}

		/// <summary>
		/// Gets or sets the expression that is bound to the associated Web server control.
		/// </summary>
		/// <returns>The expression that is bound to the associated Web server control. The default is <see cref="String.Empty"/>.</returns>
		/// <exception cref="ArgumentException">The expression contains invalid characters.</exception>
		[DefaultValue("")]
		[Category("Data")]
		public string DataField
		{
			get { return this.Binding.DataField; }
			set { this.Binding.DataField = value; }
		}

		/// <summary>
		/// Gets or sets the mode of the current <see cref="BindableControl"/> instance.
		/// </summary>
		/// <returns>The mode of the <see cref="BindableControl"/>.</returns>
		/// <exception cref="InvalidEnumArgumentException">The value is not one of the <see cref="BindingMode"/> enumeration values.</exception>
		[DefaultValue(BindingMode.TwoWay)]
		[Category("Data")]
		public BindingMode Mode
		{
			get { return this.Binding.Mode; }
			set { this.Binding.Mode = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="Control"/> format expression that is used to format the value of the bound <see cref="Control"/> before displaying it.
		/// </summary>
		/// <returns>The format expression that is used to format the value of the <see cref="Control"/> before displaying it. The default is <see cref="String.Empty"/>.</returns>
		[DefaultValue("")]
		[Category("Data")]
		public string FormatString
		{
			get { return this.Binding.FormatString; }
			set { this.Binding.FormatString = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to convert empty string ("") values to null.
		/// </summary>
		/// <value>
		/// <c>true</c> if converting empty string to null; otherwise, <c>false</c>. The default is <c>false</c>.
		/// </value>
		[DefaultValue(false)]
		[Category("Data")]
		public bool ConvertEmptyStringToNull
		{
			get { return this.Binding.ConvertEmptyStringToNull; }
			set { this.Binding.ConvertEmptyStringToNull = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to html encode the bound value.
		/// </summary>
		/// <value>
		/// <c>true</c> if html encode the bound value; otherwise, <c>false</c>. The default is <c>false</c>.
		/// </value>
		[DefaultValue(false)]
		[Category("Data")]
		public bool HtmlEncode
		{
			get { return this.Binding.HtmlEncode; }
			set { this.Binding.HtmlEncode = value; }
		}

		/// <summary>
		/// Gets or sets the default value that is used by the <see cref="BindableControl"/> if the bound value is an empty string or null.
		/// </summary>
		/// <value>
		/// The default value that is used by the <see cref="BindableControl"/> if the bound value is an empty string or null. The default is <see cref="String.Empty"/>.
		/// </value>
		[DefaultValue("")]
		[Category("Data")]
		public string DefaultValue
		{
			get { return this.Binding.DefaultValue; }
			set { this.Binding.DefaultValue = value; }
		}

		/// <summary>
		/// Gets or sets the culture information of the current <see cref="BindableControl"/> instance.
		/// </summary>
		/// <value>
		/// The culture information of the current <see cref="BindableControl"/> instance.
		/// The default value is <c>null</c> which indicates that the thread culture information is to be used.
		/// </value>
		[DefaultValue(null)]
		[Category("Data")]
		public CultureInfo Culture
		{
			get { return this.Binding.Culture; }
			set { this.Binding.Culture = value; }
		}

		private ControlBinding Binding
		{
			get
			{
				// The binding is created on first use, so properties set in markup before Init are
				// kept and later handed to the expression manager.
				if (this.binding == null)
				{
					this.binding = new ControlBinding();
				}

				return this.binding;
			}
		}

		/// <summary>
		/// Determines whether the <see cref="BindableControl"/> is applicable for the specified control.
		/// </summary>
        /// <param name="control">The control.</param>
		/// <returns>
		/// <c>true</c> if the <see cref="BindableControl"/> is applicable for the specified control; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsApplicable(Control control)
		{
			if (control == null)
			{
				return false;
			}

			// Applicable only when an adapter can be created for the control, so this builds an
			// adapter and then drops it.
			return (BindableControlAdapterFactory.CreateBindableControlAdapter(control) != null);
		}

		/// <summary>
		/// Raises the <see cref="Control.Init"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// No expression manager exists at design time or off a page; every method below then
			// leaves the binding alone.
			if ((Page != null) && !this.DesignMode)
			{
				this.bindingExpressionManager = new ControlBindingExpressionManager(this.Binding, this);
			}
		}

		/// <summary>
		/// Marks the starting point at which the <see cref="BindableControl"/> should track view-state changes to its associated binding.
		/// </summary>
		protected override void TrackViewState()
		{
			base.TrackViewState();

			if (this.bindingExpressionManager != null)
			{
				this.bindingExpressionManager.TrackViewState();
			}
		}

		/// <summary>
		/// Restores view-state information from a previous request that was saved with the <see cref="SaveViewState"/> method.
		/// </summary>
		/// <param name="savedState">An <see cref="Object"/> that represents the control state to be restored.</param>
		protected override void LoadViewState(object savedState)
		{
			// A null state means neither part was saved, so only the base gets to restore.
			if (savedState == null)
			{
				base.LoadViewState(savedState);
				return;
			}

			// The state is the Pair built by SaveViewState: First holds the base state, Second the
			// binding state.
			Pair pair = (Pair)savedState;
			base.LoadViewState(pair.First);

			if ((pair.Second != null) && (this.bindingExpressionManager != null))
			{
				// Tracking is switched on before loading so that the restored binding values count
				// as changed and are saved again.
				if (this.IsTrackingViewState)
				{
					this.bindingExpressionManager.TrackViewState();
				}

				this.bindingExpressionManager.LoadViewState(pair.Second);
			}
		}

		/// <summary>
		/// Saves view-state information for the <see cref="BindableControl"/> instance to preserves its current state.
		/// </summary>
		/// <returns>An <see cref="Object"/> that contains the current view-state.</returns>
		protected override object SaveViewState()
		{
			Pair pair = new Pair();
			pair.First = base.SaveViewState();

			if (this.bindingExpressionManager != null)
			{
				pair.Second = this.bindingExpressionManager.SaveViewState();
			}

			// Returning null when both parts are empty keeps view state from storing an empty
			// pair.
			if ((pair.First == null) && (pair.Second == null))
			{
				return null;
			}

			return pair;
		}

		private void ExtractValues(IDictionary dictionary)
		{
			if (this.bindingExpressionManager != null)
			{
				this.bindingExpressionManager.ExtractValues(dictionary);
			}
		}

		private void EnsureReadOnly()
		{
			if (this.bindingExpressionManager != null)
			{
				this.bindingExpressionManager.BindableControlAdapter.EnsureReadOnly();
			}
		}

		#region IBindableControl Members

		/// <summary>
		/// Extracts, or retrieves, the control value from the control and places it in the specified dictionary. 
		/// </summary>
		/// <param name="dictionary">An <see cref="IOrderedDictionary"/> that represents the contents of a control.</param>
		void IBindableControl.ExtractValues(IOrderedDictionary dictionary)
		{
			ExtractValues(dictionary);
		}

		void IReadOnlyControl.EnsureReadOnly()
		{
			EnsureReadOnly();
		}

		#endregion
	}
}
