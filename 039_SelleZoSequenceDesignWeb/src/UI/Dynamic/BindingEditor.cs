/*
 * Edits a tree of bindings for one type and shows it through three child controls: a tree view, a
 * property grid and an expression tree view. The type binding is built lazily from a reflector and
 * a type name. The reflector is pulled through the RetrieveReflector event when none has been
 * assigned. Any stored bindings XML is then loaded into the new binding. The tree view asks for
 * its root through RetrieveRootBinding, and selecting a node fills the property grid and sets up
 * the expression tree view. Flags live in ViewState, and the current bindings travel between
 * requests as XML in a second view-state slot.
 */
namespace SelleZo.Sequence.Design.Web.UI.Dynamic
{
    using SelleZo.Sequence.Design.Web.UI.Expressions;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Diagnostics;
    using SelleZo.Sequence.Dynamic;
    using SelleZo.Sequence.Dynamic.ComponentModel;
    using System;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Web.Utility;
    using SelleZo.Sequence.Utility;

    public class BindingEditor : SequenceUserControl, IBindingEditor
    {
        #region Fields

        /// <summary>
        /// Serialized bindings, applied to typeBinding only when that binding is first built; also
        /// the fallback value written to view state while no typeBinding exists.
        /// </summary>
        private string bindingsXml;
        private IDynamicProxyReflector reflector;
        /// <summary>
        /// Lazily built cache behind the TypeBinding property. It stays null until a reflector, a
        /// type name and a resolvable type are all available, and InvalidateBinding resets it.
        /// </summary>
        private TypeBinding typeBinding;
        protected System.Web.UI.HtmlControls.HtmlGenericControl StylesConstrol;
        protected HiddenField BindingTreeViewX;
        protected HiddenField BindingTreeViewY;
        protected Panel BindingTreeViewContainer;
        protected BindingTreeView BindingTreeView;
        protected PropertyGrid BindingProperties;
        protected PlaceHolder ExpressionTreeViewContainer;
        protected ExpressionTreeView ExpressionTreeView;
        protected Button RefreshButton;

        #endregion Fields

        #region Properties

        public string BindingsXml
        {
            get { return bindingsXml; }
            set { bindingsXml = value; }
        }

        public string TypeName
        {
            get { return ViewState.Get<string>("TypeName"); }
            // Changing the name does not clear the cached typeBinding; call InvalidateBinding so
            // the next read of TypeBinding resolves the new name.
            set
            {
                if (TypeName != value)
                {
                    ViewState.Set("TypeName", value);
                }
            }
        }

        public IDynamicProxyReflector Reflector
        {
            // When no reflector is set, raises RetrieveReflector, whose handler is expected to
            // assign Reflector; with no handler or no assignment this returns null.
            get
            {
                EnsureReflector();
                return this.reflector;
            }
            set { this.reflector = value; }
        }

        public TypeBinding TypeBinding
        {
            // Can return null: when the reflector or TypeName is missing, when the type cannot be
            // resolved, or when Binding.CreateType yields something other than a TypeTypeBinding.
            get
            {
                EnsureTypeBinding();
                return this.typeBinding;
            }
        }

        public bool UseProxyTypes
        {
            get { return ViewState.Get<bool>("UseProxyTypes"); }
            set { ViewState.Set("UseProxyTypes", value); }
        }

        public bool AutoPopulateRootNode
        {
            // Defaults to true, so the first PreRender fills the tree unless a caller turns this
            // off.
            get { return ViewState.Get<bool>("AutoPopulateRootNode", true); }
            set { ViewState.Set("AutoPopulateRootNode", value); }
        }

        internal Binding SelectedBinding
        {
            get
            {
                EnsureChildControls();
                return BindingTreeView.SelectedBinding;
            }
        }

        internal ExpressionTreeView ExpressionTreeViewInternal
        {
            get
            {
                EnsureChildControls();
                return ExpressionTreeView;
            }
        }

        /// <summary>
        /// Persisted flag that limits the automatic root population in OnPreRender to the first
        /// render after creation or after Invalidate.
        /// </summary>
        private bool Initialized
        {
            get { return ViewState.Get<bool>("Initialized"); }
            set { ViewState.Set("Initialized", value); }
        }

        #endregion Properties

        #region Events

        public event EventHandler RetrieveReflector;

        /// <summary>
        /// Each forwarding event calls EnsureChildControls first, so the child control field exists
        /// before a handler is attached to or removed from it.
        /// </summary>
        public event EventHandler<RetrieveExpressionArgumentsEventArgs> RetrieveRuntime
        {
            add
            {
                EnsureChildControls();
                ExpressionTreeView.RetrieveRuntime += value;
            }
            remove
            {
                EnsureChildControls();
                ExpressionTreeView.RetrieveRuntime -= value;
            }
        }

