namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
	using System;

	using System.Security.Permissions;

	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	using SelleZo.Sequence.Messaging;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Web.Security;
	using SelleZo.Sequence.Design.Web.UI;

	/// <summary>
	/// The base class for editors of a <see cref="Recipient"/>'s role.
	/// </summary>
	[AspNetHostingPermission(System.Security.Permissions.SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public abstract class RoleEditor : WebControl, INamingContainer, IServiceProviderEx
	{
		#region Fields

		private HierarchyEditor hierarchyEditor;

		#endregion

		#region Abstract methods

		/// <summary>
		/// Gets or sets the client side script to call when the control gets focus.
		/// </summary>
		public abstract string OnClientFocus { get; set; }

		/// <summary>
		/// Updates this control state from the supplied <see cref="Recipient"/>.
		/// </summary>
		/// <param name="recipient">The <see cref="Recipient"/> to set.</param>
		public abstract void SetRole(Recipient recipient);

		/// <summary>
		/// Updates the supplied <see cref="Recipient"/> from this control state.
		/// </summary>
		/// <param name="recipient">The <see cref="Recipient"/> to save.</param>
		public abstract void Save(Recipient recipient);

		#endregion

		#region Methods

		/// <summary>
		/// Gets the <see cref="SequencePage"/> this control is on.
		/// </summary>
		public SequencePage SequencePage
		{
			get { return Page as SequencePage; }
		}

		/// <summary>
		/// Gets or sets the <see cref="HierarchyEditor"/> associated with the <see cref="RoleEditor"/>.
		/// </summary>
		protected HierarchyEditor HierarchyEditor
		{
			get
			{
				if (hierarchyEditor == null)
				{
					// Only the UniqueID is kept in view state, so after a postback the editor is
					// found again by searching the page.
					string hierarchyEditorId = ViewState.Get<string>("HierarchyEditorId");
					if (!String.IsNullOrWhiteSpace(hierarchyEditorId))
					{
						// The lookup result is cached in the field; a failed search returns null
						// and is retried on the next access.
						hierarchyEditor = Page.FindControlRecursive<HierarchyEditor>(hierarchyEditorId);
					}
				}

				return hierarchyEditor;
			}

			private set
			{
				hierarchyEditor = value;

				// A null value throws here because UniqueID is read, so a hierarchy editor must
				// always be given.
				ViewState.Set("HierarchyEditorId", hierarchyEditor.UniqueID);
			}
		}

		/// <summary>
		/// Gets the service the provider provides.
		/// </summary>
		/// <typeparam name="T">The service type by which to identify the service.</typeparam>
		public T GetService<T>()
		{
			// The page's own service provider takes priority over the SequencePage lookup.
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

		#endregion

		#region Public methods

		/// <summary>
		/// Synchronizes the role editor with the hierarchy editor.
		/// </summary>
		/// <param name="hierarchyEditor">The hierarchy editor to synchronize with.</param>
		public virtual void SynchronizeWithHierarchyEditor(HierarchyEditor hierarchyEditor)
		{
			// Subclasses that override this should call the base so the hierarchy editor is stored
			// and survives postbacks.
			HierarchyEditor = hierarchyEditor;
		}

		#endregion
	}
}
