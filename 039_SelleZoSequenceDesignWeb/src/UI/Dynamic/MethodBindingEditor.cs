/*
 * User control that lets a user pick a service and one of its methods from a proxy factory's
 * reflector, then edit that method's bindings in an embedded BindingEditor. The factory comes from
 * the RetrieveFactory event. The first pre-render that has a factory lists the services and
 * reselects ServiceName. That cascades to listing the methods and reselecting Signature, which
 * makes the editor rebuild its root node. The editor calls back through events for the reflector
 * and the root binding. That root is a MethodBinding made from the editor's TypeTypeBinding for
 * the current Signature and ParameterDirection. Settings live in view state, while the factory and
 * the method binding are held only in fields for the current request.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Dynamic.ComponentModel;
using SelleZo.Sequence.Dynamic.Data;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Design.Web.UI.Dynamic
{
	public class MethodBindingEditor : SequenceUserControl, IMethodBindingEditor, IBindingEditor
	{
		/// <summary>
		/// Not kept in view state, so it must be supplied again on each request, through the
		/// Factory setter or a RetrieveFactory handler.
		/// </summary>
		private IDynamicProxyFactory factory;

		/// <summary>
		/// Cache for MethodBinding; it is cleared whenever the service or signature changes, so the
		/// next read rebuilds it.
		/// </summary>
		private MethodBinding methodBinding;

		protected Panel MethodBindingPanel;
		protected PlaceHolder ServicesSelectionPlaceHolder;
		protected DropDownList ServicesDropDownList;
		protected PlaceHolder MethodsSelectionPlaceHolder;
		protected DropDownList MethodsDropDownList;
		protected Label DirectionLabel;
		protected BindingEditor BindingEditor;

		public event EventHandler<MethodPopulatingEventArgs> PopulateMethodsList;

		public event EventHandler RetrieveFactory;

		/// <summary>
		/// These forwarders call EnsureChildControls so the inner BindingEditor exists before a
		/// handler is attached to it or removed from it.
		/// </summary>
		public event EventHandler<RetrieveExpressionArgumentsEventArgs> RetrieveRuntime
		{
			add { EnsureChildControls(); BindingEditor.RetrieveRuntime += value; }
			remove { EnsureChildControls(); BindingEditor.RetrieveRuntime -= value; }
		}

		public event EventHandler<PropertyGridFilterEventArgs> FilterProperties
		{
			add { EnsureChildControls(); BindingEditor.FilterProperties += value; }
			remove { EnsureChildControls(); BindingEditor.FilterProperties -= value; }
		}

		public event EventHandler<PropertyValueChangedEventArgs> PropertyValueChanged
		{
			add { EnsureChildControls(); BindingEditor.PropertyValueChanged += value; }
			remove { EnsureChildControls(); BindingEditor.PropertyValueChanged -= value; }
		}

		public event EventHandler<PropertyValueChangingEventArgs> PropertyValueChanging
		{
			add { EnsureChildControls(); BindingEditor.PropertyValueChanging += value; }
			remove { EnsureChildControls(); BindingEditor.PropertyValueChanging -= value; }
		}

		public event EventHandler<BindingTreeNodeFilterEventArgs> FilterBindingTreeNodes
		{
			add { EnsureChildControls(); BindingEditor.FilterBindingTreeNodes += value; }
			remove { EnsureChildControls(); BindingEditor.FilterBindingTreeNodes -= value; }
		}

		/// <summary>
		/// Raises RetrieveFactory only while the field is null, and still returns null if no
		/// handler sets a factory.
		/// </summary>
		public IDynamicProxyFactory Factory
		{
			get
			{
				EnsureFactory();
				return factory;
			}
			set { factory = value; }
		}

		public string ServiceName
		{
			get { return BindingEditor.TypeName; }
			set { BindingEditor.TypeName = value; }
		}

		public string Signature
		{
			get { return ViewState.Get<string>("Signature"); }
			// The cache is dropped only on a real change, so assigning the same signature again
			// keeps the existing MethodBinding.
			set
			{
				if (Signature != value)
				{
					ViewState.Set<string>("Signature", value);
					methodBinding = null;
				}
			}
		}

		public string BindingsXml
		{
			get { return BindingEditor.BindingsXml; }
			set { BindingEditor.BindingsXml = value; }
		}

		public ParameterDirection ParameterDirection
		{
			// When nothing is stored, the default is In | Out, which is shown as Request/Response.
			get { return ViewState.Get("ParameterDirection", ParameterDirection.In | ParameterDirection.Out); }
			set { ViewState.Set<ParameterDirection>("ParameterDirection", value); }
		}

		public bool IsOneWay
		{
			get { return ViewState.Get<bool>("IsOneWay"); }
			set { ViewState.Set<bool>("IsOneWay", value); }
		}

		public CredentialType CredentialType
		{
			get { return ViewState.Get<CredentialType>("CredentialType"); }
			// Switching away from Store clears CredentialName, and switching to None also clears
			// AuthenticationType. The mutual calls with CredentialName end because each setter
			// acts only on a change. For example, setting the name "x" sets the type to Store, and
			// Store does not clear the name.
			set
			{
				if (value != CredentialType)
				{
					ViewState.Set<CredentialType>("CredentialType", value);

					if (value != CredentialType.Store)
						CredentialName = null;
					if (value == CredentialType.None)
						AuthenticationType = null;
				}
			}
		}

		public string CredentialName
		{
			get { return ViewState.Get<string>("CredentialName"); }
			set
			{
				if (value != CredentialName)
				{
					ViewState.Set<string>("CredentialName", value);
					if (!string.IsNullOrEmpty(value))
						CredentialType = CredentialType.Store;
				}
			}
		}

		public string AuthenticationType
		{
			get { return ViewState.Get<string>("AuthenticationType"); }
			set { ViewState.Set<string>("AuthenticationType", value); }
		}

		public string SelectServicesMethodName
		{
			get { return ViewState.Get<string>("SelectServicesMethodName"); }
			set { ViewState.Set<string>("SelectServicesMethodName", value); }
		}

		public string SelectMethodsMethodName
		{
			get { return ViewState.Get<string>("SelectMethodsMethodName"); }
			set { ViewState.Set<string>("SelectMethodsMethodName", value); }
		}

		/// <summary>
		/// Null when the editor's root binding is not a TypeTypeBinding; EnsureMethodBinding then
		/// leaves MethodBinding null.
		/// </summary>
		internal TypeTypeBinding Binding
		{
			get { return BindingEditor.TypeBinding as TypeTypeBinding; }
		}

		internal MethodBinding MethodBinding
		{
			get { EnsureMethodBinding(); return methodBinding; }
		}

		internal Binding SelectedBinding
		{
			get { EnsureChildControls(); return BindingEditor.SelectedBinding; }
		}

		public Unit Height
		{
			get { return ViewState.Get<Unit>("Height"); }
			set { ViewState.Set<Unit>("Height", value); }
		}

		public string CssClass
		{
			get { return ViewState.Get<string>("CssClass"); }
			set { ViewState.Set<string>("CssClass", value); }
		}

		public bool HideServicesSelection
		{
			get { return ViewState.Get<bool>("HideServicesSelection"); }
			set { ViewState.Set<bool>("HideServicesSelection", value); }
		}

		public bool HideMethodsSelection
		{
			get { return ViewState.Get<bool>("HideMethodsSelection"); }
			set { ViewState.Set<bool>("HideMethodsSelection", value); }
		}

		public bool UseMethodDataSourceBehavior
		{
			get { return ViewState.Get<bool>("UseMethodDataSourceBehavior"); }
			set { ViewState.Set<bool>("UseMethodDataSourceBehavior", value); }
		}

		/// <summary>
		/// Kept in view state so the service and method lists are built only once and survive
		/// postbacks until Invalidate resets this flag.
		/// </summary>
		private bool Initialized
		{
			get { return ViewState.Get<bool>("Initialized"); }
			set { ViewState.Set<bool>("Initialized", value); }
		}

		internal ExpressionTreeView ExpressionTreeViewInternal
		{
			get { EnsureChildControls(); return BindingEditor.ExpressionTreeViewInternal; }
		}

		/// <summary>
		/// Resetting Initialized and the factory makes the next pre-render fetch the factory again
		/// and rebuild the lists. Clearing Signature also drops the cached MethodBinding.
		/// </summary>
		public void Invalidate()
		{
			Initialized = false;
			ServiceName = string.Empty;
			Signature = string.Empty;
			IsOneWay = false;
			AuthenticationType = string.Empty;
			CredentialName = string.Empty;
			CredentialType = CredentialType.None;
			factory = null;

			BindingEditor.Invalidate();
		}

		public void Refresh()
		{
			BindingEditor.Refresh();
		}

		public void ExpandAll()
		{
			BindingEditor.ExpandAll();
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Removing the earlier IBindingEditor registration before adding this control means
			// lookups of either interface reach this control.
			SequencePage.ServiceContainer.AddService(typeof(IMethodBindingEditor), this);
			SequencePage.ServiceContainer.RemoveService(typeof(IBindingEditor));
			SequencePage.ServiceContainer.AddService(typeof(IBindingEditor), this);
		}

		protected override void CreateChildControls()
		{
			// Handlers are attached after the base call has created the child controls that they
			// attach to.
			base.CreateChildControls();

			ServicesDropDownList.SelectedIndexChanged += OnServicesDropDownListSelectedIndexChanged;
			MethodsDropDownList.SelectedIndexChanged += OnMethodsDropDownListSelectedIndexChanged;

			BindingEditor.RetrieveReflector += OnBindingEditorRetrieveReflector;
			BindingEditor.SelectRootBinding += OnBindingEditorSelectRootBinding;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Tries to obtain the factory before the check below, so a factory supplied by a
			// RetrieveFactory handler counts.
			EnsureFactory();

			if (!Initialized)
			{
				// Without a factory, the control stays uninitialized and shows empty lists, so a
				// later request with a factory still builds them.
				if (factory == null)
				{
					ServicesDropDownList.Items.Clear();
					MethodsDropDownList.Items.Clear();

					BindingEditor.ClearBindingTreeViewNodes();
				}
				else
				{
					PopulateServices();

					Initialized = true;

					if (ServicesDropDownList.Items.Count > 0)
					{
						// If the stored service is not listed, a blank entry is put first and an
						// error is shown. When nothing ends up selected, index 0 is chosen. The
						// handler is called directly because setting the selection in code does
						// not raise SelectedIndexChanged.
						if (!string.IsNullOrEmpty(ServiceName) && !ServicesDropDownList.TrySetSelectedValue(ServiceName))
						{
							ServicesDropDownList.Items.Insert(0, new ListItem());
							ShowError(string.Format("The service was not found: '{0}'", ServiceName));
						}
						if (ServicesDropDownList.SelectedIndex == -1)
							ServicesDropDownList.SelectedIndex = 0;
						OnServicesDropDownListSelectedIndexChanged(this, EventArgs.Empty);
					}
					else
					{
						this.GetService<IUIService>().ShowMessage(DesignRs.MethodBindingEditorNoServicesFound);
					}
				}
			}

			// Both flags give Request/Response; only In gives Request; only Out gives Response.
			// With neither flag, the label keeps its existing text.
			if ((ParameterDirection & (ParameterDirection.In | ParameterDirection.Out)) == (ParameterDirection.In | ParameterDirection.Out))
			{
				DirectionLabel.Text = "Request/Response";
			}
			else if ((ParameterDirection & ParameterDirection.In) == ParameterDirection.In)
			{
				DirectionLabel.Text = "Request";
			}
			else if ((ParameterDirection & ParameterDirection.Out) == ParameterDirection.Out)
			{
				DirectionLabel.Text = "Response";
			}

			if (HideServicesSelection)
			{
				ServicesSelectionPlaceHolder.Visible = false;
			}
			if (HideMethodsSelection)
			{
				MethodsSelectionPlaceHolder.Visible = false;
			}
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Applied at render time so values set at any point during the request are used.
			MethodBindingPanel.Height = Height;
			MethodBindingPanel.CssClass = CssClass;

			base.Render(writer);
		}

		/// <summary>
		/// Also called directly from OnPreRender. It takes the selected service, discards the
		/// editor's binding and the cached MethodBinding, then repeats the select-or-blank pattern
		/// for methods.
		/// </summary>
		private void OnServicesDropDownListSelectedIndexChanged(object sender, EventArgs e)
		{
			ServiceName = ServicesDropDownList.SelectedValue;
			BindingEditor.InvalidateBinding();
			methodBinding = null;

			if (!string.IsNullOrEmpty(ServiceName))
			{
				PopulateMethods();

				if (MethodsDropDownList.Items.Count > 0)
				{
					if (!string.IsNullOrEmpty(Signature) && !MethodsDropDownList.TrySetSelectedValue(Signature))
					{
						MethodsDropDownList.Items.Insert(0, new ListItem());
						ShowError(string.Format("The method was not found: '{0}'", Signature));
					}
					if (MethodsDropDownList.SelectedIndex == -1)
						MethodsDropDownList.SelectedIndex = 0;
					OnMethodsDropDownListSelectedIndexChanged(this, EventArgs.Empty);
				}
			}
		}

		private void OnMethodsDropDownListSelectedIndexChanged(object sender, EventArgs e)
		{
			// A changed Signature clears the cache, and PopulateRootNode then asks for the root
			// through SelectRootBinding, which rebuilds MethodBinding.
			Signature = MethodsDropDownList.SelectedValue;
			BindingEditor.PopulateRootNode();
		}

		private void OnBindingEditorRetrieveReflector(object sender, EventArgs e)
		{
			var f = Factory;
			if (f != null)
				BindingEditor.Reflector = f.Reflector;
		}

		private void OnBindingEditorSelectRootBinding(object sender, SelectRootBindingEventArgs e)
		{
			// Cancels when no method binding can be made, that is, when there is no signature or
			// no TypeTypeBinding.
			var binding = MethodBinding;
			if (binding == null)
			{
				e.Cancel = true;
				return;
			}
			e.RootBinding = binding;
		}

		/// <summary>
		/// Sources are tried in order: compatible data-source types when
		/// UseMethodDataSourceBehavior is on and the reflector supports it, then a parameterless
		/// instance method named by SelectServicesMethodName (public or not), then GetProxyTypes.
		/// An invoked method whose result is not an IEnumerable&lt;Type&gt; yields no items. Each
		/// item shows the short type name with the reflector's type name as its value, sorted by
		/// text. Exceptions are shown to the user, not rethrown.
		/// </summary>
		private void PopulateServices()
		{
			ServicesDropDownList.Items.Clear();
			MethodsDropDownList.Items.Clear();

			BindingEditor.ClearBindingTreeViewNodes();

			var factory = Factory;
			if (factory == null)
				return;

			var reflector = factory.Reflector;
			if (reflector == null)
				return;

			try
			{
				IEnumerable<Type> proxyTypes = null;

				if (UseMethodDataSourceBehavior)
				{
					var dsReflector = reflector as IMethodDataSourceProxyReflector;
					if (dsReflector != null)
					{
						proxyTypes = dsReflector.GetCompatibleProxyTypes();
					}
				}

				if (proxyTypes == null)
				{
					MethodInfo selectServicesMethod = null;
					if (!string.IsNullOrEmpty(SelectServicesMethodName))
					{
						selectServicesMethod = reflector.GetType().GetMethod(SelectServicesMethodName,
							BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[0], null);
					}

					if (selectServicesMethod != null)
					{
						proxyTypes = selectServicesMethod.Invoke(reflector, new object[0]) as IEnumerable<Type>;
					}
					else
					{
						proxyTypes = reflector.GetProxyTypes();
					}
				}

				if (proxyTypes != null)
				{
					foreach (var item in proxyTypes
						.ToList()
						.Select(t => new ListItem(t.Name, reflector.GetTypeName(t)))
						.OrderBy(li => li.Text).ToList())
					{
						ServicesDropDownList.Items.Add(item);
					}
				}
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

		/// <summary>
		/// Mirrors PopulateServices, except that the named method must take a single string, the
		/// service name.
		/// </summary>
		private void PopulateMethods()
		{
			MethodsDropDownList.Items.Clear();

			BindingEditor.ClearBindingTreeViewNodes();

			var factory = Factory;
			if (factory == null)
				return;

			var reflector = factory.Reflector;
			if (reflector == null)
				return;

			string serviceName = ServiceName;
			if (string.IsNullOrEmpty(serviceName))
				return;

			IEnumerable<MethodInfo> methods = null;

			if (UseMethodDataSourceBehavior)
			{
				var dsReflector = reflector as IMethodDataSourceProxyReflector;
				if (dsReflector != null)
				{
					methods = dsReflector.GetCompatibleMethods(serviceName);
				}
			}

			if (methods == null)
			{
				MethodInfo selectMethodsMethod = null;
				if (!string.IsNullOrEmpty(SelectMethodsMethodName))
				{
					selectMethodsMethod = reflector.GetType()
						.GetMethod(
							SelectMethodsMethodName,
							BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
							null,
							new[] { typeof(string) },
							null);
				}

				if (selectMethodsMethod != null)
				{
					methods = selectMethodsMethod.Invoke(reflector, new object[] { serviceName }) as IEnumerable<MethodInfo>;
				}
				else
				{
					methods = reflector.GetMethods(serviceName);
				}
			}

			// PopulateMethodsList handlers receive this list and may change it before the items
			// are built. Items are added only when some source returned methods, so additions made
			// to an empty list are not shown.
			var list = methods == null ? new List<MethodInfo>() : methods.ToList();

			if (PopulateMethodsList != null)
			{
				PopulateMethodsList(this, new MethodPopulatingEventArgs(list));
			}

			if (methods != null)
			{
				// Each item's text and value are MethodInfo.ToString(), the same string that is
				// stored as Signature and later passed to GetOrCreateMethod.
				foreach (var item in list
					.Select(m => new ListItem(m.ToString()))
					.OrderBy(li => li.Text).ToList())
				{
					MethodsDropDownList.Items.Add(item);
				}
			}
		}

		private void EnsureFactory()
		{
			if (factory == null)
			{
				OnRetrieveFactory();
			}
		}

		private void OnRetrieveFactory()
		{
			if (RetrieveFactory != null)
			{
				RetrieveFactory(this, EventArgs.Empty);
			}
		}

		string IMethodBindingEditor.ServiceName
		{
			get { return ServiceName; }
		}

		string IMethodBindingEditor.Signature
		{
			get { return Signature; }
		}

		MethodBinding IMethodBindingEditor.MethodBinding
		{
			get { return MethodBinding; }
		}

		Binding IBindingEditor.RootBinding
		{
			get { return MethodBinding; }
		}

		private void EnsureMethodBinding()
		{
			// A missing signature or TypeTypeBinding leaves the field null, so each later read
			// tries again.
			if (methodBinding == null)
			{
				if (string.IsNullOrEmpty(Signature))
					return;

				var binding = Binding;
				if (binding == null)
					return;

				methodBinding = binding.GetOrCreateMethod(Signature, ParameterDirection);
			}
		}

		/// <summary>
		/// CredentialType is set before CredentialName, so a non-empty stored name ends as Store
		/// whatever the stored type is. AuthenticationType is assigned last, so the CredentialType
		/// setter's clearing cannot wipe it.
		/// </summary>
		internal void InitFrom(MethodDefinition method)
		{
			ServiceName = method.TypeName;
			Signature = method.Signature;
			BindingsXml = method.Bindings;
			CredentialType = method.CredentialType;
			CredentialName = method.CredentialName;
			AuthenticationType = method.AuthenticationType;
			IsOneWay = method.IsOneWay;
		}

		/// <summary>
		/// Errors are passed to the page's IUIService instead of being thrown.
		/// </summary>
		private void ShowError(string error)
		{
			this.GetService<IUIService>().ShowError(error);
		}

		private void ShowError(Exception error)
		{
			this.GetService<IUIService>().ShowError(error);
		}
	}
}