        public event EventHandler<PropertyGridFilterEventArgs> FilterProperties
        {
            add
            {
                EnsureChildControls();
                BindingProperties.FilterProperties += value;
            }
            remove
            {
                EnsureChildControls();
                BindingProperties.FilterProperties -= value;
            }
        }

        public event EventHandler<PropertyValueChangedEventArgs> PropertyValueChanged
        {
            add
            {
                EnsureChildControls();
                BindingProperties.PropertyValueChanged += value;
            }
            remove
            {
                EnsureChildControls();
                BindingProperties.PropertyValueChanged -= value;
            }
        }

        public event EventHandler<PropertyValueChangingEventArgs> PropertyValueChanging
        {
            add
            {
                EnsureChildControls();
                BindingProperties.PropertyValueChanging += value;
            }
            remove
            {
                EnsureChildControls();
                BindingProperties.PropertyValueChanging -= value;
            }
        }

        public event EventHandler<BindingTreeNodeFilterEventArgs> FilterBindingTreeNodes
        {
            add
            {
                EnsureChildControls();
                BindingTreeView.FilterNodes += value;
            }
            remove
            {
                EnsureChildControls();
                BindingTreeView.FilterNodes -= value;
            }
        }

        /// <summary>
        /// Raised while the tree view asks for its root. A handler can set Cancel to show no root,
        /// or set RootBinding to replace the default TypeBinding.
        /// </summary>
        public event EventHandler<SelectRootBindingEventArgs> SelectRootBinding;

        #endregion Events

        #region Methods

        /// <summary>
        /// Clearing Initialized makes the next OnPreRender repopulate the root when
        /// AutoPopulateRootNode is on. The cached typeBinding is kept, and SaveViewState still
        /// serializes it when present.
        /// </summary>
        public void Invalidate()
        {
            this.Initialized = false;
            this.bindingsXml = null;
        }

        /// <summary>
        /// Repopulates with the tree view's current RootBinding left as it is, unlike
        /// PopulateRootNode.
        /// </summary>
        public void Refresh()
        {
            BindingTreeView.PopulateRootNode();
        }

        public void ExpandAll()
        {
            BindingTreeView.ExpandAll();
        }

        public void PopulateRootNode()
        {
            // Clears the root first, so the populate call does not start from the previous root
            // binding.
            BindingTreeView.RootBinding = null;
            BindingTreeView.PopulateRootNode();
        }

        internal void InvalidateBinding()
        {
            this.typeBinding = null;
        }

        internal void ClearBindingTreeViewNodes()
        {
            BindingTreeView.Nodes.Clear();
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Registers itself in the page service container only when no IBindingEditor service
            // is found, so the first editor registered stays the one other code resolves.
            IBindingEditor editor = GetService<IBindingEditor>();
            if (editor == null)
            {
                SequencePage.ServiceContainer.AddService(typeof(IBindingEditor), this);
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            BindingTreeView.RetrieveRootBinding += OnBindingTreeViewRetrieveRootBinding;
            BindingTreeView.SelectedNodeChanged += OnBindingTreeViewSelectedNodeChanged;

            BindingProperties.RetrieveSelectedObject += OnBindingPropertiesRetrieveSelectedObject;
            BindingProperties.RefreshView += OnBindingPropertiesRefreshView;

            RefreshButton.Click += OnRefreshButtonClick;
        }

        /// <summary>
        /// savedState is the two-element array built by SaveViewState: slot 0 holds the base state,
        /// and slot 1 holds the bindings XML or null.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
                object[] states = (object[])savedState;
                if (states[0] != null)
                {
                    base.LoadViewState(states[0]);
                }
                if (states[1] != null)
                {
                    bindingsXml = (string)states[1];
                }
            }
        }

