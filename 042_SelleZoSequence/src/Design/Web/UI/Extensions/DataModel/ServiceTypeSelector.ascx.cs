/*
 * Lets the user pick a method proxy provider, then a factory from that provider's own list editor.
 * A provider from the proxy runtime is listed only if a designer attribute on it names a web
 * designer type. The chosen provider's designer builds a list control that is placed in a
 * placeholder. When the list control reports no permission access, an error frame replaces it and
 * the name field is hidden. SelectedProviderChanged reports the outcome, and for new items the
 * name follows the selected factory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	using SelleZo.Sequence.Dynamic;
	using SelleZo.Sequence.Dynamic.Definitions;
	using SelleZo.Sequence.Dynamic.Data;
	using SelleZo.Sequence.Dynamic.Composition;
	using SelleZo.Sequence.Serialization;
	using SelleZo.Sequence.Web.Security;
	using SelleZo.Sequence.Design.Web.UI.Serialization;
	using SelleZo.Sequence.Serialization.Storages;
	using SelleZo.Sequence.Design.Web.UI.Dynamic;
	using SelleZo.Sequence.Design.Web.UI.Serialization.Storages;
	using SelleZo.Sequence.Design.Serialization.Storages;
	using SelleZo.Sequence.Web.UI.Extensions;

	public class ServiceTypeSelector : ComponentDesignerView<object>
	{
		protected DropDownList ProvidersDropDownList;
		protected PlaceHolder ProvidersPh;
		// Declared as HtmlGenericControl: Mono's System.Web has no HtmlIframe (.NET 4.5's <iframe runat="server">).
		protected HtmlGenericControl errorFrame;
		protected Label nameLabel;
		protected TextBox nameTextBox;
		protected RequiredFieldValidator nameRequiredValidator;
		protected CustomValidator NameCustomValidator;

		/// <summary>
		/// Raised after each provider switch, with false only when the list control reported no
		/// permission access.
		/// </summary>
		internal delegate void SelectedProviderChangedHandler(bool isValid);
		internal event SelectedProviderChangedHandler SelectedProviderChanged;

		public SelleZo.Sequence.Dynamic.Data.MethodDataSourceDefinition DataSourceDefinition { get; set; }
		public bool IsNew
		{
			get { return this.ViewState.Get<bool>("IsNew"); }
			set { this.ViewState.Set("IsNew", value); }
		}

		public string SelectedProviderName
		{
			get
			{
				this.EnsureChildControls();
				return this.ProvidersDropDownList.SelectedValue;
			}
		}

		public string SelectedFactoryName
		{
			get
			{
				this.EnsureChildControls();
				var factoryListEditor = this.FactoryListEditor;

				if (factoryListEditor != null)
				{
					return factoryListEditor.SelectedFactoryName;
				}

				return String.Empty;
			}
		}

		public string Name
		{
			get { return this.NameTextBox.Text; }
			set { this.NameTextBox.Text = value; }
		}

		private TextBox NameTextBox
		{
			get
			{
				this.EnsureChildControls();
				return this.nameTextBox;
			}
		}

		public string SelectedFactoryHash
		{
			get { return this.ViewState.Get<string>("SelectedFactoryHash"); }
			set { this.ViewState.Set("SelectedFactoryHash", value); }
		}

		/// <summary>
		/// Only the first control in the placeholder counts; the result is null when nothing was
		/// added, as after a permission failure.
		/// </summary>
		public IDynamicProxyFactoryListEditor FactoryListEditor
		{
			get
			{
				this.EnsureChildControls();
				if (this.ProvidersPh.Controls.Count > 0)
				{
					return this.ProvidersPh.Controls[0] as IDynamicProxyFactoryListEditor;
				}

				return null;
			}
		}

		public override void SaveTo(object component)
		{
		}

		/// <summary>
		/// Fills the drop-down only when it has no items, preselecting the definition's provider
		/// name or else the first item. DataSourceDefinition must be set before this runs, because
		/// it is dereferenced here.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			var providers = this.ProvidersDropDownList;
			if (providers.Items.Count == 0)
			{
				this.PopulateProviders();

				if (providers.Items.Count > 0)
				{
					String providerName = this.DataSourceDefinition.Method.ProviderName;

					if (!String.IsNullOrEmpty(providerName))
					{
						providers.TrySetSelectedValue(providerName);
					}
					else
					{
						providers.SelectedIndex = 0;
					}
				}
			}

			providers.SelectedIndexChanged += this.OnProvidersSelectedIndexChanged;

			// On postbacks the list editor is rebuilt here for the posted selection, so the
			// dynamically added control exists again before its state and events are processed.
			if (this.Page.IsPostBack && !String.IsNullOrEmpty(providers.SelectedValue))
			{
				this.OnProvidersSelectedIndexChanged(providers);
			}

			providers.AutoPostBack = true;
		}

		/// <summary>
		/// On the first request the editor is built here and then given the factory name from the
		/// definition's method, or null when there is no method.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (!IsPostBack)
			{
				if (!String.IsNullOrEmpty(this.ProvidersDropDownList.SelectedValue))
				{
					OnProvidersSelectedIndexChanged(this.ProvidersDropDownList, EventArgs.Empty);
					var method = this.DataSourceDefinition.Method;
					var factoryListEditor = this.FactoryListEditor;

					if (factoryListEditor != null)
					{
						factoryListEditor.SelectedFactoryName = method != null ? method.FactoryName : null;
					}
				}
			}
		}

		private void PopulateProviders()
		{
			var providers = new List<ListItem>();
			foreach (var dynamicRuntimeProvider in this.GetService<IDynamicProxyRuntime>().GetProviders())
			{
				var webDynamicRuntimeProvider = this.GetProviderDesigner(dynamicRuntimeProvider);

				if (webDynamicRuntimeProvider != null)
				{
					providers.Add(new ListItem(webDynamicRuntimeProvider.DisplayName, webDynamicRuntimeProvider.ProviderName));
				}
			}

			var dll = this.ProvidersDropDownList;
			dll.Items.Clear();
			dll.Items.AddRange(providers.OrderBy(i => i.Text).ToArray());
		}

		/// <summary>
		/// Looks for a DesignerAttribute on the provider whose base type resolves to
		/// IMethodProxyFactoryProviderWebDesigner and creates its designer type with the
		/// parameterless constructor. If several match, the last one wins; null is returned for a
		/// null provider or when none match.
		/// </summary>
		private IMethodProxyFactoryProviderWebDesigner GetProviderDesigner(IDynamicProxyFactoryProvider provider)
		{
			var optionsType = typeof(IMethodProxyFactoryProviderWebDesigner);
			Type designerType = null;

			if (provider != null)
			{
				foreach (DesignerAttribute designerAttr in TypeDescriptor.GetAttributes(provider).OfType<DesignerAttribute>())
				{
					var designerBaseType = Type.GetType(designerAttr.DesignerBaseTypeName);
					if (designerBaseType != null && designerBaseType == optionsType)
					{
						designerType = Type.GetType(designerAttr.DesignerTypeName);
					}
				}

				if (designerType != null)
				{
					return (IMethodProxyFactoryProviderWebDesigner)Activator.CreateInstance(designerType);
				}
			}

			return null;
		}

		private void OnProvidersSelectedIndexChanged(object sender, EventArgs e)
		{
			this.OnProvidersSelectedIndexChanged((DropDownList)sender);
		}

		/// <summary>
		/// Detaches from the previous editor before clearing the placeholder, so the old instance
		/// no longer updates Name. The new control takes the provider name as its ID.
		/// </summary>
		private void OnProvidersSelectedIndexChanged(DropDownList providers)
		{
			var web = this.GetProviderDesigner(this.GetService<IDynamicProxyRuntime>().GetProvider(providers.SelectedValue));

			//Clean up
			if (this.ProvidersPh.Controls.Count > 0)
			{
				var fle = this.ProvidersPh.Controls[0] as IDynamicProxyFactoryListEditor;
				if (fle != null)
				{
					fle.SelectedFactoryChanged -= this.OnServiceTypeSelectorSelectedFactoryChanged;
				}
			}

			var ph = this.ProvidersPh;
			ph.Controls.Clear();

			var listEditor = web.CreateListControl(this) as Control;
			listEditor.ID = providers.SelectedValue;

			var name = this.NameTextBox;

			// PermissionAccess of None on the list control selects the error path, in which the
			// control is never added to the placeholder.
			var permissionForbidden = (listEditor as SystemDefinitionObjectUserControl<ISystemDefinitionObject>).PermissionAccess == SelleZo.Sequence.Security.TablePermissionAccess.None;
			if (permissionForbidden)
			{
				// The message, including the provider's display name, is URL-encoded into the
				// error page's query string.
				var errorMessageUrl = VirtualPathUtility.ToAbsolute("~/Error/Custom_Error.aspx") + "?errorMessage=" + AntiXss.UrlEncode("You don't have sufficient permissions to access\n" + web.DisplayName);

				this.errorFrame.Attributes["src"] = errorMessageUrl;
				this.errorFrame.Visible = true;

				name.Text = null;

				name.Visible = nameLabel.Visible = false;
			}
			else
			{
				this.errorFrame.Visible = false;
				name.Visible = nameLabel.Visible = true;

				ph.Controls.Add(listEditor);

				var fle = listEditor as IDynamicProxyFactoryListEditor;
				if (fle != null)
				{
					fle.SelectedFactoryChanged += this.OnServiceTypeSelectorSelectedFactoryChanged;
				}
			}

			if (this.SelectedProviderChanged != null)
			{
				this.SelectedProviderChanged(!permissionForbidden);
			}
		}

		/// <summary>
		/// Only new items follow the factory name, so an existing item keeps the name it was given.
		/// </summary>
		private void OnServiceTypeSelectorSelectedFactoryChanged(object sender, EventArgs e)
		{
			if (this.IsNew)
			{
				this.Name = this.SelectedFactoryName;
			}
		}
	}
}
