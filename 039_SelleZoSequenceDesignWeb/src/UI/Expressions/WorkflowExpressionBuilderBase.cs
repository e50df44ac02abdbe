/*
 * Abstract base for expression-builder user controls. Subclasses supply child controls through the
 * protected ...Control accessors and declare which ones exist through the Supports... flags. Most
 * public properties forward to those children after EnsureChildControls; when the matching flag is
 * false, setters do nothing and getters return a fixed fallback. InitializeFromOptions copies a
 * WorkflowExpressionWizardOptions object into these properties. Load wires the validator to the
 * tree view's parse context, and pre-render fills the tree root and registers the layout script.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Expressions;
using System.ComponentModel;
using System.Web;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Design.Web.UI.Expressions;

namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    /// <summary>
    /// Subclasses must implement Expression and ExpressionTextBoxControl; every other member has a
    /// default.
    /// </summary>
    public abstract class WorkflowExpressionBuilderBase : SequenceUserControl
    {
        public abstract string Expression
        {
            get;
            set;
        }

        protected abstract WebControl ExpressionTextBoxControl
        {
            get;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public virtual Style ExpressionTextBoxStyle
        {
            get
            {
                EnsureChildControls();
                // Returns the live ControlStyle of the subclass's text box, so changes to the
                // returned Style apply to that control directly.
                return ExpressionTextBoxControl.ControlStyle;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public string ExpressionTreeViewSkinID
        {
            get
            {
                // Every tree-view-backed property follows this guard, because the default
                // ExpressionTreeViewControl is null.
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    return ExpressionTreeViewControl.SkinID;
                }

                return string.Empty;
            }
            set
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    ExpressionTreeViewControl.SkinID = value;
                }
            }
        }

        public virtual SqExpressionFormat ExpressionFormat
        {
            get
            {
                // Kept in ViewState here; the code builder overrides this to keep the format in
                // its validator instead.
                return ViewState.Get<SqExpressionFormat>("ExpressionFormat");
            }
            set
            {
                ViewState.Set<SqExpressionFormat>("ExpressionFormat", value);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public virtual bool SupportsExpressionTreeView
        {
            get
            {
                return false;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public virtual bool SupportsToolbar
        {
            get
            {
                return false;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public virtual bool SupportsFuntionsTree
        {
            get
            {
                return false;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public virtual bool SupportsExpressionTextBoxValidator
        {
            get
            {
                return false;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public virtual bool SupportsHtmlDesigntime
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Reads false and discards writes unless a subclass overrides it; InitializeFromOptions
        /// still calls the setter.
        /// </summary>
        public virtual bool EnableHtmlDesigntime
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public virtual string ImageLocation
        {
            get
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    return ExpressionTreeViewControl.ImagesLocation;
                }

                return string.Empty;
            }
            set
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    ExpressionTreeViewControl.ImagesLocation = value;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.Attribute)]
        [DefaultValue(false)]
        public virtual bool ShowToolbar
        {
            get
            {
                // Toolbar visibility maps directly to the toolbar control's Visible flag.
                if (SupportsToolbar)
                {
                    EnsureChildControls();
                    return ExpressionTextBoxToolbarControl.Visible;
                }

                return false;
            }
            set
            {
                if (SupportsToolbar)
                {
                    EnsureChildControls();
                    ExpressionTextBoxToolbarControl.Visible = value;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.Attribute)]
        [Browsable(false)]
        public virtual bool ShowFunctionsTree
        {
            get
            {
                // Functions-tree properties use the SupportsFuntionsTree flag and the
                // ExpressionFuncsTreeViewControl accessor.
                if (SupportsFuntionsTree)
                {
                    EnsureChildControls();
                    return ExpressionFuncsTreeViewControl.Visible;
                }

                return false;
            }
            set
            {
                if (SupportsFuntionsTree)
                {
                    EnsureChildControls();
                    ExpressionFuncsTreeViewControl.Visible = value;
                }
            }
        }

        /// <summary>
        /// Falls back to null when there is no functions tree.
        /// </summary>
        public virtual Type FunctionsTreeObjectType
        {
            get
            {
                if (SupportsFuntionsTree)
                {
                    EnsureChildControls();
                    return ExpressionFuncsTreeViewControl.FunctionsTreeObjectType;
                }

                return null;
            }
            set
            {
                if (SupportsFuntionsTree)
                {
                    EnsureChildControls();
                    ExpressionFuncsTreeViewControl.FunctionsTreeObjectType = value;
                }
            }
        }

        public bool ValidateEmptyExpression
        {
            get
            {
                if (SupportsExpressionTextBoxValidator)
                {
                    EnsureChildControls();
                    return ExpressionTextBoxValidatorControl.ValidateEmptyExpression;
                }

                return false;
            }
            set
            {
                if (SupportsExpressionTextBoxValidator)
                {
                    EnsureChildControls();
                    ExpressionTextBoxValidatorControl.ValidateEmptyExpression = value;
                }
            }
        }

        public bool AllowComplexTypeSelection
        {
            get
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    return this.ExpressionTreeViewControl.AllowComplexTypeSelection;
                }

                return false;
            }
            set
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    this.ExpressionTreeViewControl.AllowComplexTypeSelection = value;
                }
            }
        }

        public bool ShowCurrentActivityInTree
        {
            get
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    return ExpressionTreeViewControl.ShowCurrentActivityInTree;
                }

                return false;
            }
            set
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    this.ExpressionTreeViewControl.ShowCurrentActivityInTree = value;
                }
            }
        }

        /// <summary>
        /// Reads TypeCode.Empty when there is no validator.
        /// </summary>
        public TypeCode ExpressionType
        {
            get
            {
                if (SupportsExpressionTextBoxValidator)
                {
                    EnsureChildControls();
                    return ExpressionTextBoxValidatorControl.ExpressionType;
                }

                return TypeCode.Empty;
            }
            set
            {
                if (SupportsExpressionTextBoxValidator)
                {
                    EnsureChildControls();
                    ExpressionTextBoxValidatorControl.ExpressionType = value;
                }
            }
        }

        public string ExpressionClrType
        {
            get
            {
                if (SupportsExpressionTextBoxValidator)
                {
                    EnsureChildControls();
                    return ExpressionTextBoxValidatorControl.ExpressionClrType;
                }
                return null;
            }
            set
            {
                // Written to both the validator and the tree view when they exist, but read only
                // from the validator, so a subclass with only a tree view reads null after setting
                // it.
                if (SupportsExpressionTextBoxValidator || SupportsExpressionTreeView)
                {
                    EnsureChildControls();

                    if (SupportsExpressionTextBoxValidator)
                    {
                        ExpressionTextBoxValidatorControl.ExpressionClrType = value;
                    }

                    if (SupportsExpressionTreeView)
                    {
                        ExpressionTreeViewControl.ExpressionClrType = value;
                    }
                }
            }
        }

        public bool ShowEnumValues
        {
            get
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    return ExpressionTreeViewControl.ShowEnumValues;
                }

                return false;
            }
            set
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    ExpressionTreeViewControl.ShowEnumValues = value;
                }
            }
        }

        public string[] DataSourcePath
        {
            get
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    return ExpressionTreeViewControl.DataSourcePath;
                }

                return null;
            }
            set
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    ExpressionTreeViewControl.DataSourcePath = value;
                }
            }
        }

        public string DataSourceType
        {
            get
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    return ExpressionTreeViewControl.DataSourceType;
                }

                return null;
            }
            set
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    ExpressionTreeViewControl.DataSourceType = value;
                }
            }
        }

        public string DynamicProviderName
        {
            get
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    return ExpressionTreeViewControl.DynamicProviderName;
                }

                return null;
            }
            set
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    ExpressionTreeViewControl.DynamicProviderName = value;
                }
            }
        }

        public string DynamicFactoryName
        {
            get
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    return ExpressionTreeViewControl.DynamicFactoryName;
                }

                return null;
            }
            set
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    ExpressionTreeViewControl.DynamicFactoryName = value;
                }
            }
        }

        public bool ShowVariables
        {
            get
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    return ExpressionTreeViewControl.ShowVariables;
                }

                return false;
            }
            set
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    ExpressionTreeViewControl.ShowVariables = value;
                }
            }
        }

        public bool DisableTypeConvert
        {
            get
            {
                if (SupportsExpressionTextBoxValidator)
                {
                    EnsureChildControls();
                    return ExpressionTextBoxValidatorControl.DisableTypeConvert;
                }

                return false;
            }
            set
            {
                if (SupportsExpressionTextBoxValidator)
                {
                    EnsureChildControls();
                    ExpressionTextBoxValidatorControl.DisableTypeConvert = value;
                }
            }
        }

        public virtual string ClearExpressionTextBoxClientScript
        {
            get
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Handlers are attached straight to the tree view. With no tree view, the handler is not
        /// stored anywhere and is never raised.
        /// </summary>
        public event EventHandler<ExpressionTreeNodePopulatingEventArgs> ExpressionTreePopulating
        {
            add
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    ExpressionTreeViewControl.Populating += value;
                }
            }
            remove
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    ExpressionTreeViewControl.Populating -= value;
                }
            }
        }

        /// <summary>
        /// Same forwarding for RetrieveRuntime: subscribers receive the tree view's requests for
        /// runtime arguments.
        /// </summary>
        public event EventHandler<RetrieveExpressionArgumentsEventArgs> RetrieveRuntime
        {
            add
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    ExpressionTreeViewControl.RetrieveRuntime += value;
                }
            }
            remove
            {
                if (SupportsExpressionTreeView)
                {
                    EnsureChildControls();
                    ExpressionTreeViewControl.RetrieveRuntime -= value;
                }
            }
        }

        public string ExpressionTextBoxControlID
        {
            get
            {
                // Children are created first so a declared text box exists; returns its server ID,
                // not the client ID, or an empty string.
                EnsureChildControls();
                if (ExpressionTextBoxControl != null)
                {
                    return ExpressionTextBoxControl.ID;
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// The default child accessors return null; subclasses override those whose Supports flag
        /// is true.
        /// </summary>
        protected virtual ExpressionTextBoxToolbar ExpressionTextBoxToolbarControl
        {
            get
            {
                return null;
            }
        }

        protected virtual ExpressionTreeView ExpressionTreeViewControl
        {
            get
            {
                return null;
            }
        }

        protected virtual ExpressionFuncsTreeView ExpressionFuncsTreeViewControl
        {
            get
            {
                return null;
            }
        }

        protected virtual ExpressionTextBoxValidator ExpressionTextBoxValidatorControl
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// A missing type defaults to TypeCode.Object and a missing format to Object. The format
        /// must be set before the text, because the braces rule below reads this.ExpressionFormat.
        /// </summary>
        public virtual void InitializeFromOptions(WorkflowExpressionWizardOptions options)
        {
            // Type
            if (options.ExpressionType.HasValue)
            {
                this.ExpressionType = options.ExpressionType.Value;
            }
            else
            {
                this.ExpressionType = TypeCode.Object;
            }

            // Expression format
            if (options.ExpressionFormat.HasValue)
            {
                this.ExpressionFormat = options.ExpressionFormat.Value;
            }
            else
            {
                this.ExpressionFormat = SqExpressionFormat.Object;
            }

            // Changed only when the option has a value, so an unset option keeps the current
            // setting.
            if (options.EnableHtmlDesigntime.HasValue)
            {
                this.EnableHtmlDesigntime = options.EnableHtmlDesigntime.Value;
            }

            string expression = null;
            // A non-empty Value takes priority over Object. Object is cast to string, so a
            // non-string Object throws InvalidCastException.
            if (!String.IsNullOrEmpty(options.Value))
            {
                expression = options.Value;
            }
            else if (options.Object != null)
            {
                expression = (string)options.Object;
            }

            // In Object format with SurroundWithBraces, the text must be wrapped in braces. "{ a +
            // b }" becomes "a + b", while text missing either brace is replaced by an empty
            // string.
            if ((this.ExpressionFormat == SqExpressionFormat.Object) &&
                options.SurroundWithBraces &&
                !String.IsNullOrEmpty(expression))
            {
                if ((expression[0] == '{') &&
                    (expression[expression.Length - 1] == '}'))
                {
                    // The second Remove uses the original length: "{x}" (length 3) becomes "x}"
                    // and then loses everything from index 1, leaving "x" before Trim.
                    expression = expression.Remove(0, 1).Remove(expression.Length - 2).Trim();
                }
                else
                {
                    expression = String.Empty;
                }
            }

            // Assigned even when null; how null is handled depends on the subclass's Expression
            // setter.
            this.Expression = expression;

            // ExpressionClrType
            this.ExpressionClrType = options.ExpressionClrType;

            // ShowEnumValues
            this.ShowEnumValues = options.ShowEnumValues;

            // DisableTypeConvert
            this.DisableTypeConvert = options.DisableTypeConvert;

            // Initialize dynamic properties
            this.DynamicProviderName = options.DynamicProviderName;
            // Both dynamic names are copied without checks, replacing earlier values even with
            // null.
            this.DynamicFactoryName = options.DynamicFactoryName;

            // Datasource
            string dataSourceType = options.DataSourceType;
            string[] dataSourcePath = options.DataSourcePath;

            // A non-empty path or a non-empty type turns ShowVariables on. Neither branch ever
            // turns it off, so an earlier true remains.
            if ((dataSourcePath != null) && (dataSourcePath.Length > 0))
            {
                // Initialize Datasource
                this.DataSourcePath = dataSourcePath;
                this.ShowVariables = true;
            }

            if (!String.IsNullOrEmpty(dataSourceType))
            {
                this.DataSourceType = dataSourceType;
                this.ShowVariables = true;
            }

            // Only ever switches empty-expression validation on; a false option leaves the current
            // setting.
            if (options.ValidateEmptyExpression)
            {
                this.ValidateEmptyExpression = true;
            }

            // Copied without checks, so this replaces whatever value the tree view held.
            this.AllowComplexTypeSelection = options.AllowComplexTypeSelection;

            this.ShowCurrentActivityInTree = options.ShowCurrentActivityInTree;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Attached on every load, postbacks included, because event subscriptions are not kept
            // between requests.
            if (SupportsExpressionTextBoxValidator)
            {
                ExpressionTextBoxValidatorControl.ParseContextCreating += this.OnExpressionTextBoxValidatorParseContextCreating;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Makes sure the tree's root node is filled before output is rendered.
            this.ExpressionTreeViewControl.EnsureRootNodePopulated();


            // Registered under a fixed key for each control type, so several builders of one type
            // on a page include the script only once.
            ScriptManager.RegisterClientScriptInclude(this, this.GetType(), "ExpressionBuilderResizeLayout", 
                SelleZo.Sequence.Web.Utility.UrlUtility.GetFingerprint("~/Web/UI/Resources/JavaScript/ExpressionBuilder.js"));
        }

        /// <summary>
        /// Just before the validator parses, its ParseArguments is replaced with a one-element
        /// array holding the tree view's ParseContext, so validation runs against that context.
        /// </summary>
        private void OnExpressionTextBoxValidatorParseContextCreating(object sender, EventArgs e)
        {
            ((ExpressionTextBoxValidator)sender).ParseArguments = new object[] { ExpressionTreeViewControl.ParseContext };
        }
        
    }
}