        protected override object SaveViewState()
        {
            object[] states = new object[2];
            states[0] = base.SaveViewState();
            // The live typeBinding is preferred so that edits made during this request are what
            // gets stored; bindingsXml is only a fallback, and slot 1 stays null when neither is
            // set.
            if (typeBinding != null)
            {
                states[1] = this.typeBinding.ToString();
            }
            else if (!string.IsNullOrEmpty(this.bindingsXml))
            {
                states[1] = this.bindingsXml;
            }
            return states;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The stylesheet link gets a fingerprinted URL from UrlUtility.GetFingerprint.
            StylesConstrol.Attributes["href"] = UrlUtility.GetFingerprint("~/Web/UI/Resources/Styles/Dynamic/MethodBindingEditorStyle.css");

            UIExtensions.RegisterControlOnClient(this, RefreshButton);
            UIExtensions.RegisterControlOnClient(this, BindingTreeViewX);
            UIExtensions.RegisterControlOnClient(this, BindingTreeViewY);
            UIExtensions.RegisterControlOnClient(this, BindingTreeViewContainer);

            if (!Initialized)
            {
                // The flag is set before populating, so a later PreRender in the same lifetime
                // will not populate again.
                Initialized = true;
                if (AutoPopulateRootNode)
                {
                    PopulateRootNode();
                }
            }

            // The scroll position of the tree container is saved on submit and restored at
            // startup, so it survives postbacks.
            Page.ClientScript.RegisterOnSubmitStatement(GetType(), "saveScroll", "SaveTreeViewScrollPosition();");
            Page.ClientScript.RegisterStartupScript(GetType(), "restoreScroll", "RestoreTreeViewScrollPosition();resizeContainer();", true);
        }

        private void OnRefreshButtonClick(object sender, EventArgs e)
        {
            this.BindingTreeView.RefreshSelectedNode();
        }

