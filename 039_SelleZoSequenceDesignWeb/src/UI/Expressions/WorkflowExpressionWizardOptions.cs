/*
 * Describes how to open the expression wizard dialog and carries its settings as query-string and
 * extra-data entries. The public constructors set the dialog page, size and window behaviour and
 * add the workflow, activity and form ids. The wizard page rebuilds an instance from the request
 * query and reads the same keys back. Most boolean options store 1 for true and drop the key for
 * false, so a missing key reads as false. Ids are parsed back into Guids, and the data source path
 * is spread over numbered extra-data keys.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using SelleZo.Sequence.Extensions;
    using SelleZo.Sequence.Forms;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Utility;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Represents the options that control the configuration of the Workflow Expression Wizard form.
    /// </summary>
    [Serializable]
    public class WorkflowExpressionWizardOptions : ShowModalDialogOptions
    {
        /// <summary>
        /// These constants are the key names the options are stored under, and the wizard reads
        /// values back by the same names, so renaming one changes which values are found; the
        /// workflow id uses the literal key workflowId instead.
        /// </summary>
        public const string PageTitleKey = "pageTitle";
        public const string WizardTitleKey = "wzTitle";
        public const string WizardDescriptionKey = "wzDesc";
        
        public const string ExpressionTypeKey = "exprType";
        public const string ExpressionClrTypeKey = "exprClrType";
        public const string ExpressionFormatKey = "exprFormat";
        public const string ValidateEmptyExpressionKey = "exprRequired";
        public const string ValidateOnCloseKey = "validateOnClose";
        public const string ActivityIdKey = "activityId";
        public const string FormIdKey = "formId";
        public const string AllowComplexTypeSelectionKey = "allowComplexType";
        public const string ShowCurrentActivityInTreeKey = "sca";
        public const string InputProviderKey = "ip";
        public const string DataSourceTypeKey = "ds";
        public const string SurroundWithBracesKey = "swb";
        public const string ShowEnumValuesKey = "sev";
        public const string DynamicFactoryNameKey = "dpk";
        public const string DynamicProviderNameKey = "dpf";
        public const string EnableHtmlDesigntimeKey = "htd";
        public const string UseCodeExpressionEditorKey = "uce";
        public const string DisableTypeConvertKey = "dtc";

        /// <summary>
        /// Used by the wizard page to rebuild the options from its request query, so the getters
        /// return what the opener sent.
        /// </summary>
        internal WorkflowExpressionWizardOptions(System.Web.UI.Control owner, string query)
            : base(owner, query)
        {
        }

        public WorkflowExpressionWizardOptions(System.Web.UI.Control owner, Workflow workflow)
            : this(owner, workflow, null, null)
        {
        }

        public WorkflowExpressionWizardOptions(System.Web.UI.Control owner, Workflow workflow, Activity activity)
            : this(owner, workflow, activity, null)
        {
        }

        /// <summary>
        /// Each non-null argument adds its id; with all three null, only the defaults from the
        /// private constructor remain.
        /// </summary>
        public WorkflowExpressionWizardOptions(System.Web.UI.Control owner, Workflow workflow, Activity activity, Form form)
            : this(owner)
        {
            if (workflow != null)
            {
                QueryString.Add("workflowId", workflow.Id.ToString());
            }
            if (activity != null)
            {
                QueryString.Add(ActivityIdKey, activity.Id.ToString());
            }
            if (form != null)
            {
                QueryString.Add(FormIdKey, form.Id.ToString());
            }
        }

        /// <summary>
        /// Stores the id, as its string form, under workflowId, the key the WorkflowId getter
        /// parses back.
        /// </summary>
        public WorkflowExpressionWizardOptions(System.Web.UI.Control owner, Guid workflowId)
            : this(owner)
        {
            Guard.ArgumentNotEmpty("workflowId", workflowId);

            QueryString.Add("workflowId", workflowId.ToString());
        }

        /// <summary>
        /// Each public constructor ends up here, so every dialog they describe gets the same page
        /// URL, a resizable 1024 by 768 window with no scrolling or status bar, and CancelPostBack
        /// set.
        /// </summary>
        private WorkflowExpressionWizardOptions(System.Web.UI.Control owner)
            : base(owner)
        {
            Url = "~/Web/UI/Expressions/WorkflowExpressionWizard.aspx";
            Width = System.Web.UI.WebControls.Unit.Pixel(1024);
            Height = System.Web.UI.WebControls.Unit.Pixel(768);
            Scrollable = false;
            Resizable = true;
            ShowStatusBar = false;

            // To prevent the parent form receiving t first postback of the
            // wizard's validator, that could be associated with a validationgroup
            // in the parent form.
            CancelPostBack = true;
        }


        /// <summary>
        /// Read by the wizard's Render and applied only when non-empty.
        /// </summary>
        public string PageTitle
        {
            get { return QueryString[PageTitleKey]; }
            set { QueryString[PageTitleKey] = value; }
        }

        public string WizardTitle
        {
            get { return QueryString[WizardTitleKey]; }
            set { QueryString[WizardTitleKey] = value; }
        }

        public string WizardDescription
        {
            get { return QueryString[WizardDescriptionKey]; }
            set { QueryString[WizardDescriptionKey] = value; }
        }

        public string ExpressionClrType
        {
            get { return QueryString[ExpressionClrTypeKey]; }
            set { QueryString[ExpressionClrTypeKey] = value; }
        }

        /// <summary>
        /// Boolean options share one encoding: true stores 1, false removes the key, and any value
        /// other than 1 reads as false. Example: sev=1 gives true, while sev=0 or no sev gives
        /// false.
        /// </summary>
        public bool ShowEnumValues
        {
            get { return QueryString[ShowEnumValuesKey] == "1"; }
            set
            {
                if (value)
                    QueryString[ShowEnumValuesKey] = "1";
                else
                    QueryString.Remove(ShowEnumValuesKey);
            }
        }

        /// <summary>
        /// Stored as the TypeCode name, for example Int32; Enum.Parse also accepts a numeric
        /// string, and an unknown name throws when read. Assigning null removes the key.
        /// </summary>
        public TypeCode? ExpressionType
        {
            get
            {
                string exprType = QueryString[ExpressionTypeKey];
                if (!String.IsNullOrEmpty(exprType))
                    return (TypeCode)Enum.Parse(typeof(TypeCode), exprType);

                return null;
            }
            set
            {
                if (value.HasValue)
                    QueryString[ExpressionTypeKey] = value.Value.ToString();
                else
                    QueryString.Remove(ExpressionTypeKey);
            }
        }

        /// <summary>
        /// Same scheme as ExpressionType, using the SqExpressionFormat names.
        /// </summary>
        public SqExpressionFormat? ExpressionFormat
        {
            get
            {
                string exprFormat = QueryString[ExpressionFormatKey];
                if (!String.IsNullOrEmpty(exprFormat))
                    return (SqExpressionFormat)Enum.Parse(typeof(SqExpressionFormat), exprFormat);

                return null;
            }
            set
            {
                if (value.HasValue)
                    QueryString[ExpressionFormatKey] = value.Value.ToString();
                else
                    QueryString.Remove(ExpressionFormatKey);
            }
        }

        public bool ValidateOnClose
        {
            get { return QueryString[ValidateOnCloseKey] == "1"; }
            set
            {
                if (value)
                    QueryString[ValidateOnCloseKey] = "1";
                else
                    QueryString.Remove(ValidateOnCloseKey);
            }
        }

        /// <summary>
        /// Unlike the other flags, this one has three states: a missing or empty key reads as null,
        /// 1 as true and anything else as false. The setter always writes a key, 0 for null or
        /// false, so after any assignment it reads true or false, never null.
        /// </summary>
        public bool? EnableHtmlDesigntime
        {
            get
            {
                string value = QueryString[EnableHtmlDesigntimeKey];
                if (!string.IsNullOrEmpty(value))
                    return value == "1";

                return null;
            }
            set
            {
                if (value.GetValueOrDefault(false))
                    QueryString[EnableHtmlDesigntimeKey] = "1";
                else
                    QueryString[EnableHtmlDesigntimeKey] = "0";
            }
        }


        public bool ValidateEmptyExpression
        {
            get { return QueryString[ValidateEmptyExpressionKey] == "1"; }
            set
            {
                if (value)
                    QueryString[ValidateEmptyExpressionKey] = "1";
                else
                    QueryString.Remove(ValidateEmptyExpressionKey);
            }
        }

        public bool AllowComplexTypeSelection
        {
            get { return QueryString[AllowComplexTypeSelectionKey] == "1"; }
            set
            {
                if (value)
                    QueryString[AllowComplexTypeSelectionKey] = "1";
                else
                    QueryString.Remove(AllowComplexTypeSelectionKey);
            }
        }

        public bool SurroundWithBraces
        {
            get { return QueryString[SurroundWithBracesKey] == "1"; }
            set
            {
                if (value)
                    QueryString[SurroundWithBracesKey] = "1";
                else
                    QueryString.Remove(SurroundWithBracesKey);
            }
        }

        /// <summary>
        /// The wizard treats a Guid.Empty result as meaning that no activity was given.
        /// </summary>
        public Guid ActivityId
        {
            get
            {
                Guid value;
                GuidUtil.TryParse(QueryString[ActivityIdKey], out value);
                return value;
            }
        }

        public Guid WorkflowId
        {
            get
            {
                Guid value;
                GuidUtil.TryParse(QueryString["workflowId"], out value);
                return value;
            }
        }

        public Guid FormId
        {
            get
            {
                Guid value;
                GuidUtil.TryParse(QueryString[FormIdKey], out value);
                return value;
            }
        }

        public bool ShowCurrentActivityInTree
        {
            get { return QueryString[ShowCurrentActivityInTreeKey] == "1"; }
            set
            {
                if (value)
                    QueryString[ShowCurrentActivityInTreeKey] = "1";
                else
                    QueryString.Remove(ShowCurrentActivityInTreeKey);
            }
        }

        /// <summary>
        /// Holds a type name that the wizard resolves with Type.GetType, so the name must be
        /// resolvable from the web application, for example an assembly-qualified name.
        /// </summary>
        public string InputProvider
        {
            get { return QueryString[InputProviderKey]; }
            set { QueryString[InputProviderKey] = value; }
        }

        /// <summary>
        /// Gets or sets the path to a datasource in the form of typenames.
        /// </summary>
        public string[] DataSourcePath
        {
            // Collects every extra-data key made of d followed by an integer, sorted by that
            // integer. The integer test keeps ds, dpk and dpf, which also start with d, out of the
            // path. Example: d0=A and d2=C with no d1 read back as [A, C], and no matching keys
            // gives null rather than an empty array.
            get
            {
                SortedDictionary<int, string> paths = null;
                for (int i = 0; i < ExtraData.Count; i++)
                {
                    string key = ExtraData.Keys[i];
                    int index;
                    if (key.StartsWith("d") && int.TryParse(key.Substring(1), out index))
                    {
                        if (paths == null)
                        {
                            paths = new SortedDictionary<int, string>();
                        }
                        paths[index] = ExtraData[key];
                    }
                }

                if (paths != null)
                    return paths.Values.ToArray();

                return null;
            }
            set
            {
                // Walks backwards so removing a key does not shift keys that have not been visited
                // yet; old entries are cleared before new ones are written.
                for (int i = ExtraData.Count - 1; i >= 0; i--)
                {
                    string key = ExtraData.Keys[i];
                    int index;
                    if (key.StartsWith("d") && int.TryParse(key.Substring(1), out index))
                    {
                        ExtraData.Remove(key);
                    }
                }

                if (value != null)
                {
                    // Null or empty entries are skipped, but each stored entry keeps its array
                    // index in its key, so [A, null, C] is stored as d0 and d2.
                    for (int i = 0; i < value.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(value[i]))
                        {
                            ExtraData["d" + i.ToString(CultureInfo.InvariantCulture)] = value[i];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike most options, this value and the two dynamic names are kept in ExtraData rather
        /// than in QueryString.
        /// </summary>
        public string DataSourceType
        {
            get { return ExtraData[DataSourceTypeKey]; }
            set { ExtraData[DataSourceTypeKey] = value; }
        }

        public string DynamicProviderName
        {
            get { return ExtraData[DynamicProviderNameKey]; }
            set { ExtraData[DynamicProviderNameKey] = value; }
        }

        public string DynamicFactoryName
        {
            get { return ExtraData[DynamicFactoryNameKey]; }
            set { ExtraData[DynamicFactoryNameKey] = value; }
        }

        /// <summary>
        /// Read by the wizard's OnInit, only on the first request, to choose between the code
        /// editor control and the default one.
        /// </summary>
        public bool UseCodeExpressionEditor
        {
            get { return QueryString[UseCodeExpressionEditorKey] == "1"; }
            set
            {
                if (value)
                    QueryString[UseCodeExpressionEditorKey] = "1";
                else
                    QueryString.Remove(UseCodeExpressionEditorKey);
            }
        }

        public bool DisableTypeConvert
        {
            get { return QueryString[DisableTypeConvertKey] == "1"; }
            set
            {
                if (value)
                    QueryString[DisableTypeConvertKey] = "1";
                else
                    QueryString.Remove(DisableTypeConvertKey);
            }
        }

    }

}
