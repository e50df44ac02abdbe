namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
	using System;
	using System.Security.Permissions;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;

	using SelleZo.Sequence.Messaging;
	using SelleZo.Sequence.Runtime;

	using SelleZo.Sequence.Utility;
	using SelleZo.Sequence.Web.Security;

	/// <summary>
	/// The base class for editors of <see cref="Recipient"/>.
	/// </summary>
	[AspNetHostingPermission(System.Security.Permissions.SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public abstract class RecipientEditor : WebControl, INamingContainer, IServiceProviderEx
	{
		#region Abstract methods

		/// <summary>
		/// Gets or sets the client side script to call when the control gets focus.
		/// </summary>
		public abstract string OnClientFocus { get; set; }

		/// <summary>
		/// Updates this control state from the supplied <see cref="Recipient"/>.
		/// </summary>
		/// <param name="recipient">The <see cref="Recipient"/> to set.</param>
		public abstract void SetRecipient(Recipient recipient);

		/// <summary>
		/// Updates the supplied <see cref="Recipient"/> from this control state.
		/// </summary>
		/// <param name="recipient">The <see cref="Recipient"/> to save.</param>
		public abstract void Save(Recipient recipient);

		#endregion

		#region Virtual methods

		/// <summary>
		/// Gets the indication to whether the recipient/s this editor is capable of editing is/are editable or readonly.
		/// </summary>
		public virtual bool IsEditable
		{
			get { return true; }
		}

		/// <summary>
		/// Gets the <see cref="Recipient"/> this editor will edit.
		/// </summary>
		public Recipient Recipient { get; protected set; }

		/// <summary>
		/// Gets the <see cref="SequencePage"/> this control is on.
		/// </summary>
		public SequencePage SequencePage
		{
			// This is null when the control is hosted on a page that is not a SequencePage.
			get { return Page as SequencePage; }
		}

		/// <summary>
		/// Gets the service the provider provides.
		/// </summary>
		/// <typeparam name="T">The service type by which to identify the service.</typeparam>
		public T GetService<T>()
		{
			// A page implementing IServiceProviderEx is asked first; a SequencePage is tried only
			// if that cast fails.
			IServiceProviderEx serviceProvider = Page as IServiceProviderEx;
			if (serviceProvider != null)
			{
				return serviceProvider.GetService<T>();
			}

			SequencePage sequencePage = SequencePage;
			if (sequencePage != null)
			{
				return sequencePage.GetService<T>();
			}

			// With no provider found this returns the type default, so callers that use the result
			// directly get a NullReferenceException.
			return default(T);
		}

		/// <summary>
		/// Gets the service the provider provides.
		/// </summary>
		/// <param name="serviceType">The service type by which to identify the service.</param>
		public object GetService(Type serviceType)
		{
			IServiceProviderEx serviceProvider = Page as IServiceProviderEx;
			if (serviceProvider != null)
			{
				return serviceProvider.GetService(serviceType);
			}

			SequencePage sequencePage = SequencePage;
			if (sequencePage != null)
			{
				return sequencePage.GetService(serviceType);
			}

			return null;
		}

		/// <summary>
		/// Validates an input control.
		/// </summary>
		public virtual void Validate()
		{
		}

		#endregion
	}
}
