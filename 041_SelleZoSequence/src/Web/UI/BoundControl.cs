using System;
using System.ComponentModel;
using System.Web.UI;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
	/// <summary>
	/// Extends the specified control over the <see cref="IBindableControl"/> contract.
	/// </summary>
	[Designer("SelleZo.Sequence.Web.UI.Design.BoundControlDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
	public class BoundControl : DataControlExtender
	{
		private BoundControlAdapter boundControlAdapter;

		/// <summary>
		/// Gets or sets the <see cref="Control"/> ID corresponding to the Web server control associated with the current <see cref="BoundControl"/> instance.
		/// </summary>
		/// <returns>The identifier of the bound Web server control.</returns>
		[TypeConverter(typeof(BoundControlTargetControlIDConverter))]
		public override string TargetControlID
		{
			get { return base.TargetControlID; }
			set { base.TargetControlID = value; }
		}

		internal BoundControlAdapter BoundControlAdapter
		{
			get { return this.boundControlAdapter; }
		}

		/// <summary>
		/// Determines whether the <see cref="BoundControl"/> is applicable for the specified control.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <returns>
		/// <c>true</c> if the <see cref="BoundControl"/> is applicable for the specified control;
		/// otherwise, <c>false</c>.
		/// </returns>
		public static bool IsApplicable(Control control)
		{
			if (control == null)
			{
				return false;
			}

			// Checks by the control's type alone, without creating an adapter.
			return CanCreateBoundControlAdapter(control);
		}

		/// <summary>
		/// Raises the <see cref="Control.Init"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
		protected override void OnInit(EventArgs e)
	{
		// The adapter is created before base.OnInit, so it already exists while the Init event is
		// raised; reading TargetControl throws when the ID is empty or unknown.
		if ((Page != null) && !this.DesignMode)
		{
			Control targetControl = TargetControl;
			this.boundControlAdapter = CreateBoundControlAdapter(targetControl);

			// A target type with no adapter fails at Init rather than leaving the extender inert.
			if (this.boundControlAdapter == null)
			{
				throw ThrowUtilEx.WebBoundControlTargetControlTypeIsNotSupported(ID, targetControl.GetType());
			}

			this.boundControlAdapter.Init(this);
		}

		base.OnInit(e);
	}

		private static bool CanCreateBoundControlAdapter(Control control)
		{
			return BoundControlAdapterFactory.CanCreateBoundControlAdapter(control.GetType());
		}

		private static BoundControlAdapter CreateBoundControlAdapter(Control control)
		{
			return BoundControlAdapterFactory.CreateBoundControlAdapter(control);
		}
	}
}
