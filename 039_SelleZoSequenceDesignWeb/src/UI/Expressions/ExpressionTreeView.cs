/*
 * Provides an ASP.NET tree control for browsing the values an expression can reach: enum
 * constants, a data source, the runtime input, and the workflow with its activities and members.
 * The user double-clicks a value to pass it to an associated text box or a client callback.
 * Settings live in ViewState, while the runtime expression and the parse context are built lazily
 * on first use, from the RetrieveRuntime event and from the data-source properties. The root level
 * is built once during PreRender and flagged in ViewState; deeper levels are filled on demand when
 * the browser asks for a node's children. Each level comes from parsing the parent's expression
 * string, analyzing it, and handing it to a designer found through a DesignerAttribute or to a
 * default object designer. That designer calls back into the factory methods, and every child
 * passes through OnNodePopulating, where filters and the Populating event can veto it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using System.IO;
using System.Globalization;
using System.Security;
using System.Reflection;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Dynamic.Data;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Design.Expressions;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    public class ExpressionTreeView : TreeView, INamingContainer, IExpressionTreeView, IExpressionTreeNodeFactory
    {
        /// <summary>
        /// Hidden inputs that carry the tree element's scrollLeft and scrollTop back to the server.
        /// They are written by the submit script registered in OnPreRender and read back through
        /// ScrollX and ScrollY.
        /// </summary>
        private HiddenField scrollXHiddenField;
        private HiddenField scrollYHiddenField;
        
        /// <summary>
        /// Cached for the current request only, not kept in ViewState. EnsureRuntimeExpression
        /// fills it on the first read of Runtime, and Invalidate clears it.
        /// </summary>
        private RuntimeExpression runtime;
        /// <summary>
        /// Built from the runtime, the dynamic reflector and the data-source settings by
        /// EnsureParseContext. It is rebuilt after Invalidate sets it back to null.
        /// </summary>
        private ExpressionParseContext parseContext;

        /// <summary>
        /// Resolved Type objects for ActivityTypesFilter. Only assembly-qualified names are stored
        /// in ViewState, so on a new request this cache starts empty and is rebuilt from those
        /// names.
        /// </summary>
        private Type[] activityTypesFilter;

        #region Controls, Factory

        public ExpressionTreeView()
        {
        }

        /// <summary>
        /// Setting a value here bypasses the RetrieveRuntime event; setting null makes the next
        /// read raise the event again and create a new runtime.
        /// </summary>
        public RuntimeExpression Runtime
        {
            get
            {
                EnsureRuntimeExpression();
                return runtime;
            }
            set
            {
                runtime = value;
            }
        }

        /// <summary>
        /// The first read builds the context, and building it reads Runtime. RetrieveRuntime
        /// handlers must therefore be attached before any node is populated or any data-source type
        /// is resolved.
        /// </summary>
        public ExpressionParseContext ParseContext
        {
            get
            {
                EnsureParseContext();
                return parseContext;
            }
        }      

        [DefaultValue("")]
        [Category("Appearance")]
        public string ImagesLocation
        {
            get
            {
                // An empty string counts as unset, so assigning "" falls back to the built-in
                // images folder.
                var result = ViewState["ImagesLocation"] as string;

                if (String.IsNullOrEmpty(result))
                {
                    result = "~/Web/UI/Resources/Images/Expressions/";
                }

                return result;
            }
            set
            {
                ViewState["ImagesLocation"] = value;
            }
        }

        /// <summary>
        /// Returns the control itself, so every node made through the factory shares this control's
        /// image location and owner.
        /// </summary>
        public IExpressionTreeNodeFactory Factory
        {
            get { return this; }
        }

        public string NodeHoverCssClass
        {
            get { return this.ViewState.Get<string>("NodeHoverCssClass"); }
            set { this.ViewState.Set<string>("NodeHoverCssClass", value); }
        }

        public string ContainerCssClass
        {
            get { return this.ViewState.Get<string>("ContainerCssClass"); }
            set { this.ViewState.Set("ContainerCssClass", value); }
        }

        /// <summary>
        /// Server ID of the control that receives double-clicked values. It is looked up under the
        /// parent's naming container and then across the whole page. It takes precedence over
        /// AssociatedExpressionTextBoxClientId and OnClientNodeSelected when several are set.
        /// </summary>
        public string AssociatedExpressionTextBoxId
        {
            get { return this.ViewState.Get<string>("AssociatedExpressionTextBoxId"); }
            set { this.ViewState.Set("AssociatedExpressionTextBoxId", value); }
        }

        /// <summary>
        /// Client-side function expression called with the selected value on double-click. It is
        /// used only when neither associated text box property is set.
        /// </summary>
        public string OnClientNodeSelected
        {
            get { return this.ViewState.Get<string>("OnClientNodeSelected"); }
            set { this.ViewState.Set("OnClientNodeSelected", value); }
        }

        /// <summary>
        /// Client element ID whose value is replaced on double-click by ExpTv_SetValue. It is used
        /// only when no server ID is given.
        /// </summary>
        public string AssociatedExpressionTextBoxClientId
        {
            get { return this.ViewState.Get<string>("AssociatedExpressionTextBoxClientId"); }
            set { this.ViewState.Set("AssociatedExpressionTextBoxClientId", value); }
        }

        /// <summary>
        /// Stored under a ViewState key that differs from the property name. When true,
        /// OnNodePopulating refuses every workflow property node.
        /// </summary>
        public bool ExcludeWorkflowProperties
        {
            get { return this.ViewState.Get<bool>("ExcludeWorkflowMetadata"); }
            set { this.ViewState.Set("ExcludeWorkflowMetadata", value); }
        }

        /// <summary>
        /// Also stored under a differently named ViewState key. When true, OnNodePopulating refuses
        /// every activity property node.
        /// </summary>
        public bool ExcludeActivityProperties
        {
            get { return this.ViewState.Get<bool>("ExcludeActivityMetadata"); }
            set { this.ViewState.Set("ExcludeActivityMetadata", value); }
        }

        public bool ExcludeStatistics
        {
            get { return this.ViewState.Get<bool>("ExcludeStatistics"); }
            set { this.ViewState.Set("ExcludeStatistics", value); }
        }

        /// <summary>
        /// When non-empty, only activities whose Id appears here can be added (see
        /// CanPopulateActivity); null or an empty array disables this check.
        /// </summary>
        public Guid[] ActivityIdsFilter
        {
            get { return this.ViewState.Get<Guid[]>("ActivityIdsFilter"); }
            set { this.ViewState.Set("ActivityIdsFilter", value); }
        }

        /// <summary>
        /// Types are stored as assembly-qualified name strings and resolved lazily with
        /// Type.GetType by the getter, then kept in the field for the rest of the request.
        /// </summary>
        public Type[] ActivityTypesFilter
        {
            get 
            {
                if (activityTypesFilter == null)
                {
                    string[] typeNames = this.ViewState.Get<string[]>("ActivityTypesFilter");
                    if (typeNames == null)
                    {
                        // With no stored names the cache becomes an empty array, which
                        // CanPopulateActivity treats as no restriction.
                        activityTypesFilter = new Type[0];
                    }
                    else 
                    {
                        activityTypesFilter = new Type[typeNames.Length];
                        for (int i = 0; i < typeNames.Length; ++i)
                        {
                            // Type.GetType returns null when a name cannot be resolved in the
                            // currently loaded context.
                            activityTypesFilter[i] = Type.GetType(typeNames[i]);
                        }
                    }
                }

                return activityTypesFilter;
            }
            set
            {
                if (value == null)
                {
                    // Clearing both the stored names and the cache makes the next read return an
                    // empty array.
                    this.ViewState.Set<string[]>("ActivityTypesFilter", null);
                    activityTypesFilter = null;
                    return;
                }
                else
                {
                    activityTypesFilter = value;
                    string[] typeNames = new string[value.Length];
                    for (int i = 0; i < activityTypesFilter.Length; i++)
                    {
                        // The assembly-qualified name lets Type.GetType locate the type again on a
                        // later request, including types outside the calling assembly.
                        typeNames[i] = activityTypesFilter[i].AssemblyQualifiedName;
                    }
                    this.ViewState.Set<string[]>("ActivityTypesFilter", typeNames);
                }
            }
        }

        /// <summary>
        /// Ordered list of expression strings; EnsureParseContext parses each one and pushes it as
        /// a data source. The setter acts only when the sequence really changes.
        /// </summary>
        public string[] DataSourcePath
        {
            get { return this.ViewState.Get<string[]>("DataSourcePath"); }
            set
            {
                // Check if really changed.
                string[] currentValue = DataSourcePath;
                if (currentValue == null && value == null)
                {
                    return;
                }

                bool dirty = false;

                // Null against non-null is a change, for example null to {"a"}. Arrays of equal
                // length are then compared item by item with ordinal string equality, so {"a","b"}
                // against {"a","c"} stops at the second item as dirty.
                if (currentValue == null || value == null)
                {
                    dirty = true;
                }
                else if (currentValue.Length != value.Length)
                {
                    dirty = true;
                }
                else
                {
                    for (int i = 0; i < currentValue.Length; ++i)
                    {
                        if (currentValue[i] != value[i])
                        {
                            dirty = true;
                            break;
                        }
                    }
                }

                // Only a real change rewrites ViewState and triggers a rebuild of the (ds) node.
                // That rebuild happens only once the root has been populated.
                if (dirty)
                {
                    this.ViewState.Set("DataSourcePath", value);
                    OnDataSourceTypeChanges();
                }
            }
        }

        /// <summary>
        /// Type name of the data source. It is resolved first through the dynamic reflector and
        /// then through GetTypeFromTypeName, and its default value becomes the first data source
        /// pushed onto the parse context.
        /// </summary>
        public string DataSourceType
        {
            get { return this.ViewState.Get<string>("DataSourceType"); }
            set { this.ViewState.Set("DataSourceType", value); }
        }

        /// <summary>
        /// Both this and DynamicFactoryName must be non-empty before GetDynamicProxyReflector asks
        /// the engine for a provider.
        /// </summary>
        public string DynamicProviderName
        {
            get { return this.ViewState.Get<string>("DynamicProviderName"); }
            set { this.ViewState.Set("DynamicProviderName", value); }
        }

        public string DynamicFactoryName
        {
            get { return this.ViewState.Get<string>("DynamicFactoryName"); }
            set { this.ViewState.Set("DynamicFactoryName", value); }
        }

        /// <summary>
        /// The hidden field exists only after CreateChildControls, hence EnsureChildControls first.
        /// A missing or non-numeric posted value reads as 0.
        /// </summary>
        public int ScrollX
        {
            get
            {
                this.EnsureChildControls();
                
                int result = 0;
                // TryParse leaves result at 0 when parsing fails, so a blank field gives 0.
                int.TryParse(scrollXHiddenField.Value, out result);

                return result;
            }
            set
            {
                this.EnsureChildControls();
                // Written with the invariant culture so the field holds a plain integer string
                // that the restore script can assign to scrollLeft.
                scrollXHiddenField.Value = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        public int ScrollY
        {
            get
            {
                this.EnsureChildControls();

                int result = 0;
                int.TryParse(scrollYHiddenField.Value, out result);
                return result;
            }
            set
            {
                this.EnsureChildControls();
                scrollYHiddenField.Value = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        public virtual bool AllowComplexTypeSelection
        {
            get { return ViewState.Get<bool>("AllowComplexTypeSelection"); }
            set { ViewState.Set("AllowComplexTypeSelection", value); }
        }

        /// <summary>
        /// When false, CanPopulateActivity hides the activity whose Id matches the runtime's
        /// current activity.
        /// </summary>
        public bool ShowCurrentActivityInTree
        {
            get { return ViewState.Get<bool>("ShowCurrentActivityInTree"); }
            set { ViewState.Set("ShowCurrentActivityInTree", value); }
        }

        /// <summary>
        /// Kept inside the Settings object rather than under its own ViewState key, so code reading
        /// IExpressionTreeView.Settings sees the same value.
        /// </summary>
        public bool UseSafeExpressionString
        {
            get { return Settings.UseSafeExpressionString; }
            set { Settings.UseSafeExpressionString = value; }
        }

        /// <summary>
        /// Created and stored in ViewState on the first read, so properties that delegate to it,
        /// such as UseSafeExpressionString, change the stored instance.
        /// </summary>
        private ExpressionTreeViewSettings Settings
        {
            get
            {
                var result = ViewState.Get<ExpressionTreeViewSettings>("Settings");
                if (result == null)
                {
                    result = new ExpressionTreeViewSettings();
                    ViewState.Set("Settings", result);
                }

                return result;
            }
        }

        ExpressionTreeViewSettings IExpressionTreeView.Settings
        {
            get { return this.Settings; }
        }

        /// <summary>
        /// When true, PopulateRootNode adds a (ds) node, provided a data source type or a non-empty
        /// path is configured.
        /// </summary>
        public bool ShowVariables
        {
            get { return ViewState.Get<bool>("ShowVariables"); }
            set { ViewState.Set("ShowVariables", value); }
        }

        /// <summary>
        /// When true and ExpressionClrType names an enum, an (enum values) node listing the enum's
        /// member names is added.
        /// </summary>
        public bool ShowEnumValues
        {
            get { return ViewState.Get<bool>("ShowEnumValues"); }
            set { ViewState.Set("ShowEnumValues", value); }
        }

        /// <summary>
        /// Assigning the same string does nothing. A different type rebuilds the enum node, but
        /// only after the root has been populated.
        /// </summary>
        public string ExpressionClrType
        {
            get { return ViewState.Get<string>("ClrType"); }
            set 
            { 
                if (this.ExpressionClrType != value)
                {
                    ViewState.Set("ClrType", value);
                    OnClrTypeChanged();
                }
            }
        }

        private Workflow Workflow
        {
            get
            {
                if (this.Runtime.WorkflowInstance != null)
                {
                    return this.Runtime.WorkflowInstance.Workflow;
                }

                return null;
            }
        }

        /// <summary>
        /// The runtime's current activity, used by CanPopulateActivity to hide it. Reading it
        /// triggers EnsureRuntimeExpression, and it is null when there is no activity instance.
        /// </summary>
        private Activity Activity
        {
            get
            {
                if (this.Runtime.ActivityInstance != null)
                {
                    return this.Runtime.ActivityInstance.Activity;
                }

                return null;
            }
        }

        /// <summary>
        /// Kept in ViewState so the root level built on the first request is not rebuilt on
        /// postbacks or callbacks. Invalidate resets it.
        /// </summary>
        private bool IsRootNodePopulated
        {
            get { return this.ViewState.Get<bool>("IsRootNodePopulated"); }
            set { this.ViewState.Set("IsRootNodePopulated", value); }
        }

        public IExpressionTreeNode CreateTypeNode(Type type)
        {
            return new TypeExpressionTreeNode(type, this)
            {
                ImageUrl = GetImageLocation("metadata.png"),
                NavigateUrl = "javascript://"
            };
        }

        public IExpressionTreeNode CreateDataSourceNode(Type type)
        {
            return new DataSourceExpressionTreeNode(type, this)
            {
                ImageUrl = GetImageLocation("metadata.png"),
                NavigateUrl = "javascript://"
            };
        }

        /// <summary>
        /// Shorthand for the overload with manuallyPopulated false, so non-primitive members expand
        /// on demand.
        /// </summary>
        public IExpressionTreeNode CreateMemberNode(Type declaringType, string memberName, Type memberType, string parentExpression)
        {
            return CreateMemberNode(declaringType, memberName, memberType, parentExpression, false);
        }
        /// <summary>
        /// The expression is the parent's plus a dot and the member name; for example, parent
        /// "wf.Input" and member "Name" give "wf.Input.Name", which is parsed again when this node
        /// expands.
        /// </summary>
        public IExpressionTreeNode CreateMemberNode(Type declaringType, string memberName, Type memberType, string parentExpression, bool manuallyPopulated)
        {
            Type type = TypeUtil.GetNonNullableType(memberType);

            MemberExpressionTreeNode node = new MemberExpressionTreeNode(declaringType, memberName, memberType, this, false)
            {
                Text = memberName,
                Expression = parentExpression + "." + memberName,
                ImageUrl = GetImageLocation("field.png"),
                NavigateUrl = "javascript://"
            };

            // Primitive members are leaves. Other members get PopulateOnDemand unless the caller
            // fills the children itself, so the browser requests them later through
            // OnTreeNodePopulate.
            if (!(TypeUtil.IsPrimitiveType(memberType) || manuallyPopulated))
            {
                node.PopulateOnDemand = true;
            }

            return node;
        }

        public IExpressionTreeNode CreateMethodNode(Type declaringType, MethodInfo method, string parentExpression, bool isGlobal)
        {
            return new MethodExpressionTreeNode(declaringType, method, this, true, false)
            {
                ImageUrl = GetImageLocation("function.png"),
                NavigateUrl = "javascript://"
            };
        }

        /// <summary>
        /// Nodes built here are refused in OnNodePopulating when ExcludeWorkflowProperties is set.
        /// </summary>
        public IExpressionTreeNode CreateWorkflowPropertyNode(Workflow workflow, Type propertyType)
        {
            return new WorkflowPropertyExpressionTreeNode(workflow, propertyType, this, false)
            {
                ImageUrl = GetImageLocation("metadata.png"),
                NavigateUrl = "javascript://"
            };
        }

        /// <summary>
        /// Activity nodes always expand on demand. Whether one is added at all is decided by
        /// CanPopulateActivity inside OnNodePopulating.
        /// </summary>
        public IExpressionTreeNode CreateActivityNode(Activity activity)
        {
            return new ActivityExpressionTreeNode(activity, this, false)
            {
                PopulateOnDemand = true,
                ImageUrl = GetImageLocation("activity.png"),
                NavigateUrl = "javascript://"
            };
        }

        public IExpressionTreeNode CreateDataFieldNode(string fieldName)
        {
            return new DataFieldExpressionTreeNode(fieldName, this, false)
            {
                ImageUrl = GetImageLocation("field.png"),
                NavigateUrl = "javascript://"
            };
        }

        public IExpressionTreeNode CreateFormFieldNode(Activity activity, FormField formField, string fieldName, string parentExpression)
        {
            FormFieldExpressionTreeNode node = new FormFieldExpressionTreeNode(activity, formField, fieldName, this, false)
            {
                ImageUrl = GetImageLocation("field.png"),
                NavigateUrl = "javascript://"
            };

            // Only subform fields get PopulateOnDemand; every other form field node is a leaf.
            if (formField is SubformField)
            {
                node.PopulateOnDemand = true;
            }

            return node;
        }

        public IExpressionTreeNode CreateActivityPropertyNode(Activity activity, Type propertyType)
        {
            ActivityPropertyExpressionTreeNode node = new ActivityPropertyExpressionTreeNode(activity, propertyType, this, false)
            {
                ImageUrl = GetImageLocation("metadata.png"),
                NavigateUrl = "javascript://"
            };

            // void and primitive property types are leaves; any other type expands on demand.
            if (propertyType != typeof(void) && !TypeUtil.IsPrimitiveType(propertyType))
            {
                node.PopulateOnDemand = true;
            }

            return node;
        }

        public IExpressionTreeNode CreateEntityQueryNode(EntityQuery entityQuery, string parentExpression)
        {
            return new EntityQueryExpressionTreeNode(entityQuery, this, false)
            {
                ImageUrl = GetImageLocation("query.png"),
                NavigateUrl = "javascript://"
            };
        }

        public IExpressionTreeNode CreateEntityPropertyNode(EntityProperty entityProperty, string parentExpression)
        {
            return new EntityPropertyExpressionTreeNode(entityProperty, this, false)
            {
                ImageUrl = GetImageLocation("field.png"),
                NavigateUrl = "javascript://"
            };
        }

        /// <summary>
        /// Constant nodes carry a literal expression string; PopulateEnumValues, for instance,
        /// passes each member name wrapped in double quotes.
        /// </summary>
        public IExpressionTreeNode CreateConstantNode(string text, string expression)
        {
            return new ConstantExpressionTreeNode(this)
                {
                    Text = text,
                    Expression = expression,
                    ImageUrl = GetImageLocation("metadata.png"),
                    NavigateUrl = "javascript://"
                };
        }

        /// <summary>
        /// Uses the same node class as CreateConstantNode and differs only in the field icon.
        /// </summary>
        public IExpressionTreeNode CreateParameterNode(string text, string expression)
        {
            return new ConstantExpressionTreeNode(this)
            {
                Text = text,
                Expression = expression,
                ImageUrl = GetImageLocation("field.png"),
                NavigateUrl = "javascript://"
            };
        }

        #endregion Controls, Factory

        #region Methods

        /// <summary>
        /// Raised for each candidate child after the built-in filters pass. Setting Cancel in a
        /// handler keeps that node out of the tree.
        /// </summary>
        public event EventHandler<ExpressionTreeNodePopulatingEventArgs> Populating;
        /// <summary>
        /// Raised when Runtime is first needed in a request, so the page can fill the arguments
        /// that RuntimeExpression.Create builds from.
        /// </summary>
        public event EventHandler<RetrieveExpressionArgumentsEventArgs> RetrieveRuntime;


        /// <summary>
        /// Forces a full rebuild. The next PreRender repopulates the root, and the next read of
        /// Runtime or ParseContext raises RetrieveRuntime and rebuilds the context.
        /// </summary>
        public void Invalidate()
        {
            this.Nodes.Clear();
            this.IsRootNodePopulated = false;
            this.runtime = null;
            this.parseContext = null;
        }

        /// <summary>
        /// The base result is returned unchanged. On an ASP.NET client callback aimed at this tree,
        /// where the posted __CALLBACKID equals UniqueID, every page validator that is a WebControl
        /// is disabled. Any exception in that step is swallowed.
        /// </summary>
        protected override bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            bool result = base.LoadPostData(postDataKey, postCollection);

            try
            {
                if (postCollection["__CALLBACKID"] == this.UniqueID)
                {
                    foreach (var v in this.Page.Validators)
                    {
                        WebControl webCtrl = v as WebControl;
                        
                        if (webCtrl != null)
                        {
                            webCtrl.Enabled = false;
                        }
                    }
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Returns a collection that accepts child controls, which CreateChildControls needs in
        /// order to add the two hidden fields.
        /// </summary>
        protected override ControlCollection CreateControlCollection()
        {
            return new ControlCollection(this);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // IDs ScrollX and ScrollY inside this naming container give the fields stable client
            // IDs that the registered scroll scripts refer to.
            scrollXHiddenField = new HiddenField();
            scrollXHiddenField.ID = "ScrollX";
            this.Controls.Add(scrollXHiddenField);

            scrollYHiddenField = new HiddenField();
            scrollYHiddenField.ID = "ScrollY";
            this.Controls.Add(scrollYHiddenField);
        }

        protected override void OnInit(EventArgs e)
        {
            // Remembers whether children existed before base.OnInit. If they did not,
            // ChildControlsCreated is reset afterwards, so a later EnsureChildControls still runs
            // CreateChildControls.
            bool createdChildControls = this.ChildControlsCreated;

            base.OnInit(e);

            if (!createdChildControls)
            {
                this.ChildControlsCreated = false;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Appearance is set only on full requests, not on callbacks. PopulateNodesFromClient
            // makes on-demand nodes load through client callbacks, which arrive in
            // OnTreeNodePopulate.
            if (!this.Page.IsCallback)
            {
                this.PathSeparator = '.';
                this.ExpandDepth = 0;
                this.ShowExpandCollapse = true;
                this.CollapseImageUrl = GetImageLocation("minusTriangle.png");
                this.ExpandImageUrl = GetImageLocation("plusTriangle.png");
                this.NoExpandImageUrl = GetImageLocation("blank.gif");
                this.PopulateNodesFromClient = true;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The root is built before base.OnPreRender so the nodes exist when the base control
            // prepares its rendering.
            EnsureRootNodePopulated();

            base.OnPreRender(e);

            // When a ScriptManager is on the page, scripts are registered through it so they also
            // reach the browser during partial-page updates.
            bool withSM = System.Web.UI.ScriptManager.GetCurrent(this.Page) != null;

            if (!this.Page.IsCallback)
            {
                string prepend = String.Empty;
                string append  = String.Empty;

                // For an ExpressionTextBox in HtmlString format, the pasted value is wrapped in
                // escapeHTML, so characters such as < arrive as HTML entities.
                if (!String.IsNullOrEmpty(this.AssociatedExpressionTextBoxId))
                {
                    Control control = ExpressionTreeView.FindControl(this.Parent.NamingContainer, this.AssociatedExpressionTextBoxId);
                    if (control is ExpressionTextBox && ((ExpressionTextBox)control).ExpressionFormat == SqExpressionFormat.HtmlString)
                    {
                        prepend = @"escapeHTML(";
                        append = @")";
                    }
                }

                // ExpTv_PasteFromPosition passes the value to the paste method of the client
                // component found with $find. ExpTv_SetValue either calls a function or sets an
                // element's value, and ExpTv_OnMouseMove swaps class names. All three act only
                // when the target element's parent holds exactly one input whose allowSelection
                // attribute is 1, and that input's value is what gets selected.
                string script = @"
    function escapeHTML(str)
    {
       var div = document.createElement('div');
       var text = document.createTextNode(str);
       div.appendChild(text);
       return div.innerHTML;
    }
    
    function ExpTv_PasteFromPosition(targetId, event)
    {
        var e = event.target ? event.target : window.event.srcElement;
        var inputs = e.parentElement.getElementsByTagName(""input"");
        
        if (inputs.length == 1 &&
            inputs[0].getAttribute(""allowSelection"") == 1)
        {
            $find(targetId).paste(" + prepend + @"inputs[0].value" + append + @");
        }
    }

    function ExpTv_SetValue(targetId, event)
    {
        var e = event.target ? event.target : window.event.srcElement;
        var inputs = e.parentElement.getElementsByTagName(""input"");

        if (inputs.length == 1 &&
            inputs[0].getAttribute(""allowSelection"") == 1)
        {                        
            if (""function"" == typeof(targetId))
            {
                targetId(inputs[0].value);
            }
            else
            {
                document.getElementById(targetId).value = inputs[0].value;
            }
        }
    }

    function ExpTv_OnMouseMove(tree, event)
    {
        var el = event.target ? event.target : window.event.srcElement;
        var parent = el.parentElement;
        if (tree.activeNode == parent){ return; }
        if (tree.activeNode != null)
        {
            tree.activeNode.className = tree.getAttribute(""nodeClassName"");
            tree.activeNode = null;
        }
        var inputs = parent.getElementsByTagName(""input"");
        if (inputs.length == 1 &&
            inputs[0].getAttribute(""allowSelection"") == 1)
        {
            tree.activeNode = parent;
            parent.className = tree.getAttribute(""nodeHoverClassName"");
        }
    }
";
                // Without a ScriptManager, the submit statement reads the tree element directly.
                // With one, it first checks that the element still exists before copying
                // scrollLeft and scrollTop into the hidden fields.
                if (!withSM)
                {
                    this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "ExpTv_script", script, true);
                    this.Page.ClientScript.RegisterOnSubmitStatement(typeof(ExpressionTreeView), "saveScrollPosition" + this.ClientID,
                        string.Format("document.getElementById(\"{1}\").value=document.getElementById(\"{0}\").scrollLeft;document.getElementById(\"{2}\").value=document.getElementById(\"{0}\").scrollTop;", this.ClientID, this.scrollXHiddenField.ClientID, this.scrollYHiddenField.ClientID));
                }
                else
                {
                    ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "ExpTv_script", script, true);
                    ScriptManager.RegisterOnSubmitStatement(this, typeof(ExpressionTreeView), "saveScrollPosition" + this.ClientID,
                        string.Format("var expressionTreeView = document.getElementById(\"{0}\"); if (expressionTreeView != null) {{ document.getElementById(\"{1}\").value=expressionTreeView.scrollLeft;document.getElementById(\"{2}\").value=expressionTreeView.scrollTop; }}", this.ClientID, this.scrollXHiddenField.ClientID, this.scrollYHiddenField.ClientID));
                }

                // Restoring runs when either coordinate is positive; for example, ScrollX 0 and
                // ScrollY 120 still registers the script, which assigns both values.
                if (this.ScrollX > 0 || this.ScrollY > 0)
                {
                    if (!withSM)
                    {
                        this.Page.ClientScript.RegisterStartupScript(typeof(ExpressionTreeView), "restoreScrollPosition" + this.ClientID,
                            string.Format("document.getElementById(\"{0}\").scrollLeft=document.getElementById(\"{1}\").value;document.getElementById(\"{0}\").scrollTop=document.getElementById(\"{2}\").value;", this.ClientID, this.scrollXHiddenField.ClientID, this.scrollYHiddenField.ClientID), true);
                    }
                    else
                    {
                        ScriptManager.RegisterStartupScript(this, typeof(ExpressionTreeView), "restoreScrollPosition" + this.ClientID,
                            string.Format("document.getElementById(\"{0}\").scrollLeft=document.getElementById(\"{1}\").value;document.getElementById(\"{0}\").scrollTop=document.getElementById(\"{2}\").value;", this.ClientID, this.scrollXHiddenField.ClientID, this.scrollYHiddenField.ClientID), true);
                    }
                }

                // Hover highlighting is wired up only when a hover class is given. The normal node
                // class is stored on the element so the script can put it back when the pointer
                // leaves.
                if (!String.IsNullOrEmpty(this.NodeHoverCssClass))
                {
                    this.Attributes.Add("nodeClassName", this.NodeStyle.CssClass);
                    this.Attributes.Add("nodeHoverClassName", this.NodeHoverCssClass);
                    this.Attributes.Add("onmousemove", "ExpTv_OnMouseMove(this, event)");                    
                }

                // Three double-click targets are tried in order: server control ID, then client
                // ID, then client callback. Only the first non-empty one gets an ondblclick
                // handler.
                string id = this.AssociatedExpressionTextBoxId;
                if (!String.IsNullOrEmpty(id))
                {
                    Control control = ExpressionTreeView.FindControl(this.Parent.NamingContainer, id);
                    // A missing associated control, or one that is neither a TextBox nor an
                    // ExpressionTextBox, fails the request with ArgumentException.
                    if (control == null)
                    {
                        throw new ArgumentException(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Unable to find control with id '{0}' that is associated with the RtExpressionTreeView '{1}'.", id, this.ID));
                    }
                    if (false == (control is TextBox || control is ExpressionTextBox))
                    {
                        throw new ArgumentException(String.Format(System.Globalization.CultureInfo.CurrentCulture, "The control associated with the RtExpressionTreeView must be of type TextBox.", id, this.ID));
                    }

                    string associatedControlId = control.ClientID;

                    // An ExpressionTextBox receives the value through its client component's paste
                    // method; a plain TextBox has its whole value replaced.
                    if (control is ExpressionTextBox)
                    {
                        this.Attributes.Add("ondblclick", "ExpTv_PasteFromPosition(\"" + associatedControlId + "\", event);");
                    }
                    else
                    {
                        this.Attributes.Add("ondblclick", "ExpTv_SetValue(\"" + associatedControlId + "\", event);");
                    }
                }
                else if (!String.IsNullOrEmpty(AssociatedExpressionTextBoxClientId))
                {
                    this.Attributes.Add("ondblclick", "ExpTv_SetValue(\"" + AssociatedExpressionTextBoxClientId + "\", event);");
                }
                else if (!String.IsNullOrEmpty(OnClientNodeSelected))
                {
                    // OnClientNodeSelected is written unquoted into the script, so it must be a
                    // client function expression. ExpTv_SetValue then calls it with the selected
                    // value.
                    this.Attributes.Add("ondblclick", "ExpTv_SetValue(" + OnClientNodeSelected + ", event);");
                }
            }
        }

        protected override void OnTreeNodePopulate(TreeNodeEventArgs e)
        {
            // The cast assumes every node is an ExpressionTreeNode, which CreateNode and the
            // factory methods provide. Children are built only when none exist yet, so a repeated
            // populate request does not add duplicates.
            var node = (ExpressionTreeNode)e.Node;
            if (node.ChildNodes.Count == 0)
            {
                PopulateChildNode(node);
                
                base.OnTreeNodePopulate(e);
            }
        }

        /// <summary>
        /// Nodes the base TreeView creates itself are ExpressionTreeNode instances owned by this
        /// control.
        /// </summary>
        protected override TreeNode CreateNode()
        {
            return new ExpressionTreeNode(this, false);
        }

        /// <summary>
        /// Gatekeeper for every child added through RootExpressionNode.AddChildNode; false means
        /// the node is skipped. The built-in checks run first, so Populating handlers see only
        /// nodes that already passed them.
        /// </summary>
        protected internal bool OnNodePopulating(ExpressionTreeNode node)
        {
            if (node is ActivityExpressionTreeNode && !CanPopulateActivity(((ActivityExpressionTreeNode)node).Activity))
            {
                return false;
            }

            if (node is WorkflowPropertyExpressionTreeNode && this.ExcludeWorkflowProperties)
            {
                return false;
            }

            if (node is ActivityPropertyExpressionTreeNode && this.ExcludeActivityProperties)
            {
                return false;
            }

            if (Populating != null)
            {
                ExpressionTreeNodePopulatingEventArgs args = new ExpressionTreeNodePopulatingEventArgs(node);
                Populating(this, args);

                if (args.Cancel)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Populates the root node of this control.
        /// </summary>
        protected virtual void PopulateRootNode()
        {
            // Order matters: the (ds) node is placed at index 0, then (enum values) goes to index
            // 1 behind it. The input and workflow nodes are then appended after both by the root
            // wrapper.
            if (this.ShowVariables)
            {
                PopulateVariables();
            }

            if (this.ShowEnumValues)
            {
                string typeName = this.ExpressionClrType;
                if (!String.IsNullOrEmpty(typeName))
                {
                    PopulateEnumValues(typeName);
                }
            }

            // Wraps the top-level Nodes collection with expression "wf". The workflow is parsed
            // from that expression and its members become top-level nodes.
            RootExpressionNode root = new RootExpressionNode(this, String.Empty, "wf", Nodes);

            // The input is added under the same wrapper, as an (input) node with expression
            // rt.Input, and only if it yields children.
            if (this.Runtime.Input != null)
            {
                PopulateInput(root);
            }

            PopulateWorkflow(root);
        }

        #region Utilities
        /// <summary>
        /// Adds a slash when missing; for example, "~/img" and "field.png" give "~/img/field.png".
        /// </summary>
        internal string GetImageLocation(string imageName)
        {
            string path = this.ImagesLocation;
            if (!path.EndsWith("/"))
            {
                path += "/";
            }

            return path + imageName;
        }

        internal void EnsureRootNodePopulated()
        {
            if (!this.IsRootNodePopulated)
            {
                // Clearing first drops any nodes left from earlier state before the root is
                // rebuilt. The ViewState flag set afterwards makes later requests skip this step.
                this.Nodes.Clear();

                PopulateRootNode();

                this.IsRootNodePopulated = true;
            }
        }

        /// <summary>
        /// Wraps the node's ChildNodes so children created for it pass through OnNodePopulating
        /// like top-level ones. The node's own Expression is the one parsed.
        /// </summary>
        private void PopulateChildNode(ExpressionTreeNode node)
        {
            RootExpressionNode wrapper = new RootExpressionNode(this, node.Text, node.Expression, node.ChildNodes);
            PopulateExpression(wrapper);
        }

        private void PopulateVariables()
        {
            if (this.ShowVariables)
            {
                // Replaces an existing (ds) node at its old position, or at index 0. If neither
                // DataSourceType nor a non-empty path is set, the old node is only removed.
                TreeNode previous = this.FindNodeByText(Nodes, "(ds)");
                int index = 0;
                if (previous != null)
                {
                    index = Nodes.IndexOf(previous);
                    Nodes.Remove(previous);
                }

                string[] path = this.DataSourcePath;
                if (!String.IsNullOrEmpty(this.DataSourceType) ||
                    (path != null && path.Length > 0))
                {
                    // The node is typed as IMethodDataReader and bound to ds.Item. Its children
                    // come from parsing that expression when it is expanded.
                    ExpressionTreeNode node = (ExpressionTreeNode)Factory.CreateDataSourceNode(typeof(IMethodDataReader));
                    node.Text = "(ds)";
                    node.Expression = "ds.Item";
                    node.PopulateOnDemand = true;

                    this.Nodes.AddAt(index, node);
                }
            }
        }

        private void PopulateEnumValues(string enumTypeName)
        {
            // The new enum node goes where an older one was, or at index 1 behind a (ds) node, or
            // first. The old node is removed before the ShowEnumValues check, so any stale enum
            // node is dropped even when nothing replaces it.
            TreeNode previous = this.FindNodeByText(Nodes, "(enum values)");
            int index = 0;
            if (previous != null)
            {
                index = Nodes.IndexOf(previous);
                Nodes.Remove(previous);
            }
            else if (this.FindNodeByText(Nodes, "(ds)") != null)
            {
                index = 1;
            }

            if (!this.ShowEnumValues)
            {
                return;
            }

            Type enumType = null;

            // A type known to the dynamic reflector is used in preference to a CLR type lookup.
            var reflector = this.GetDynamicProxyReflector();
            if (reflector != null)
            {
                enumType = reflector.GetType(enumTypeName);
            }

            if (enumType == null)
            {
                enumType = GetTypeFromTypeName(enumTypeName);
            }

            // An unresolvable type or a type that is not an enum adds nothing.
            if (enumType == null || !enumType.IsEnum)
            {
                return;
            }

            ExpressionTreeNode enumValues = (ExpressionTreeNode)Factory.CreateTypeNode(enumType);
            enumValues.Text = "(enum values)";
            enumValues.Expression = "";

            string[] names = Enum.GetNames(enumType);
            foreach (string name in names)
            {
                // Each member name becomes a constant node; for a member named Red the expression
                // is "Red" including the quotes.
                IExpressionTreeNode enumNode = Factory.CreateConstantNode(name, "\"" + name + "\"");
                enumValues.AddChildNode(enumNode);
            }

            this.Nodes.AddAt(index, enumValues);
        }

        private void PopulateInput(IExpressionTreeNode node)
        {
            RuntimeExpression runtime = this.Runtime;

            // Unlike other nodes, the input's children are generated immediately here, so an input
            // that yields nothing is left out of the tree.
            IExpressionTreeNode inputNode = Factory.CreateTypeNode(runtime.Input.GetType());
            inputNode.Text = "(input)";
            inputNode.Expression = "rt.Input";

            PopulateExpression(inputNode);

            if (((TreeNode)inputNode).ChildNodes.Count > 0)
            {
                node.AddChildNode(inputNode);
            }
        }

        private void PopulateWorkflow(IExpressionTreeNode node)
        {
            PopulateExpression(node);
        }

        /// <summary>
        /// Parses the node's expression string against the parse context and fills the node from
        /// the resulting body. On any failure the node's children are cleared, the error is traced,
        /// and it is shown through the page's IUIService when one is available.
        /// </summary>
        private void PopulateExpression(IExpressionTreeNode node)
        {
            string parentExpression = node.Expression;

            try
            {
                PopulateExpression(node, SqExpression.Object(parentExpression).Parse(this.ParseContext).Body, parentExpression);
            }
            catch (Exception ex)
            {
                if (node is TreeNode)
                {
                    ((TreeNode)node).ChildNodes.Clear();
                }

                DiagnosticUtility.Designtime.TraceErrorData(ex);
                this.ShowError(ex);
            }
        }

        private void PopulateExpression(IExpressionTreeNode node, Expression exp, string parentExpression)
        {
            SqExpressionInfo info = null;

            // An analysis failure is ignored and leaves info null; the designer still receives the
            // expression.
            try
            {
                info = SqExpressionAnlyzer.Analyze(exp, this.ParseContext);
            }
            catch
            {
            }

            Type expType = exp.Type;
            
            // The designer is chosen by the expression's static type. Without a registered
            // designer, the generic object designer handles the type.
            IExpressionTreeDesigner designer = GetDesigner(expType);
            if (designer != null)
            {
                designer.Populate(node, this, exp, info, parentExpression);
            }
            else
            {
                ObjectExpressionTreeDesigner objectDesigner = new ObjectExpressionTreeDesigner();
                objectDesigner.PopulateObject(expType, node, this, exp, info, parentExpression);
            }
        }

        /// <summary>
        /// Build order is: context from the runtime, then the reflector's type filter, then the
        /// DataSourceType default value as the first data source, then each DataSourcePath entry in
        /// order. Each path is parsed against the context that already holds the earlier data
        /// sources.
        /// </summary>
        private void EnsureParseContext()
        {
            if (this.parseContext == null)
            {
                // Assigned before the remaining steps, so reading ParseContext while parsing the
                // paths below returns this instance instead of starting another build.
                this.parseContext = ExpressionParseContext.Create(this.Runtime);

                IDynamicProxyReflector reflector = GetDynamicProxyReflector();
                if (reflector != null)
                {
                    this.parseContext.WellKnownTypeFilters.Add(new MethodDefinitionWellKnownTypeFilter(reflector));
                }

                string dataSourceTypeName = this.DataSourceType;
                if (!String.IsNullOrEmpty(dataSourceTypeName))
                {
                    Type dataSourceType = null;

                    if (reflector != null)
                    {
                        dataSourceType = reflector.GetType(dataSourceTypeName);
                    }

                    if (dataSourceType == null)
                    {
                        dataSourceType = GetTypeFromTypeName(dataSourceTypeName);
                    }

                    if (dataSourceType != null)
                    {
                        // A failure to create the default value or push it is traced and otherwise
                        // ignored, leaving the context without that data source.
                        try
                        {
                            this.parseContext.PushDataSource(Expression.Constant(dataSourceType.GetDefaultValue(), dataSourceType));
                        }
                        catch (Exception ex)
                        {
                            DiagnosticUtility.Designtime.TraceErrorData(ex);
                        }
                    }
                }

                if (this.DataSourcePath != null && this.DataSourcePath.Length > 0)
                {
                    // One path that fails to parse stops the remaining ones, while the data
                    // sources already pushed stay on the context.
                    try
                    {
                        foreach (string path in this.DataSourcePath)
                        {
                            Expression expr = SqExpression.Object(path).Parse(this.ParseContext).Body;
                            this.parseContext.PushDataSource(expr);
                        }
                    }
                    catch (Exception ex)
                    {
                        DiagnosticUtility.Designtime.TraceErrorData(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null unless both names are set, the provider is an IDynamicProxyFactoryProvider,
        /// and it yields a factory. Exceptions from CreateFactory are swallowed and also give null.
        /// </summary>
        private IDynamicProxyReflector GetDynamicProxyReflector()
        {
            IDynamicProxyReflector reflector = null;
            if (!String.IsNullOrEmpty(this.DynamicProviderName) && !String.IsNullOrEmpty(this.DynamicFactoryName) &&
                this.Runtime.Engine.GetServiceWithCheck<IDynamicProxyRuntime>().GetProvider(this.DynamicProviderName) is IDynamicProxyFactoryProvider provider)
            {
                try
                {
                    IDynamicProxyFactory factory = provider.CreateFactory(this.DynamicFactoryName);
                    
                    if (factory != null)
                    {
                        reflector = factory.Reflector;
                    }
                }
                catch { }
            }

            return reflector;
        }

        /// <summary>
        /// When Type.GetType fails, the name is split at its first comma and the loaded assemblies
        /// are searched. For example, "A.B, Lib" gives class "A.B" and assembly "Lib", which
        /// matches only an assembly whose FullName is exactly "Lib". Null is returned when nothing
        /// matches.
        /// </summary>
        private static Type GetTypeFromTypeName(string typeName)
        {
            Type type = Type.GetType(typeName);
            if (type != null)
            {
                return type;
            }

            int separatorIndex = typeName.IndexOf(",");
            if (separatorIndex > 0)
            {
                string givenClassName = typeName.Substring(0, separatorIndex).Trim();
                string givenAssemblyName = typeName.Substring(separatorIndex + 1).Trim();

                Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
                for (int i = 0; i < asms.Length; ++i)
                {
                    Assembly asm = asms[i];
                    if (String.Compare(givenAssemblyName, asm.FullName) == 0)
                    {
                        type = asm.GetType(givenClassName);
                        if (type != null)
                        {
                            break;
                        }
                    }
                }
            }

            return type;
        }

        /// <summary>
        /// Looks for a DesignerAttribute whose base type is IExpressionTreeDesigner; if several
        /// match, the last one wins. A new designer is created on every call through its
        /// parameterless constructor, and the as-cast gives null for a type that does not implement
        /// the interface.
        /// </summary>
        private IExpressionTreeDesigner GetDesigner(Type type)
        {
            Type designerType = null;
            IExpressionTreeDesigner result = null;

            var attributes = TypeDescriptor.GetAttributes(type).OfType<DesignerAttribute>();
            foreach (var attr in attributes)
            {
                Type baseType = Type.GetType(attr.DesignerBaseTypeName);
                if (baseType != null && baseType == typeof(IExpressionTreeDesigner))
                {
                    designerType = Type.GetType(attr.DesignerTypeName);
                }
            }

            if (designerType != null)
            {
                result = Activator.CreateInstance(designerType) as IExpressionTreeDesigner;
            }

            return result;
        }

        /// <summary>
        /// Raises RetrieveRuntime with fresh arguments and builds the runtime from those arguments
        /// as the handlers left them. This happens at most once until the field is cleared.
        /// </summary>
        private void EnsureRuntimeExpression()
        {
            if (this.runtime == null)
            {
                RetrieveExpressionArgumentsEventArgs e = new RetrieveExpressionArgumentsEventArgs();

                OnRetrieveRuntimeExpression(e);

                this.runtime = RuntimeExpression.Create(e.RuntimeArguments);
            }
        }

        private void OnRetrieveRuntimeExpression(RetrieveExpressionArgumentsEventArgs e)
        {
            if (this.RetrieveRuntime != null)
            {
                RetrieveRuntime(this, e);
            }
        }

        /// <summary>
        /// Every applicable filter must pass. The current activity is hidden unless
        /// ShowCurrentActivityInTree is set, the activity must be assignable to at least one type
        /// in ActivityTypesFilter, and its Id must appear in ActivityIdsFilter; an empty or null
        /// filter allows all.
        /// </summary>
        private bool CanPopulateActivity(Activity activity)
        {
            if (!ShowCurrentActivityInTree && this.Activity != null && this.Activity.Id == activity.Id)
            {
                return false;
            }

            if (ActivityTypesFilter != null && ActivityTypesFilter.Length > 0)
            {
                Type type = activity.GetType();
                // Assignability admits derived types too, so a filter holding a base activity type
                // admits every activity derived from it.
                Type assignableTo = ActivityTypesFilter.FirstOrDefault(t => t.IsAssignableFrom(type));
                if (assignableTo == null)
                {
                    return false;
                }
            }

            if (ActivityIdsFilter != null && ActivityIdsFilter.Length > 0)
            {
                if (!ActivityIdsFilter.Contains(activity.Id))
                {
                    return false;
                }
            }

            return true;
        }

        private void OnDataSourceTypeChanges()
        {
            // Before the root exists there is nothing to update, since the first population reads
            // the current values anyway.
            if (IsRootNodePopulated)
            {
                PopulateVariables();
            }
        }

        private void OnClrTypeChanged()
        {
            if (IsRootNodePopulated)
            {
                PopulateEnumValues(this.ExpressionClrType);
            }
        }

        /// <summary>
        /// Depth-first search, parent before children. Returns the first node whose Value equals
        /// the given string, or null.
        /// </summary>
        private TreeNode FindNodeByValue(TreeNodeCollection nodes, string value)
        {
            if (nodes != null)
            {
                foreach (TreeNode node in nodes)
                {
                    if (node.Value == value)
                    {
                        return node;
                    }

                    TreeNode result = FindNodeByValue(node.ChildNodes, value);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Depth-first search over all levels, parent before children. Returns the first node whose
        /// Text equals the given string, or null.
        /// </summary>
        private TreeNode FindNodeByText(TreeNodeCollection nodes, string text)
        {
            if (nodes != null)
            {
                foreach (TreeNode node in nodes)
                {
                    if (node.Text == text)
                    {
                        return node;
                    }

                    TreeNode result = FindNodeByText(node.ChildNodes, text);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The message appears only when the page implements IServiceProviderEx and supplies an
        /// IUIService; otherwise the caller's trace is the only record.
        /// </summary>
        private void ShowError(Exception ex)
        {
            if (this.Page is IServiceProviderEx provider)
            {
                var service = provider.GetService<IUIService>();
                if (service != null)
                {
                    service.ShowError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Searches under the given container first and then across the whole page, so the
        /// associated control may sit outside this tree's naming container.
        /// </summary>
        private static Control FindControl(Control parent, string id)
        {
            Control result = ExpressionTreeView.FindControlRecursive(parent, id);
            if (result == null)
            {
                result = ExpressionTreeView.FindControlRecursive(parent.Page, id);
            }

            return result;
        }

        /// <summary>
        /// Control.FindControl looks only within one naming container, so each child is searched
        /// recursively to reach nested containers.
        /// </summary>
        private static Control FindControlRecursive(Control container, string id)
        {
            if (container != null)
            {
                Control result = container.FindControl(id);

                if (result != null)
                {
                    return result;
                }

                foreach (Control child in container.Controls)
                {
                    result = ExpressionTreeView.FindControlRecursive(child, id);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        #endregion Methods

        /// <summary>
        /// Adapter that lets designers add children to a plain TreeNodeCollection, either the
        /// tree's top-level Nodes or a node's ChildNodes, while routing each child through
        /// OnNodePopulating.
        /// </summary>
        protected class RootExpressionNode : IExpressionTreeNode
        {
            private TreeNodeCollection coll;
            private ExpressionTreeView owner;
            private string text;
            private string expression;

            internal RootExpressionNode(IExpressionTreeView owner, string text, string expression, TreeNodeCollection coll)
            {
                // The owner becomes null when the given view is not an ExpressionTreeView.
                this.owner = owner as ExpressionTreeView;
                this.text = text;
                this.expression = expression;
                this.coll = coll;
            }

            public IExpressionTreeView Owner
            {
                get { return this.owner; }
            }

            public string Text
            {
                get { return this.text; }
                set { this.text = value; }
            }

            public string Expression
            {
                get { return this.expression; }
                set { this.expression = value; }
            }

            /// <summary>
            /// Always reports false and ignores writes, because the wrapped collection is being
            /// filled directly.
            /// </summary>
            public bool PopulateOnDemand
            {
                get { return false; }
                set { }
            }

            /// <summary>
            /// Adds only ExpressionTreeNode children that the owner approves, and returns whether
            /// the child was added.
            /// </summary>
            public bool AddChildNode(IExpressionTreeNode child)
            {
                ExpressionTreeNode tn = child as ExpressionTreeNode;

                if (tn != null && this.owner.OnNodePopulating(tn))
                {
                    coll.Add(tn);
                    return true;
                }
                return false;
            }
        }
    }
        #endregion Utilities
}
