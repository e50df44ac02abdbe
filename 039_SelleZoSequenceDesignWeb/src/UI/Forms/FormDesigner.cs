/*
 * Base class for the designers behind the form editor pages. It reads formId and fieldId from the
 * request query string and resolves the edited Form and FormField from the host's current workflow
 * element. From these it builds the editor, actions, details, toolbar and work-area URLs. Every
 * URL starts from the query built by SetBaseQueryString, which subclasses extend, and
 * RegisterClientVariables writes that same query into page script. Subclasses create and load the
 * form through CreateFormCore and LoadFormCore. CreateForm and the IFormLoaderService members then
 * store the resulting ids, so later URLs and script variables point at that form. Service lookups
 * are passed straight to the host.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web;
using CheckBoxField = SelleZo.Sequence.Forms.CheckBoxField;
using ImageField = SelleZo.Sequence.Forms.ImageField;
using ButtonField = SelleZo.Sequence.Forms.ButtonField;

namespace SelleZo.Sequence.Design.Web.UI.Forms
{
    public abstract class FormDesigner : IServiceProviderEx, IFormLoaderService
    {
        #region Private Fields

        /// <summary>
        /// Returned by GetSupportedFormFields to any designer that does not override it; the static
        /// constructor fills it once per application domain.
        /// </summary>
        private static List<Type> supportedTypes;

        /// <summary>
        /// Starts as the "formId" query value and is replaced by the id of any form that CreateForm
        /// or IFormLoaderService.LoadForm produces.
        /// </summary>
        private Guid formId;
        /// <summary>
        /// Guid.Empty means no field is being edited; URLs, script variables and the Field fallback
        /// all check for it.
        /// </summary>
        private Guid fieldId;
        private Page page;
        private IWorkflowElementDesignerHost host;

        #endregion

        #region Ctor

        /// <summary>
        /// The order of the types added here is the order GetSupportedFormFields hands back to
        /// callers.
        /// </summary>
        static FormDesigner()
        {
            supportedTypes = new List<Type>();
            supportedTypes.Add(typeof(TextBoxField));
            supportedTypes.Add(typeof(ComboBoxField));
            supportedTypes.Add(typeof(AdvancedComboField));
            supportedTypes.Add(typeof(SPComboField));
            supportedTypes.Add(typeof(DynamicMethodComboField));
            supportedTypes.Add(typeof(DateField));
            supportedTypes.Add(typeof(TextAreaField));
            supportedTypes.Add(typeof(OptionGroupField));
            supportedTypes.Add(typeof(CheckBoxField));
            supportedTypes.Add(typeof(HyperlinkField));
            supportedTypes.Add(typeof(FileUploadField));
            supportedTypes.Add(typeof(LabelControlField));
            supportedTypes.Add(typeof(ImageField));
            supportedTypes.Add(typeof(ButtonField));
            supportedTypes.Add(typeof(SubformField));
            supportedTypes.Add(typeof(PasswordField));
            supportedTypes.Add(typeof(HorizontalLineField));
            supportedTypes.Add(typeof(RectangleField));
        }

        /// <summary>
        /// Page must be assigned before the query-string reads, because the Page property returns
        /// this field.
        /// </summary>
        protected FormDesigner(FormPage page)
        {
            this.page = page;
            this.host = page.Host;
            GuidUtil.TryParse(Page.Request.QueryString["formId"], out this.formId);
            GuidUtil.TryParse(Page.Request.QueryString["fieldId"], out this.fieldId);

        }

        /// <summary>
        /// Same setup as the FormPage constructor, for pages that edit a single field.
        /// </summary>
        protected FormDesigner(FormFieldPage page)
        {
            this.page = page;
            this.host = page.Host;
            GuidUtil.TryParse(Page.Request.QueryString["formId"], out this.formId);
            GuidUtil.TryParse(Page.Request.QueryString["fieldId"], out this.fieldId);
        }

        #endregion

        #region Abstract Methods

        public abstract IFormEditContext RequestEditContext();

        public abstract IFormFieldEditContext RequestFieldEditContext(FormField field);

        public abstract string[] GetDataSourceColumnsList();

        protected abstract Form CreateFormCore();

        protected abstract Form LoadFormCore();

        #endregion

        #region Public Properties

        protected Page Page
        {
            get { return this.page; }
        }

        public Guid FormId
        {
            get { return this.formId; }
        }

        /// <summary>
        /// Works whether the host is editing a whole form or one of its fields: a field yields its
        /// owning form. Any other element gives null.
        /// </summary>
        public Form Form
        {
            get
            {
                WorkflowElement wfElement = this.host.WorkflowElement;

                if (wfElement is Form)
                {
                    return (Form)wfElement;
                }

                if (wfElement is FormField)
                {
                    return ((FormField)wfElement).Form;
                }

                return null;
            }
        }

        /// <summary>
        /// When the host is editing the form itself, this falls back on the fieldId from the query
        /// string. It gives null when that id is empty.
        /// </summary>
        public FormField Field
        {
            get
            {
                WorkflowElement wfElement = this.host.WorkflowElement;

                if (wfElement is FormField)
                {
                    return (FormField)wfElement;
                }

                if (wfElement is Form && this.fieldId != Guid.Empty)
                {
                    return ((Form)wfElement).GetField(this.fieldId);
                }

                return null;
            }
        }

        public virtual System.Globalization.CultureInfo Culture
        {
            get { return GlobalizationInfo.Current.Culture; }
        }

        public virtual System.Globalization.CultureInfo UICulture
        {
            get { return GlobalizationInfo.Current.UICulture; }
        }

        internal IWorkflowElementDesignerHost Host
        {
            get { return this.host; }
        }

        /// <summary>
        /// Chooses MainEditForm when a form could be resolved from the host and StepForm otherwise.
        /// The choice is made fresh on every read.
        /// </summary>
        public virtual string BaseEditorUrl
        {
            get
            {
                return (this.Form != null) ?
                  Page.ResolveUrl("~/Modules/Workflow/Wizard/FormEditor/MainEditForm.aspx") :
                  Page.ResolveUrl("~/Modules/Workflow/Wizard/FormEditor/StepForm.aspx");
            }
        }

        protected virtual string BaseActionsUrl
        {
            get
            {
                return Page.ResolveUrl("~/Modules/Workflow/Wizard/FormEditor/FormAction.aspx");
            }
        }

        protected virtual string BaseDetailsUrl
        {
            get
            {
                return Page.ResolveUrl("~/Modules/Workflow/Wizard/FormEditor/FieldDetails.aspx");
            }
        }

        protected virtual string BaseToolbarUrl
        {
            get
            {
                return Page.ResolveUrl("~/Modules/Workflow/Wizard/FormEditor/frmTollbar.aspx");
            }
        }

        /// <summary>
        /// Forms with IsMultiple set are edited in the continuous layout page; everything else,
        /// including a null form, uses EditForm.
        /// </summary>
        protected virtual string BaseWorkAreaUrl
        {
            get
            {
                if (this.Form != null && this.Form.IsMultiple)
                {
                    return Page.ResolveUrl("~/Modules/Workflow/Wizard/FormEditor/EditFormContinous.aspx");
                }

                return Page.ResolveUrl("~/Modules/Workflow/Wizard/FormEditor/EditForm.aspx");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// ParseQueryString(string.Empty) gives an empty collection whose ToString produces a
        /// URL-encoded query, for example "formId=&lt;guid&gt;&amp;fieldId=&lt;guid&gt;".
        /// </summary>
        public virtual string GetEditorUrl()
        {
            NameValueCollection query = System.Web.HttpUtility.ParseQueryString(string.Empty);
            SetBaseQueryString(query);
            return this.BaseEditorUrl + "?" + query.ToString();
        }

        /// <summary>
        /// Like the editor URL, but the incoming "QS" value is also passed on unchanged.
        /// </summary>
        public virtual string GetActionsUrl()
        {
            NameValueCollection query = System.Web.HttpUtility.ParseQueryString(string.Empty);
            SetBaseQueryString(query);
            query.Add("QS", Page.Request.QueryString["QS"]);
            return this.BaseActionsUrl + "?" + query.ToString();

        }

        public virtual string GetDetailsUrl()
        {
            NameValueCollection query = System.Web.HttpUtility.ParseQueryString(string.Empty);
            SetBaseQueryString(query);
            return this.BaseDetailsUrl + "?" + query.ToString();

        }

        public virtual string GetToolbarUrl()
        {
            NameValueCollection query = System.Web.HttpUtility.ParseQueryString(string.Empty);
            SetBaseQueryString(query);
            query.Add("QS", Page.Request.QueryString["QS"]);
            return this.BaseToolbarUrl + "?" + query.ToString();
        }

        /// <summary>
        /// Adds the fixed Configure and PageNum values plus the incoming "QS" on top of the base
        /// query.
        /// </summary>
        public virtual string GetWorkAreaUrl()
        {
            NameValueCollection query = System.Web.HttpUtility.ParseQueryString(string.Empty);
            SetBaseQueryString(query);
            query.Add("Configure", "1");
            query.Add("PageNum", "300");
            query.Add("QS", Page.Request.QueryString["QS"]);
            return this.BaseWorkAreaUrl + "?" + query.ToString();
        }

        /// <summary>
        /// Uses the Field property, so the field may be null when neither the host nor the query
        /// string identifies one.
        /// </summary>
        public virtual IFormFieldEditContext RequestFieldEditContext()
        {
            return RequestFieldEditContext(this.Field);
        }

        /// <summary>
        /// Stores the new form's id so that URLs built afterwards refer to the created form. A null
        /// result leaves formId as it was.
        /// </summary>
        public virtual Form CreateForm()
        {
            Form form = this.CreateFormCore();

            if (form != null)
            {
                this.formId = form.Id;
            }

            return form;
        }

        /// <summary>
        /// Collects values through the virtual SetExpressionParameters. Subclasses can add to the
        /// list after the base entry.
        /// </summary>
        public object[] GetExpressionParameters()
        {
            ArrayList parameters = new ArrayList();
            SetExpressionParameters(parameters);
            return parameters.ToArray();
        }

        /// <summary>
        /// Loads the whole form through LoadFormCore and then picks the field by fieldId. The
        /// result is null if either the form or the id is missing.
        /// </summary>
        protected virtual FormField LoadFieldCore()
        {
            Form form = this.LoadFormCore();

            if (form != null && this.fieldId != Guid.Empty)
            {
                return form.GetField(this.fieldId);
            }

            return null;
        }

        /// <summary>
        /// The base list holds one entry: a wrapper around the current HttpContext.
        /// </summary>
        protected virtual void SetExpressionParameters(ArrayList parameters)
        {
            parameters.Add(new SelleZo.Sequence.Web.HttpContextWrapper(HttpContext.Current));
        }

        public virtual IEnumerable<Type> GetSupportedFormFields()
        {
            return supportedTypes;
        }

        #region Add JS Vars

        /// <summary>
        /// Emits baseQuery, formId and, when set, fieldId as global script variables. Each value is
        /// placed inside single quotes, and baseQuery carries the same encoded query the URLs use.
        /// </summary>
        public virtual void RegisterClientVariables(StringBuilder scriptBuilder)
        {
            NameValueCollection baseQuery = System.Web.HttpUtility.ParseQueryString(string.Empty);
            SetBaseQueryString(baseQuery);
            scriptBuilder.AppendFormat("var baseQuery = '{0}';\n\t", baseQuery);
            scriptBuilder.AppendFormat("var formId = '{0}';\n\t", this.formId);
            if (this.fieldId != Guid.Empty)
            {
                scriptBuilder.AppendFormat("var fieldId = '{0}';\n\t", this.fieldId.ToString());
            }
        }
        #endregion

        /// <summary>
        /// formId is always added, even when it is Guid.Empty, while fieldId is added only when it
        /// is set. Overrides add their own keys and then call this method.
        /// </summary>
        protected virtual void SetBaseQueryString(NameValueCollection query)
        {
            query.Add("formId", this.formId.ToString());
            if (this.fieldId != Guid.Empty)
            {
                query.Add("fieldId", this.fieldId.ToString());
            }
        }

        #endregion

        #region Interface Implementation

        /// <summary>
        /// Keeps formId in step with the loaded form, so later URLs use the loaded form's id.
        /// </summary>
        Form IFormLoaderService.LoadForm()
        {
            Form form = this.LoadFormCore();

            if (form != null)
            {
                this.formId = form.Id;
            }

            return form;
        }

        /// <summary>
        /// LoadFieldCore calls LoadFormCore again, so the form is loaded a second time. A found
        /// field replaces fieldId.
        /// </summary>
        FormField IFormLoaderService.LoadField()
        {
            FormField field = this.LoadFieldCore();

            if (field != null)
            {
                this.fieldId = field.Id;
            }

            return field;
        }

        /// <summary>
        /// Both lookups go to the host; this class holds no services of its own.
        /// </summary>
        public T GetService<T>()
        {
            return this.host.GetService<T>();
        }

        public object GetService(Type serviceType)
        {
            return this.host.GetService(serviceType);
        }

        #endregion
    }
}