        private void OnBindingPropertiesRefreshView(object sender, EventArgs e)
        {
            // Only acts during an async postback: it emits script that clicks RefreshButton. That
            // click posts back and reaches OnRefreshButtonClick, which refreshes the selected
            // node.
            ScriptManager current = ScriptManager.GetCurrent(this.Page);
            if (current != null && current.IsInAsyncPostBack)
            {
                ScriptManager.RegisterClientScriptBlock(Page, typeof(Page), "RefreshView", @"
document.getElementById(""" + RefreshButton.ClientID + @""").click();
", true);
            }
        }

        /// <summary>
        /// The root is null when there is no TypeBinding or a handler cancels. Otherwise it is the
        /// handler's RootBinding, or the TypeBinding when that is left null. For example, an
        /// uncancelled args with RootBinding unset yields the TypeBinding itself.
        /// </summary>
        private void OnBindingTreeViewRetrieveRootBinding(object sender, EventArgs e)
        {
            Binding rootBinding = null;
            TypeBinding tb = this.TypeBinding;
            if (tb != null)
            {
                SelectRootBindingEventArgs args = new SelectRootBindingEventArgs();
                OnSelectRootBinding(args);
                if (args.Cancel)
                {
                    rootBinding = null;
                }
                else
                {
                    rootBinding = (args.RootBinding ?? tb);
                }
            }
            this.BindingTreeView.RootBinding = rootBinding;
        }

        private void OnBindingTreeViewSelectedNodeChanged(object sender, EventArgs e)
        {
            try
            {
                // Reloads the property grid first, so it shows the new selection before the
                // expression tree view is set up.
                OnBindingPropertiesRetrieveSelectedObject(this, EventArgs.Empty);

                Binding binding = this.BindingTreeView.SelectedBinding;
                // The expression tree view is only shown for NamedTypeBinding selections; for any
                // other binding, or no selection, it is hidden and left unconfigured.
                ExpressionTreeViewContainer.Visible = binding is NamedTypeBinding;
                if (ExpressionTreeViewContainer.Visible)
                {
                    // Complex types can be picked in expressions unless the binding is a
                    // PrimitiveTypeBinding.
                    ExpressionTreeView.AllowComplexTypeSelection = !(binding is PrimitiveTypeBinding);
                    Type expressionClrType = null;
                    TypeBinding typeBinding = ((NamedTypeBinding)binding).TypeBinding;
                    // For a TypeTypeBinding the expression type is its DerivedType rather than its
                    // declared Type.
                    if (typeBinding is TypeTypeBinding)
                    {
                        expressionClrType = ((TypeTypeBinding)typeBinding).DerivedType;
                    }
                    else
                    {
                        expressionClrType = typeBinding.Type;
                    }

                    // Support enums
                    Type nonNullableType = expressionClrType.GetNonNullableType();
                    if (nonNullableType.IsEnum)
                    {
                        ExpressionTreeView.ExpressionClrType = nonNullableType.AssemblyQualifiedName;
                    }
                    else
                    {
                        ExpressionTreeView.ExpressionClrType = expressionClrType.AssemblyQualifiedName;
                    }

                    var dataSourcePath = new List<string>();
                    InitializeDataSourcePath(binding, dataSourcePath);
                    // An empty path is passed as null rather than as an empty array.
                    ExpressionTreeView.DataSourcePath = dataSourcePath.Count > 0 ? dataSourcePath.ToArray() : null;
                }

                BindingProperties.PropertySort = (binding is MethodBinding ? PropertyGridSort.Alphabetical : PropertyGridSort.Categorized);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.Designtime.TraceErrorData(ex);
                GetService<IUIService>().ShowError(ex.Message);
            }
        }

        private void OnBindingPropertiesRetrieveSelectedObject(object sender, EventArgs e)
        {
            // With no selection the grid keeps its previous SelectedObject. Otherwise it shows a
            // descriptor built over the registered IBindingEditor, or over this control when none
            // is registered.
            Binding binding = this.BindingTreeView.SelectedBinding;
            if (binding != null)
            {
                IBindingEditor editor = this.GetService<IBindingEditor>() ?? this;
                BindingProperties.SelectedObject = new BindingTypeDescriptionProvider(editor).GetTypeDescriptor(binding);
            }
        }

        /// <summary>
        /// Recurses into the parent before adding the current path, so the list runs from root to
        /// leaf. For example, a root TypeTypeBinding with DataSource "Orders" above a
        /// ListTypeBinding with "Items" yields ["Orders", "Items"]. Other binding kinds and empty
        /// data sources add nothing.
        /// </summary>
        private void InitializeDataSourcePath(Binding binding, List<string> dataSourcePath)
        {
            if (binding != null)
            {
                InitializeDataSourcePath(binding.Parent, dataSourcePath);
                string path = null;
                if (binding is TypeTypeBinding)
                {
                    path = ((TypeTypeBinding)binding).DataSource;
                }
                else if (binding is ListTypeBinding)
                {
                    path = ((ListTypeBinding)binding).DataSource;
                }
                if (!string.IsNullOrEmpty(path))
                {
                    dataSourcePath.Add(path);
                }
            }
        }

        private void EnsureTypeBinding()
        {
            if (typeBinding == null)
            {
                IDynamicProxyReflector reflector = this.Reflector;
                if (reflector == null)
                {
                    // Each early return leaves typeBinding null, so the build is tried again on
                    // the next access.
                    return;
                }

                string typeName = TypeName;
                if (string.IsNullOrEmpty(typeName))
                {
                    return;
                }

                // UseProxyTypes chooses between the reflector's proxy type and its plain type for
                // the same name.
                Type type = (UseProxyTypes ? reflector.GetProxyType(typeName) : reflector.GetType(typeName));
                if (type == null)
                {
                    return;
                }

                // The as-cast discards any other binding kind, leaving typeBinding null.
                TypeTypeBinding binding = Binding.CreateType(type, reflector) as TypeTypeBinding;
                if (binding != null)
                {
                    this.typeBinding = binding;
                    if (!string.IsNullOrEmpty(bindingsXml))
                    {
                        this.typeBinding.LoadXml(bindingsXml);
                    }
                }
            }
        }

        private void EnsureReflector()
        {
            if (this.reflector == null)
            {
                OnRetrieveReflector();
            }
        }

        private void OnRetrieveReflector()
        {
            if (RetrieveReflector != null)
            {
                RetrieveReflector(this, EventArgs.Empty);
            }
        }

        private void OnSelectRootBinding(SelectRootBindingEventArgs e)
        {
            if (SelectRootBinding != null)
            {
                SelectRootBinding(this, e);
            }
        }

        #endregion Methods

        #region IBindingEditor Members

        /// <summary>
        /// May be null for the same reasons as the TypeBinding property.
        /// </summary>
        Binding IBindingEditor.RootBinding
        {
            get { return TypeBinding; }
        }

        #endregion IBindingEditor Members
    }

    /// <summary>
    /// The constructor is internal, so only this assembly creates these arguments. Cancel takes
    /// precedence over RootBinding in OnBindingTreeViewRetrieveRootBinding.
    /// </summary>
    public class SelectRootBindingEventArgs : System.ComponentModel.CancelEventArgs
    {
        private Binding rootBinding;

        internal SelectRootBindingEventArgs()
        {
        }

        public Binding RootBinding
        {
            get { return this.rootBinding; }
            set { this.rootBinding = value; }
        }
    }

    /// <summary>
    /// Pairs a binding with a tree node collection for FilterBindingTreeNodes handlers; both values
    /// are fixed at construction.
    /// </summary>
    public sealed class BindingTreeNodeFilterEventArgs : EventArgs
    {
        private Binding binding;
        private TreeNodeCollection nodes;

        public BindingTreeNodeFilterEventArgs(Binding binding, TreeNodeCollection nodes)
        {
            this.binding = binding;
            this.nodes = nodes;
        }

        public Binding Binding
        {
            get { return binding; }
        }

        public TreeNodeCollection Nodes
        {
            get { return nodes; }
        }
    }
}
