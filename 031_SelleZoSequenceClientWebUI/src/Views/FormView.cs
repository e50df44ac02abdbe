/*
 * Renders a workflow activity's form as an ASP.NET server control. It resolves the form, walking a
 * subform path taken from the query string, binds it to data supplied through the view model, and
 * turns the form into XML. It then runs an XSLT over that XML to produce HTML for an inner div,
 * and writes the JavaScript the client scripts need for saving, subforms and paging. Posted values
 * return through hidden inputs and two hidden buttons, and btnPostBack_Click and OnSaveButtonClick
 * read them, validate them and pass them to the model's Save or Submit command. Page index, sort
 * order, data keys and the initialization flag live in ViewState, while subform data still being
 * edited is kept in Session under each subform field's id.
 */
namespace SelleZo.Sequence.Client.Web.UI.Views
{
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Client.Views;
    using SelleZo.Sequence.Client.Web.UI;
    using SelleZo.Sequence.Client.Web.UI.Controls;
    using SelleZo.Sequence.Client.ViewModels;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Diagnostics;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Forms;
    using SelleZo.Sequence.Forms.HtmlView;
    using SelleZo.Sequence.Globalization;
    using SelleZo.Sequence.Messaging;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Web;
    using SelleZo.Sequence.Web.Security;
    using SelleZo.Sequence.Web.Utility;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Xml;
    using System.Xml.Xsl;

    /// <summary>
    /// Represents a Workflow activity Form UI View.
    /// </summary>
    public class FormView : WebControl, INamingContainer, IFormUIView
    {
        /// <summary>
        /// Page size used for a single-record form, so the pager (if any) would count one record
        /// per page.
        /// </summary>
        private static readonly int defaultPageSize = 1;

        /// <summary>
        /// View model assigned through DataContext; it supplies the activity instance, permission
        /// level and the Save and Submit commands, and most members dereference it, so it has to be
        /// set before child controls are created.
        /// </summary>
        private FormViewModel model;

        /// <summary>
        /// Receives the XSLT output as InnerHtml; its view state is switched off in
        /// CreateControlHierarchy, so the HTML is produced again on every request rather than
        /// restored.
        /// </summary>
        private HtmlGenericControl renderForm;
        private Pager pager;

        private Button btnSave;
        private Button btnPostBack;
        protected HtmlInputHidden closeActionItem;
        /// <summary>
        /// Posted form data kept after a failed validation or save, so BuildForm can re-render what
        /// the user typed instead of the stored record.
        /// </summary>
        private FormInstance inputData;
        protected HtmlInputHidden saveSubFormRoot;
        private HtmlInputHidden txtRowEvent;
        private HtmlInputHidden eventHidden;
        private HtmlGenericControl smartComboWrap;
        private HtmlSelect smartComboList;
        private HtmlInputHidden doRedirect;
        private HtmlImage reset;
        private HtmlInputHidden txtInsert;
        private HtmlGenericControl progressDiv;
        private HtmlGenericControl ifrmProgress;
        private HtmlGenericControl progressDivTop;
        private HtmlImage imageProgress;
        private Button btnContinue;

        /// <summary>
        /// Set by the postback handlers so that OnPreRender binds and rebuilds the form after the
        /// events have run; the saving-error path resets it so the re-rendered posted values are
        /// not replaced by stored data.
        /// </summary>
        private bool requiresDataBinding;
        /// <summary>
        /// True while a handler calls OnPageIndexChanging itself after it has already saved, so
        /// that method does not save the same post a second time.
        /// </summary>
        private bool suspandSaveEventOnPaging;

        private Form form;
        private object formOwner;
        /// <summary>
        /// Rows to display, assigned by a DataBinding handler or directly through Data;
        /// TransformXmlFromDataSource triggers a bind when it is still null.
        /// </summary>
        private FormDataView data;
        /// <summary>
        /// Built lazily from the query string by SearchCriteria and reused for the rest of the
        /// request.
        /// </summary>
        private DbDataSourceExecutionFilter searchCriteria;
        private XsltArgumentList argsList;

        /// <summary>
        /// Result of the last ValidateInput call; ShowErrors reads its error list and HasErrors
        /// checks it.
        /// </summary>
        private FormInstanceValidationResult validationResult;
        /// <summary>
        /// Set only when the model reports saving errors, separately from validation errors.
        /// </summary>
        private bool hasErrors;

        /// <summary>
        /// Gets or sets the form.
        /// </summary>
        /// <value>The form.</value>
        public Form Form
        {
            get { return this.form; }
            set
            {
                // IsMultiple is copied into ViewState so it is still known on a postback before
                // EnsureForm resolves the form again.
                this.form = value;
                if (value != null)
                {
                    this.IsMultiple = value.IsMultiple;
                }
            }
        }

        /// <summary>
        /// Gets or sets the form owner.
        /// </summary>
        /// <value>The form owner.</value>
        public object FormOwner
        {
            get { return this.formOwner; }
            set
            {
                this.formOwner = value;
                if (value is SubformField)
                {
                    // The subform field id is kept in ViewState because BuildForm and SaveData
                    // derive the Session key for the subform's pending data from it on later
                    // requests.
                    this.ViewState["SubFormField"] = ((SubformField)value).Id;
                }
            }
        }

        /// <summary>
        /// Data source
        /// </summary>
        public FormDataView Data
        {
            private get { return this.data; }
            set
            {
                this.data = value;
                // The unique keys of the bound rows are stored in ViewState, in row order, so
                // GetPostData can hand them to HtmlFormDataReader when the rows come back in a
                // later post; assigning null clears them.
                this.DataKeys = this.data == null ? null : this.data.Select(drv => drv.UniqueKey).ToArray();
            }
        }

        private SelleZo.Sequence.Data.DataKey[] DataKeys
        {
            // Returns null when nothing was bound yet; SaveData treats a null or empty array on a
            // single form as a new record.
            get { return this.ViewState["DataKeys"] as SelleZo.Sequence.Data.DataKey[]; }
            set { this.ViewState["DataKeys"] = value; }
        }

        #region IFormUIView Members

        event EventHandler IFormUIView.DataBinding
        {
            // The interface event is forwarded to Control.DataBinding, so subscribers through
            // IFormUIView are raised by OnDataBinding in DataBind(bool).
            add { this.DataBinding += value; }
            remove { this.DataBinding -= value; }
        }

        /// <summary>
        /// Occurs when form loading error.
        /// </summary>
        public event EventHandler FormLoadingError;

        /// <summary>
        /// Gets or sets IsMultiple Mode.
        /// </summary>
        /// <value>IsMultiple Mode</value>
        public bool IsMultiple { get { return this.ViewState["IsMultiple"] != null && (bool)this.ViewState["IsMultiple"]; } private set { this.ViewState["IsMultiple"] = value; } }

        /// <summary>
        /// Gets or sets IsSubForm Mode.
        /// </summary>
        /// <value>IsSubForm Mode</value>
        public bool IsSubForm { get { return !string.IsNullOrEmpty(this.SubFormHierarchy); } set { } }

        /// <summary>
        /// Gets a value indicating whether AddNewRow.
        /// </summary>
        /// <value>AddNewRow.</value>
        private bool AddNewRow { get; set; }

        /// <summary>
        /// Gets the current page size.
        /// </summary>
        public int PageSize
        {
            get
            {
                // A multiple form takes its page size from its MultipleFormSettings; for example,
                // a setting of 10 makes SetPager and the paging arithmetic in btnPostBack_Click
                // work in pages of ten rows.
                if (this.form.IsMultiple)
                {
                    return (this.form.Settings as MultipleFormSettings).PageSize;
                }
                else
                {
                    return FormView.defaultPageSize;
                }
            }
        }

        /// <summary>
        /// Gets the current page index.
        /// </summary>
        public int PageIndex
        {
            // Stored one-based with a default of 1, while Pager and GridViewPageEventArgs are
            // zero-based, which is why callers add or subtract one when moving between them.
            get { return (this.ViewState["PageIndex"] != null) ? ((int)ViewState["PageIndex"]) : 1; }
            set { this.ViewState["PageIndex"] = value; }
        }

        /// <summary>
        /// Gets or sets the OrderBy parameter.
        /// </summary>
        /// <value>The OrderBy parameter.</value>
        public string OrderBy
        {
            // Column name of the current sort, empty when unsorted; btnPostBack_Click changes it
            // on a Sort event and TransformXmlFromInputData uses it to mark the sorted header.
            get { return (this.ViewState["OrderBy"] != null) ? ((string)ViewState["OrderBy"]) : string.Empty; }
            set { this.ViewState["OrderBy"] = value; }
        }

        /// <summary>
        /// Gets or sets the order direction.
        /// </summary>
        /// <value>The order direction.</value>
        public System.ComponentModel.ListSortDirection OrderDirection
        {
            // The direction is parsed back from its string form and defaults to Ascending when
            // nothing was stored.
            get { return this.ViewState["OrderDirection"] != null ? (System.ComponentModel.ListSortDirection)Enum.Parse(typeof(System.ComponentModel.ListSortDirection), this.ViewState["OrderDirection"].ToString()) : System.ComponentModel.ListSortDirection.Ascending; }
            set { this.ViewState["OrderDirection"] = value; }
        }

        /// <summary>
        /// Gets the search criteria of the data source.
        /// </summary>
        /// <value>The search criteria.</value>
        public DbDataSourceExecutionFilter SearchCriteria
        {
            get
            {
                // Every query key of the form sc<Name> adds one filter per comma-separated value,
                // each paired by position with the operator list in so<Name>. A missing list or an
                // operator that fails to parse leaves the previous operator in place, starting
                // from Equals. For example, with two values in scStatus and one operator in
                // soStatus, both values use that operator, because the second parse fails and is
                // ignored.
                if (this.searchCriteria == null)
                {
                    this.searchCriteria = new DbDataSourceExecutionFilter();
                    foreach (string key in HttpContext.Current.Request.QueryString.AllKeys)
                    {
                        // The length check requires a field name after the prefix, so a bare "sc"
                        // key is skipped.
                        if (key.StartsWith("sc") && key.Length > 2)
                        {
                            string key2 = "so" + key.Substring(2);
                            var oper = DbComparisonOperator.Equals;
                            string[] values = HttpContext.Current.Request.QueryString[key].Split(',');
                            string[] operations = HttpContext.Current.Request.QueryString[key2] != null ? HttpContext.Current.Request.QueryString[key2].Split(',') : null;
                            for (int i = 0; i < values.Length; i++)
                            {
                                try
                                {
                                    // Parsing ignores case; an out-of-range index or a null
                                    // operator list throws and lands in the empty catch, keeping
                                    // the current operator.
                                    oper = (DbComparisonOperator)Enum.Parse(typeof(DbComparisonOperator), operations[i], true);
                                }
                                catch { }
                                this.searchCriteria.Add(key.Substring(2), values[i], oper);
                            }
                        }
                    }
                }
                return this.searchCriteria;
            }
        }

        /// <summary>
        /// Gets the SubFormHierarchy.
        /// </summary>
        /// <value>The SubFormHierarchy.</value>
        public string SubFormHierarchy
        {
            get
            {
                // Read from the query string on every access; empty means the top-level form,
                // otherwise it is a comma-separated path of subform field names starting at the
                // activity's root form.
                if (HttpContext.Current.Request.QueryString["subFormHierarchy"] == null)
                {
                    return string.Empty;
                }
                else
                {
                    return HttpContext.Current.Request.QueryString["subFormHierarchy"];
                }
            }
        }

        #endregion

        /// <summary>
        /// Default values collected while rendering from the data source, keyed by Guid; kept in
        /// ViewState so the same dictionary is passed to RenderForm on every postback.
        /// </summary>
        private Dictionary<Guid, object> DefaultValues { get { return this.ViewState["DefaultValues"] != null ? this.ViewState["DefaultValues"] as Dictionary<Guid, object> : null; } set { this.ViewState["DefaultValues"] = value; } }

        /// <summary>
        /// Stays false until the first OnPreRender binds the form; Invalidate resets it so the next
        /// PreRender clears subform state and binds again.
        /// </summary>
        private bool IsInitialized { get { return this.ViewState.Get<bool>("IsInitialized"); } set { this.ViewState.Set<bool>("IsInitialized", value); } }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormView"/> class.
        /// </summary>
        public FormView()
            : base(HtmlTextWriterTag.Div)
        {
        }

        /// <summary>
        /// Binds a data source to the invoked server control and all its child controls.
        /// </summary>
        public override void DataBind()
        {
            // Raises DataBinding and rebuilds the HTML.
            DataBind(true, true);
        }

        /// <summary>
        /// Binds a data source to the invoked server control and all its child controls with
        /// an option to raise the Databinding event.
        /// </summary>
        /// <param name="fireEvent"></param>
        protected override void DataBind(bool fireEvent)
        {
            // Child controls must exist first, because BuildForm writes into renderForm and the
            // pager.
            EnsureChildControls();
            if (fireEvent)
            {
                // DataBinding handlers are expected to assign Data here; the next step reads the
                // row count from it, so Data must be set by the time this returns.
                OnDataBinding(EventArgs.Empty);
            }

            // The total is kept in ViewState so SetPager can size the pager on requests that
            // render posted data without loading rows.
            this.TotalRowCount = this.data.TotalRowCount;
        }

        /// <summary>
        /// Binds a data source to the invoked server control and all its child controls.
        /// </summary>
        /// <param name="fireEvent">
        /// If true, initiate the <see cref="E:System.Web.UI.Control.DataBinding"></see> event and data source view operation as well
        /// as the calling view operation with each associated data-bound control. If false, begin  <see cref="E:System.Web.UI.Control.DataBinding"></see> event
        /// and data source view operation(s) only on controls that explicitly call the <see cref="M:System.Web.UI.Control.DataBind"></see> method.
        /// </param>
        /// <param name="buildForm">if true then the form will be rebuild, otherwise only data to display is fetched.</param>
        public void DataBind(bool fireEvent, bool buildForm)
        {
            // With buildForm false only the data and row count are refreshed; btnPostBack_Click
            // and OnPagerLastPageClicked use that to learn the row count without producing HTML.
            this.DataBind(fireEvent);
            if (buildForm)
            {
                this.BuildForm();
            }
        }

        /// <summary>
        /// Gets or sets the context in which the data-bound server control will reside.
        /// </summary>
        public object DataContext
        {
            get
            {
                return this.model;
            }
            set
            {
                // Any value that is not a FormViewModel leaves the model null.
                this.model = value as FormViewModel;
            }
        }

        internal bool CanUpdate
        {
            get
            {
                // Updating needs a running activity instance and a permission level above Read;
                // the comparison relies on the order of the FormPermissionAccess values.
                return this.model.ActivityInstance != null && this.model.PermissionAccess > FormPermissionAccess.Read;
            }
        }

        private AuthenticatedUser CurrentUser
        {
            get
            {
                return SecurityManager.CurrentAuthenticatedUser;
            }
        }

        private XsltArgumentList ArgsList
        {
            get
            {
                // Created once and reused; each transform clears it before adding parameters.
                if (this.argsList == null)
                {
                    this.argsList = new XsltArgumentList();
                }
                return this.argsList;
            }
        }

        private int TotalRowCount
        {
            get { return (ViewState["TotalRowCount"] != null) ? ((int)ViewState["TotalRowCount"]) : 0; }
            set { this.ViewState["TotalRowCount"] = value; }
        }

        /// <summary>
        /// Gets a value whether the current user interface is right to left or not.
        /// </summary>
        public bool IsRightToLeft { get { return GlobalizationInfo.Current.IsRightToLeft; } }

        private bool HasErrors
        {
            get
            {
                // Validation errors and saving errors both count, so either one keeps posted data
                // on screen and blocks events in btnPostBack_Click.
                if (validationResult != null && validationResult.HasErrors)
                {
                    return true;
                }

                return hasErrors;
            }
        }

        /// <summary>
        /// Gets the images path.
        /// </summary>
        protected string ImagesPath
        {
            get
            {
                return PathUtil.SharedResourcesVirtualPath + "images/";
            }
        }

        /// <summary>
        /// Created child controls used for rendering
        /// </summary>
        protected override void CreateChildControls()
        {
            // Clearing first keeps a second call from adding a duplicate set of children.
            this.Controls.Clear();

            this.CreateControlHierarchy();
        }

        /// <summary>
        /// Create control hierarchy
        /// </summary>
        protected virtual void CreateControlHierarchy()
        {
            // Hidden helper that the generated SaveData script posts back to through __doPostBack
            // with its client id; Page_Load also catches that post and calls OnSaveButtonClick.
            this.btnSave = new Button();
            this.Controls.Add(this.btnSave);
            this.btnSave.ID = "saveButtonHelper";
            this.btnSave.Click += OnSaveButtonClick;
            this.btnSave.Style.Add("display", "none");

            // Client scripts write an event text into eventHidden and click this hidden button;
            // btnPostBack_Click reads that text.
            this.btnPostBack = new Button();
            this.Controls.Add(this.btnPostBack);
            this.btnPostBack.ID = "btnPostBack";
            this.btnPostBack.EnableViewState = true;
            this.btnPostBack.Click += new EventHandler(btnPostBack_Click);
            this.btnPostBack.Style.Add("display", "none");

            // When the client sets this to "1", GetPostData builds a plain FormInstance and a
            // subform stores its data in Session instead of saving it.
            this.saveSubFormRoot = new HtmlInputHidden();
            this.Controls.Add(this.saveSubFormRoot);
            this.saveSubFormRoot.ID = "saveSubFormRoot";

            // Row index sent back by the client; GetPostData passes it to HtmlFormDataReader, and
            // the server sets it to -1 after errors or a delete.
            this.txtRowEvent = new HtmlInputHidden();
            this.Controls.Add(this.txtRowEvent);
            this.txtRowEvent.ID = "rowId";

            // Carries the event name and its argument as "Name_value", for example "Sort_"
            // followed by a column name.
            this.eventHidden = new HtmlInputHidden();
            this.Controls.Add(this.eventHidden);
            this.eventHidden.ID = "eventHidden";

            // Hidden, absolutely positioned popup holding a list box; its direction and alignment
            // follow the UI's right-to-left setting.
            this.smartComboWrap = new HtmlGenericControl("div");
            this.smartComboWrap.ID = "SmartComboWrap";
            this.smartComboWrap.Style.Add("display", "none");
            this.smartComboWrap.Style.Add("z-index", "1000");
            this.smartComboWrap.Style.Add("position", "absolute");
            this.smartComboWrap.Style.Add("direction", this.IsRightToLeft ? "rtl" : "ltr");
            this.smartComboWrap.Style.Add("text-align", this.IsRightToLeft ? "right" : "left");

            this.smartComboList = new HtmlSelect();
            this.smartComboList.ID = "SmartComboList";
            this.smartComboList.Attributes.Add("class", "universalClass");
            this.smartComboList.Style.Add("font-family", "Arial");
            this.smartComboList.Style.Add("border", "black 1px solid");
            this.smartComboList.Style.Add("font-size", "11px");
            this.smartComboList.Style.Add("height", "200px");
            this.smartComboList.Attributes.Add("size", "10");
            this.smartComboList.Attributes.Add("name", "SmartComboList");
            // On change the list calls ValueClicked on the parent window with its own id.
            this.smartComboList.Attributes.Add("onchange", "parent.ValueClicked(this.id);");
            this.smartComboList.Style.Add("dir", this.IsRightToLeft ? "rtl" : "ltr");
            this.smartComboList.Style.Add("text-align", this.IsRightToLeft ? "right" : "left");
            this.smartComboList.Style.Add("direction", this.IsRightToLeft ? "rtl" : "ltr");

            this.smartComboWrap.Controls.Add(this.smartComboList);
            this.Controls.Add(this.smartComboWrap);

            // Starts at "1"; the client SaveData sets it to "0" when it should not redirect, and
            // OnSaveButtonClick treats any value other than "1" as an update rather than a submit.
            this.doRedirect = new HtmlInputHidden();
            this.doRedirect.ID = "doRedirect";
            this.doRedirect.Value = "1";
            this.Controls.Add(this.doRedirect);

            // The client SaveData writes 0, 1 or 2 here according to its CloseAI argument.
            this.closeActionItem = new HtmlInputHidden();
            this.Controls.Add(this.closeActionItem);
            this.closeActionItem.ID = "closeActionItem";
            this.closeActionItem.Value = "1"; //Default Value 

            this.txtInsert = new HtmlInputHidden();
            this.Controls.Add(this.txtInsert);
            this.txtInsert.ID = "txtInsert";
            this.txtInsert.Value = "0"; //Default Value , after clicking on addNew , value is set to 1.

            // Progress box with an iframe, and a second box with the wait image stacked above it
            // by z-index; the client SaveData shows both when the page is not inside a frame, and
            // body_onscroll keeps them 200 pixels from the scrolled corner.
            this.progressDiv = new HtmlGenericControl("div");
            this.progressDiv.ID = "ProgressDiv";
            this.progressDiv.Style.Add("display", "none");
            this.progressDiv.Style.Add("z-index", "1000");
            this.progressDiv.Style.Add("left", "200px");
            this.progressDiv.Style.Add("width", "116px");
            this.progressDiv.Style.Add("position", "absolute");
            this.progressDiv.Style.Add("top", "200px");
            this.progressDiv.Style.Add("height", "117px");
            this.progressDiv.Style.Add("text-align", "center");

            this.ifrmProgress = new HtmlGenericControl("iframe");
            this.ifrmProgress.ID = "ifrmProgress";
            this.ifrmProgress.Style["width"] = "100%";
            this.ifrmProgress.Style["height"] = "117px";
            this.ifrmProgress.Attributes["scrolling"] = "no";
            this.ifrmProgress.Attributes["frameborder"] = "no";

            this.progressDiv.Controls.Add(this.ifrmProgress);
            this.Controls.Add(this.progressDiv);

            this.progressDivTop = new HtmlGenericControl("div");
            this.progressDivTop.ID = "ProgressDivTop";
            this.progressDivTop.Attributes.Add("class", "universalClass");
            this.progressDivTop.Style.Add("border", "navy 1px solid");
            this.progressDivTop.Style.Add("display", "none");
            this.progressDivTop.Style.Add("font-weight", "bold");
            this.progressDivTop.Style.Add("font-size", "14px");
            this.progressDivTop.Style.Add("z-index", "1001");
            this.progressDivTop.Style.Add("left", "200px");
            this.progressDivTop.Style.Add("width", "116px");
            this.progressDivTop.Style.Add("position", "absolute");
            this.progressDivTop.Style.Add("top", "200px");
            this.progressDivTop.Style.Add("height", "117px");
            this.progressDivTop.Style.Add("background-color", "#eff6ff");
            this.progressDivTop.Style.Add("text-align", "center");

            this.imageProgress = new HtmlImage();
            this.imageProgress.ID = "imageProgress";
            this.imageProgress.Src = this.ImagesPath + "RunTime/wait.gif";

            this.progressDivTop.Controls.Add(this.imageProgress);
            this.Controls.Add(this.progressDivTop);

            this.renderForm = new HtmlGenericControl("div");
            this.Controls.Add(this.renderForm);

            // The form must be resolved before IsMultiple is read, because IsMultiple comes from
            // ViewState, which is filled only when the Form setter runs.
            this.EnsureForm();
            if (this.IsMultiple)
            {
                renderForm.Attributes.Add("class", "multipleFormViewContainer");
            }
            else
            {
                renderForm.Attributes.Add("class", "formViewContainer");
            }

            // Its content comes from BuildForm on each request, so it has no state worth saving.
            renderForm.EnableViewState = false;

            //Register View Controls on client
            UIExtensions.RegisterControlOnClient(this, this.btnPostBack);
            // Client scripts from BuildJavaScript and BuildMultipleForm refer to these controls by
            // names such as btnPostBack, eventHidden and saveButtonHelper, so each control they
            // touch is registered with the client here.
            UIExtensions.RegisterControlOnClient(this, this.btnSave);
            UIExtensions.RegisterControlOnClient(this, this.progressDiv);
            UIExtensions.RegisterControlOnClient(this, this.progressDivTop);
            UIExtensions.RegisterControlOnClient(this, this.saveSubFormRoot);
            UIExtensions.RegisterControlOnClient(this, this.smartComboList);
            UIExtensions.RegisterControlOnClient(this, this.smartComboWrap);
            UIExtensions.RegisterControlOnClient(this, this.txtInsert);
            UIExtensions.RegisterControlOnClient(this, this.txtRowEvent);
            UIExtensions.RegisterControlOnClient(this, this.closeActionItem);
            UIExtensions.RegisterControlOnClient(this, this.doRedirect);
            UIExtensions.RegisterControlOnClient(this, this.eventHidden);
            UIExtensions.RegisterControlOnClient(this, this.ifrmProgress);
            UIExtensions.RegisterControlOnClient(this, this.imageProgress);

            //If the form is a multiple form
            if (this.IsMultiple)
            {
                // BuildMultipleForm moves renderForm into a table that also holds the add, undo
                // and pager controls and the update button.
                this.BuildMultipleForm();
            }

            // The call is wrapped in try/catch on the client because VisibleButtons may not be
            // defined when this script runs.
            this.Page.ClientScript.RegisterStartupScript(typeof(Page), this.UniqueID + "ButtonsVisibility", "try{ VisibleButtons();} catch(ex){}", true);
        }

        /// <summary>
        /// Raises the <see cref="E:Control.PreRender"/> event of the <see cref="FormView"/> control.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            this.EnsureChildControls();

            // On the first render a top-level form removes Session data for its whole subform
            // tree, so edits left from an earlier visit are not shown; then it binds and builds
            // the HTML once.
            if (!this.IsInitialized)
            {
                if (!this.IsSubForm)
                {
                    this.ClearSubFormSessionRecursive(this.Form);
                }

                this.DataBind();
                this.IsInitialized = true;
            }

            // Postback handlers set this flag after they change the page, sort or data, so the
            // form is bound and rebuilt only after all events have run.
            if (requiresDataBinding)
            {
                DataBind();
            }

            string color = this.form.Style.BackgroundColor;
            if (!string.IsNullOrEmpty(color))
            {
                // The form's background colour goes on the parent WebControl when there is one, so
                // the area around the form matches; otherwise it goes on this control.
                WebControl parentControl = this.Parent as WebControl;
                if (parentControl != null)
                {
                    parentControl.Style.Add("background-color", color);
                }
                else
                {
                    Style.Add("background-color", color);
                }
            }

            // After a failed save the posted event text is left in the hidden field; otherwise it
            // is emptied so the next postback starts without an event.
            if (!model.SavingErrors)
            {
                this.eventHidden.Value = "";
            }

            // Activating form context.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine();
            // Builds a client-side sqForm object with one sqField per input field, passing id,
            // name, field type name and the name of the filtering field; text values go through
            // JavaScriptEncode.
            builder.AppendFormat("var __activeForm = new sqForm('{0}', '{1}');", this.Form.Id, AntiXss.JavaScriptEncode(this.Form.Title, false));
            builder.Append(Environment.NewLine);
            foreach (InputField field in this.Form.Fields.OfType<InputField>())
            {
                string filteredByFieldName = null;
                if (field is FilteredListField && (field as FilteredListField).IsFiltered)
                {
                    // For a filtered list the fourth argument is the name of the field it is
                    // filtered by; any other field passes null.
                    filteredByFieldName = Form.Fields.FirstOrDefault(f => f.Id == (field as FilteredListField).FilteringField.ToId).Name;
                }

                builder.AppendFormat("__activeForm.fields.add(new sqField('{0}','{1}','{2}','{3}'));", field.Id, AntiXss.JavaScriptEncode(field.Name, false), AntiXss.JavaScriptEncode(field.GetType().Name, false), AntiXss.JavaScriptEncode(filteredByFieldName, false));
                builder.AppendLine();
            }

            // The key does not include UniqueID, so with several FormViews on one page
            // ClientScriptManager emits only the first block registered under it.
            Page.ClientScript.RegisterStartupScript(typeof(Page), "loadSQform", builder.ToString(), true);

            IWorkflowExplorerPage explorerPage = this.Page as IWorkflowExplorerPage;

            if (explorerPage != null)
            {
                // On an explorer page the control also sets the document type, the shared
                // stylesheets and the browser compatibility meta tag the generated HTML is laid
                // out for.
                explorerPage.DocumentType = "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\" \"http://www.w3.org/TR/html4/loose.dtd\">";
                explorerPage.StyleSheets.Add(PathUtil.SharedResourcesVirtualPath + "Styles/SequenceCss.css");
                explorerPage.StyleSheets.Add(PathUtil.SharedResourcesVirtualPath + "Styles/QuirkModeFix.css"); //Always has to be last to fix design
                explorerPage.IEUserAgentCompatibility = "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=5\" />";
            }

            base.OnPreRender(e);
        }

        /// <summary>
        /// Saves any state that was modified after the <see cref="M:System.Web.UI.Control.TrackViewState"></see> method was invoked.
        /// </summary>
        /// <returns>
        /// An object that contains the current view state of the control; otherwise, if there is no view state associated with the control, null.
        /// </returns>
        protected override object SaveViewState()
        {
            // The script includes are registered here, which runs after PreRender and before
            // Render, so they are still emitted with the page.
            this.RegisterJavaScriptInclude("General", "~/Shared Resources/js/General.js?v=20150422");
            this.RegisterJavaScriptInclude("Save-all-data", "~/Shared Resources/js/SaveAllData.js");
            this.RegisterJavaScriptInclude("Cross-browser-XmlDom", "~/Shared Resources/js/CrossBrowserXmlDom.js?v=20150422");
            this.RegisterJavaScriptInclude("Smart-combo", "~/Shared Resources/js/SmartCombo.js?v=20150813");
            this.RegisterJavaScriptInclude("Add-form", "~/Shared Resources/js/AddForm.js");
            this.RegisterJavaScriptInclude("Add-form-continuous", "~/Shared Resources/js/AddFormContinous.js");
            return base.SaveViewState();
        }

        /// <summary>
        /// Outputs server control content to a provided <see cref="T:System.Web.UI.HtmlTextWriter"></see> object and stores tracing information about the control if tracing is enabled.
        /// </summary>
        /// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"></see> object that receives the server control content.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // The undo image exists only for a multiple form the user can update; it is disabled
            // and its tooltip emptied unless a new row is being inserted.
            if (this.reset != null && this.txtInsert != null && txtInsert.Value == "0")
            {
                this.reset.Alt = string.Empty;
                this.reset.Attributes["disabled"] = "disabled";
            }

            // The generated script block is written before the control's own div, so the functions
            // and variables exist when the markup inside refers to them.
            writer.Write(this.BuildJavaScript());
            base.Render(writer);
        }

        private void EnsureForm()
        {
            // The form is resolved once per control instance; when the model has no form activity
            // it stays null.
            if (this.form == null)
            {
                IFormActivity activity = this.model.FormActivity;
                if (activity != null)
                {
                    Form form = activity.Form;

                    string subFormHierarchy = this.SubFormHierarchy;

                    if (this.IsSubForm)
                    {
                        SubformField currentSubForm;
                        // Each comma-separated name leads one level deeper, compared without
                        // regard to case. An unknown name makes currentSubForm null and throws
                        // here, while ResolveSubformField returns null in that case.
                        string[] subFormFieldNames = this.SubFormHierarchy.Split(',');
                        for (int i = 0; i < subFormFieldNames.Length; i++)
                        {
                            string fieldName = subFormFieldNames[i];
                            currentSubForm = form.Fields.OfType<SubformField>().FirstOrDefault(sbf => string.Compare(sbf.Name, fieldName, StringComparison.InvariantCultureIgnoreCase) == 0);
                            form = currentSubForm.Subform;
                        }
                    }

                    // Assigning through the property also stores IsMultiple in ViewState.
                    this.Form = form;
                }
            }
        }

        /// <summary>
        /// Walks the same comma-separated path as EnsureForm and returns the field for the last
        /// name, for example "Orders,Lines" returns the Lines field found in the Orders subform. It
        /// returns null when there is no form activity or a name does not match. For a top-level
        /// form the path is empty, Split yields one empty name, and the result is null unless a
        /// subform field has an empty name.
        /// </summary>
        private SubformField ResolveSubformField()
        {
            IFormActivity activity = this.model.FormActivity;
            if (activity != null)
            {
                Form form = activity.Form;
                SubformField currentSubForm = null;
                string[] subFormFieldNames = this.SubFormHierarchy.Split(',');
                for (int i = 0; i < subFormFieldNames.Length; i++)
                {
                    string fieldName = subFormFieldNames[i];
                    currentSubForm = form.Fields.OfType<SubformField>().FirstOrDefault(sbf => string.Compare(sbf.Name, fieldName, StringComparison.InvariantCultureIgnoreCase) == 0);

                    if (currentSubForm == null)
                    {
                        return null;
                    }

                    form = currentSubForm.Subform;
                }

                return currentSubForm;
            }

            return null;
        }

        /// <summary>
        /// Handles the events posted back by the client script.
        /// </summary>
        void btnPostBack_Click(object sender, EventArgs e)
        {
            // The text is split at its first underscore: "Add" gives event Add with an empty
            // value, "Sort_Price" gives Sort with Price, and "Sort_" leaves the value null.
            string eventArgs = HttpContext.Current.Request[this.eventHidden.UniqueID];
            string eventName = null;
            string value = null;
            int pos = eventArgs.IndexOf('_');

            if (pos == -1)
            {
                eventName = eventArgs;
                value = string.Empty;
            }
            else
            {
                eventName = eventArgs.Substring(0, pos);
                if (pos < eventArgs.Length - 1)
                {
                    value = eventArgs.Substring(pos + 1);
                }
            }

            bool deleteRow = false;

            // HideLast undoes an unsaved new row, so it is the only event that does not save the
            // posted data first.
            bool isHideLast = (eventName == "HideLast");

            if (!isHideLast)
            {
                // Every other event saves the posted rows as an update first, so paging, sorting
                // or adding does not lose edits; any validation or saving error stops the event
                // and clears the row index.
                this.SaveData(true);
            }

            if (HasErrors)
            {
                this.txtRowEvent.Value = "-1";
                return;
            }

            switch (eventName)
            {
                // Add switches on insert mode, which SaveData and SetPager read from txtInsert,
                // and highlights the first row on the client.
                case "Add":
                    this.AddNewRow = true;
                    this.txtInsert.Value = "1";
                    this.Page.ClientScript.RegisterStartupScript(typeof(Page), "ColorSelectedRow" + this.UniqueID, "colorSelectedRow('TR0');", true);
                    break;
                case "Delete":
                    deleteRow = true;
                    break;
                case "Sort":
                    // Sorting the same column again flips the direction, a new column starts
                    // ascending, and either way paging restarts at the first page.
                    if (this.OrderBy == value)
                    {
                        this.OrderDirection = this.OrderDirection == System.ComponentModel.ListSortDirection.Ascending ? System.ComponentModel.ListSortDirection.Descending : System.ComponentModel.ListSortDirection.Ascending;
                    }
                    else
                    {
                        this.OrderDirection = System.ComponentModel.ListSortDirection.Ascending;
                    }

                    this.OrderBy = value;
                    this.PageIndex = 1;
                    break;
                default:
                    break;
            }

            if (AddNewRow)
            {
                //If this is the last page go to it if necessary
                if (this.data == null)
                {
                    this.DataBind(true, false);
                }

                // Finds the zero-based page where the new row will fall. With a page size of 10
                // and 10 rows, lastItem is 11, 11 % 10 is 1, so the index is 1, the second page.
                // With 9 rows, lastItem is 10, the remainder is 0, and the index is 10 / 10 - 1 =
                // 0, the first page.
                int lastItem = data.TotalRowCount + 1;
                int lastPageIndex = (lastItem % this.PageSize > 0) ? ((lastItem / this.PageSize)) : (lastItem / this.PageSize) - 1;

                // The zero-based target is compared with the one-based current page, so this is
                // true when the new row's page comes after the current one; then the view jumps
                // there, and the jump itself requests the rebind.
                if (lastPageIndex >= this.PageIndex)
                {
                    // The data was already saved above, so the page change must not save it again.
                    suspandSaveEventOnPaging = true;
                    OnPageIndexChanging(this, new GridViewPageEventArgs(lastPageIndex));
                    suspandSaveEventOnPaging = false;
                    return;
                }
            }
            else
            {
                // Any event other than Add leaves insert mode.
                this.txtInsert.Value = "0";

                if (deleteRow)
                {
                    this.txtRowEvent.Value = "-1";
                    if (!IsSubForm)
                    {
                        // A top-level form marks the next post so posted subform data is handled
                        // as data to keep rather than saved.
                        this.Page.ClientScript.RegisterStartupScript(typeof(Page), "DeleteEvent" + this.UniqueID, "saveSubFormRoot.value = '1';", true);
                    }

                    //If this is the last row go back to the last page
                    if (this.data == null)
                    {
                        this.DataBind(true, false);
                    }

                    // When not on the first page and the row count is a multiple of the page size,
                    // the view moves back one page: with a page size of 5, 10 rows and page 3, the
                    // new zero-based index is 1, so PageIndex becomes 2.
                    if (PageIndex != 1 && data.TotalRowCount % this.PageSize == 0)
                    {
                        suspandSaveEventOnPaging = true;
                        OnPageIndexChanging(this, new GridViewPageEventArgs(PageIndex - 2));
                        suspandSaveEventOnPaging = false;
                        return;
                    }
                }
                else if (isHideLast && (PageIndex != 1))
                {
                    this.suspandSaveEventOnPaging = true;
                    OnPageIndexChanging(this, new GridViewPageEventArgs(PageIndex - 2));
                    this.suspandSaveEventOnPaging = false;
                    return;
                }
            }

            // Events that do not change the page still need the form rebuilt at PreRender.
            this.requiresDataBinding = true;
        }

        private void OnPagerLastPageClicked(object sender, EventArgs e)
        {
            // Refreshes the row count without building HTML, so the pager can work out which page
            // is last.
            this.DataBind(true, false);
            pager.ItemCount = this.data.TotalRowCount;
            pager.PageSize = this.PageSize;
        }

        private void OnPageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            if (!this.suspandSaveEventOnPaging)
            {
                // Changing page saves the current rows first when the user may update; validation
                // or saving errors cancel the page change.
                if (this.CanUpdate)
                {
                    this.SaveData(true);
                }
                if (this.HasErrors)
                {
                    this.txtRowEvent.Value = "-1";
                    e.Cancel = true;
                    return;
                }

                this.txtInsert.Value = "0";
            }

            // The event index is zero-based and PageIndex is one-based, so index 0 becomes page 1.
            this.PageIndex = e.NewPageIndex + 1;

            // An event index of -1, which PageIndex - 2 gives when called from page 1, would give
            // page 0; it is clamped back to the first page.
            if (this.PageIndex == 0)
            {
                this.PageIndex = 1;
            }

            this.requiresDataBinding = true;
        }

        /// <summary>
        /// On Init.
        /// </summary>
        /// <param name="e">The e.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Hooks the page's Load event so a save post is handled before other controls run
            // their postback events.
            Page.Load += new EventHandler(this.Page_Load);
        }

        void Page_Load(object sender, EventArgs e)
        {
            // Handle SaveAllData event at early stage
            if (btnSave != null && Page.Request.Form["__EVENTTARGET"] == btnSave.ClientID)
            {
                OnSaveButtonClick(btnSave, e);
            }
        }

        /// <summary>
        /// SaveAllData handling event raised by the client script modal dialog
        /// </summary>
        void OnSaveButtonClick(object sender, EventArgs e)
        {
            // A doRedirect value of "1" means submit, anything else means save. For example, the
            // client SaveData(0) sets "0", so this becomes an update, the model's Save runs and
            // the form is rebound.
            bool update = HttpContext.Current.Request.Form[doRedirect.UniqueID] != "1";
            SaveData(update);

            txtInsert.Value = "0";

            if ((update))
            {
                requiresDataBinding = true;
            }
        }

        #region HTML rendering

        private void BuildForm()
        {
            // Uses the insert flag set by an Add event in the same request.
            BuildForm(this.AddNewRow);
        }

        private void BuildForm(bool addNewRow)
        {
            BuildForm(addNewRow, false);
        }

        private void BuildForm(bool addNewRow, bool ignoreSession)
        {
            string SubFormSessionKey = string.Empty;

            // On a first request the Session entries of the form's direct subform fields are
            // removed.
            if (this.Page != null && !this.Page.IsPostBack)
            {
                this.ClearSubFormSession();
            }

            try
            {
                if (IsSubForm)
                {
                    // The Session key is the stored subform field id with this control's UniqueID
                    // removed. If FormOwner was never set to a subform field the entry is missing,
                    // the call throws, and the catch below logs it and raises FormLoadingError.
                    SubFormSessionKey = this.ViewState["SubFormField"].ToString().Replace(this.UniqueID, "");

                    // A subform renders, in order of preference, its pending data from Session
                    // (unless ignoreSession), the posted data after an error, or the stored rows.
                    if (HttpContext.Current.Session[SubFormSessionKey] != null && !ignoreSession)
                    {
                        this.inputData = HttpContext.Current.Session[SubFormSessionKey] as FormInstance;
                        this.renderForm.InnerHtml = this.TransformXmlFromInputData(this.inputData, addNewRow);
                    }
                    else if (HasErrors && inputData != null)
                    {
                        this.renderForm.InnerHtml = this.TransformXmlFromInputData(this.inputData, addNewRow);
                    }
                    else
                    {
                        this.renderForm.InnerHtml = this.TransformXmlFromDataSource(addNewRow);
                    }
                }
                else if (!IsSubForm && validationResult != null && HasErrors)
                {
                    this.renderForm.InnerHtml = this.TransformXmlFromInputData(this.inputData, addNewRow);
                }
                else
                {
                    this.renderForm.InnerHtml = this.TransformXmlFromDataSource(addNewRow);
                }
            }
            catch (Exception ex)
            {
                // Any failure while building is logged and reported through FormLoadingError;
                // renderForm keeps whatever content it had.
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                this.FormLoadingError?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the multiple form.
        /// </summary>
        private void BuildMultipleForm()
        {
            // Lays the form out as a full-size table: the first row holds the rendered form, the
            // second the add link, instructions, undo image and pager, the third the update
            // button.
            HtmlTable table = new HtmlTable();
            table.EnableViewState = true;
            table.Style.Add("height", "100%");
            table.Style.Add("width", "100%");
            table.Style.Add("position", "absolute");
            table.ID = "tableForm";

            //Contain the form
            HtmlTableRow tr1 = new HtmlTableRow();
            tr1.ID = "rowMultipleForm1";
            // The row's ClientID is read here and later emitted to the client as rowMultipleForm.
            string rowMultipleFormID = tr1.ClientID;

            HtmlTableCell td1 = new HtmlTableCell();
            td1.ID = "cellMultipleForm1";
            td1.VAlign = "top";

            HtmlGenericControl formWrapperDiv = new HtmlGenericControl("div");
            formWrapperDiv.ID = "MultipleFormDiv";
            formWrapperDiv.Style.Add("text-align", "center");

            // Adding renderForm here moves it out of this control's own collection into the
            // wrapper div.
            formWrapperDiv.Controls.Add(this.renderForm);

            td1.Controls.Add(formWrapperDiv);
            tr1.Cells.Add(td1);
            table.Rows.Add(tr1);

            //AddNewRow , reset and paging
            tr1 = new HtmlTableRow();
            tr1.ID = "rowMultipleForm2";
            td1 = new HtmlTableCell();
            td1.ID = "cellMultipleForm2";
            td1.Style.Add("border-top", "1px solid #Cadafa");
            td1.Style.Add("width", "100%");

            HtmlTable tableBottom = new HtmlTable();
            tableBottom.EnableViewState = true;
            tableBottom.ID = "tableBottom";
            tableBottom.Style.Add("width", "100%");

            HtmlTableRow trBottom1 = new HtmlTableRow();
            trBottom1.ID = "rowBottom1";
            // Adding rows, the instructions and undo appear only when the user may update.
            if (this.CanUpdate)
            {
                HtmlTableCell td1Bottom = new HtmlTableCell();
                td1Bottom.ID = "cellBottom1";
                td1Bottom.Style.Add("width", "14px");

                HtmlImage imgAddNew = new HtmlImage();
                imgAddNew.EnableViewState = true;
                imgAddNew.ID = "ImgAddNew";
                imgAddNew.Src = ImagesPath + "RunTime/MultipleForm/multi_clickToAdd.gif";
                imgAddNew.Alt = Rs.GetString("AddNew");
                imgAddNew.Style.Add("cursor", "pointer");

                // The add script runs checkOkay first and posts the Add event only when it returns
                // true; a top-level form also sets saveSubFormRoot so subform data is kept.
                String script = "if(checkOkay()){ eventHidden.value = 'Add';";

                // Update subforms checkbox status
                if (!IsSubForm)
                {
                    script += "saveSubFormRoot.value = '1';";
                }

                script += " btnPostBack.click();} else {return false;}";
                imgAddNew.Attributes.Add("onclick", script);

                td1Bottom.Controls.Add(imgAddNew);
                trBottom1.Cells.Add(td1Bottom);

                td1Bottom = new HtmlTableCell();
                td1Bottom.ID = "cellBottom2";
                td1Bottom.Width = "100%";

                HtmlGenericControl instructionControl = new HtmlGenericControl("div");
                instructionControl.ID = "DivInstructions";
                instructionControl.Attributes.Add("class", "FormControlsText");
                instructionControl.InnerText = Rs.GetString("MultipleInstruction");
                instructionControl.Style.Add("margin-left", "10px");
                instructionControl.Style.Add("margin-right", "10px");
                instructionControl.Style.Add("cursor", "pointer");
                // The instruction text runs the same script as the add image, so clicking either
                // starts a new row.
                instructionControl.Attributes.Add("onclick", script);

                td1Bottom.Controls.Add(instructionControl);
                trBottom1.Cells.Add(td1Bottom);

                td1Bottom = new HtmlTableCell();
                td1Bottom.ID = "cellBottom3";
                td1Bottom.Style.Add("width", "23px");

                this.reset = new HtmlImage();
                this.reset.EnableViewState = true;
                this.reset.ID = "imgReset";
                this.reset.Src = this.ImagesPath + "RunTime/MultipleForm/multi_grid1.gif";
                this.reset.Alt = Rs.GetString("Undo");

                // Undo posts HideLast without checkOkay, since btnPostBack_Click skips saving for
                // this event.
                string resetScript = "eventHidden.value = 'HideLast';";
                if (!IsSubForm)
                {
                    // Update subforms checkbox status
                    resetScript += "saveSubFormRoot.value = '1';";
                }

                resetScript += " btnPostBack.click();";
                this.reset.Attributes.Add("onclick", resetScript);
                this.reset.Style.Add("height", "16px");
                this.reset.Style.Add("cursor", "pointer");

                td1Bottom.Controls.Add(this.reset);
                trBottom1.Cells.Add(td1Bottom);
            }

            tableBottom.Rows.Add(trBottom1);

            HtmlTableRow trBottom2 = new HtmlTableRow();
            HtmlTableCell td2Bottom = new HtmlTableCell();
            td2Bottom.ColSpan = 4;
            td2Bottom.Style.Add("width", "100%");
            td2Bottom.Style.Add("text-align", this.IsRightToLeft ? "right" : "left");

            // Paging goes through OnPageIndexChanging, and the pager gets the zero-based form of
            // the stored one-based page index.
            this.pager = new Pager(false);
            this.RegisterPagerClientSideEvents();
            this.pager.OnPageIndexChanging += new EventHandler<GridViewPageEventArgs>(OnPageIndexChanging);
            this.pager.LastPageClicked += new EventHandler(this.OnPagerLastPageClicked);
            this.pager.PageIndex = this.PageIndex - 1;

            this.pager.CssClass = "FormControlsText";
            td2Bottom.Controls.Add(this.pager);

            trBottom2.Cells.Add(td2Bottom);

            tableBottom.Rows.Add(trBottom2);

            td1.Controls.Add(tableBottom);
            tr1.Cells.Add(td1);

            table.Rows.Add(tr1);

            //Button Update
            tr1 = new HtmlTableRow();

            td1 = new HtmlTableCell();
            td1.Align = "center";

            this.btnContinue = new Button();
            this.btnContinue.ID = "btnContinue";
            this.btnContinue.Style.Add("font-size", "11px");
            this.btnContinue.Text = Rs.GetString("Update");
            this.btnContinue.CssClass = "clsButton";
            this.btnContinue.Width = Unit.Pixel(75);
            this.btnContinue.Height = Unit.Pixel(25);
            this.btnContinue.Click += OnSaveButtonClick;

            // With update permission the button checks the input on the client before posting
            // back.
            if (this.CanUpdate)
            {
                this.btnContinue.Attributes["onclick"] = "return checkOkay();";
            }

            // The update button is hidden inside subforms and for read-only users, but it stays in
            // the control tree with its click handler.
            if (IsSubForm || !CanUpdate)
            {
                this.btnContinue.Style.Add("display", "none");
            }

            td1.Controls.Add(this.btnContinue);
            tr1.Cells.Add(td1);
            table.Rows.Add(tr1);

            this.Controls.Add(table);

            //Register control on client
            UIExtensions.RegisterControlOnClient(this, this.btnContinue);

            // Exposes the client ids of the wrapper div, the table and the first row as global
            // variables for the client scripts.
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "multipleFormDiv" + this.UniqueID,
                  "var multipleForm='" + formWrapperDiv.ClientID + "';var tableForm='" + table.ClientID + "';" + "var rowMultipleForm='" + AntiXss.JavaScriptEncode(rowMultipleFormID, false) + "';", true);
        }

        private void Invalidate()
        {
            // The next PreRender then clears subform Session data and binds and builds the form
            // again.
            IsInitialized = false;
        }

        /// <summary>
        /// Update Pager
        /// </summary>
        private void SetPager(bool addNewRow)
        {
            // Publishes the one-based page number to the client as GridPageNum.
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "GridPageNum" + this.UniqueID, string.Format("var GridPageNum={0};", PageIndex), true);

            pager.PageSize = this.PageSize;
            pager.PageIndex = PageIndex - 1;

            int itemCount = 0;
            // When posted input is being shown, the row count stored in ViewState is used instead
            // of the bound data's count.
            if (this.data != null && this.inputData == null)
            {
                itemCount = this.data.TotalRowCount;
            }
            else
            {
                itemCount = this.TotalRowCount;
            }

            // A row being added counts as an extra item; with a page size of 10 and 20 rows,
            // adding makes 21 items and a third page.
            if (addNewRow) itemCount++;

            pager.ItemCount = itemCount;

            pager.Update();
        }

        private string BuildJavaScript()
        {
            // Builds a script block of global variables and helper functions that the shared
            // client scripts read, followed by the form's own client code; it needs the model's
            // activity instance to be set.
            StringBuilder sb = new StringBuilder();

            long activityId = model.ActivityInstance.WorkflowInstanceId;

            int permission = this.GetPermissionCode();

            int redirect;
            // A missing or non-numeric redirect parameter means redirect after saving.
            if (!int.TryParse(HttpContext.Current.Request.QueryString["redirect"], out redirect))
            {
                redirect = 1;
            }

            sb.Append("<script type=\"text/javascript\">\n");

            // The page URL up to and including its last slash, JavaScript-encoded, for resolving
            // relative paths on the client.
            sb.AppendFormat("var path = '{0}';\n", AntiXss.JavaScriptEncode(this.Page.Request.Url.ToString().Substring(0, this.Page.Request.Url.ToString().LastIndexOf('/') + 1), false));

            sb.Append("var GTableName,GColName,GTextBox,GFilteredOrderValue,GWrapObj,GListBoxObj,GHidden,WhereToPlace,cValue;\n");

            sb.AppendFormat("var FormatDate='{0}';\n", GlobalizationInfo.Current.DateFormat);
            sb.AppendFormat("var activityId = '{0}';\n", this.model.ActivityInstance.Activity.Id);

            sb.AppendFormat("var activityInstanceId = {0};\n", this.model.ActivityInstance.Id);
            sb.AppendFormat("var qsiactid  = {0};\n", this.model.ActivityInstance.Id);

            sb.AppendFormat("var CrtEmpID={0};\n", this.GetUserID().ToString());

            sb.AppendFormat("var PermCode={0};\n", JsUtil.Int32ToJsNumberString(permission));
            sb.AppendFormat("var saveAndRedirect='{0}';\n", redirect);
            sb.AppendFormat("var GetDelRow='{0}';\n", Rs.GetString("ConfirmDelete")); // Confirm Delete
            sb.AppendFormat("var GetFilledMsg=\"{0}\";\n", Rs.GetString("RequiredFieldsAreEmpty")); // Required Fields are Empty
            sb.AppendFormat("var IsMultiple={0};\n", this.form.IsMultiple.ToString().ToLower());

            sb.AppendFormat("var workflowInstanceId={0};\n", model.ActivityInstance.WorkflowInstanceId.ToString());
            sb.AppendFormat("var qsiwfid={0};\n", model.ActivityInstance.WorkflowInstanceId.ToString());
            sb.AppendFormat("var workflowId='{0}';\n", model.ActivityInstance.WorkflowInstance.WorkflowId.ToString());

            sb.AppendFormat("var isSubForm='{0}';\n", this.IsSubForm);
            sb.AppendFormat("var activityInstanceCompleted='{0}';\n", model.ActivityInstance.CompletedAt.HasValue);

            TaskInstance taskInstance = null;

            if (model is TaskFormViewModel)
            {
                taskInstance = ((TaskFormViewModel)model).TaskInstance;
            }

            // The task instance id, or -1 when the model is not a task form view model.
            sb.AppendFormat("var qsaiid='{0}';\n", taskInstance != null ? taskInstance.Id : -1L);

            sb.AppendFormat("var messageInstanceId='{0}';\n", taskInstance != null ? taskInstance.Id : -1L);
            // True only when there is a task instance whose activity is not completed, the task is
            // a queue task, and the activity instance was fetched by a user other than the current
            // one.
            sb.AppendFormat("var IsBroadcast={0};\n", taskInstance != null && taskInstance.ActivityInstance.Status != ActivityInstanceStatus.Completed &&
                taskInstance.IsQueue && model.ActivityInstance.FetchedById != GetUserID() ? "true" : "false");

            sb.AppendFormat("var ActDone={0};\n", model.ActivityInstance.CompletedAt.HasValue ? "1" : "0");
            sb.AppendFormat("var ActivityName='{0}';\n", AntiXss.JavaScriptEncode(model.ActivityInstance.Activity.Name, false));
            sb.AppendFormat("var formId='{0}';\n", form == null ? Guid.Empty : form.Id);
            sb.AppendFormat("var qsuser='{0}';\n", CurrentUser.CurrentUserInfo.UserId);
            sb.AppendFormat("var qsusername='{0}';\n", AntiXss.JavaScriptEncode(CurrentUser.CurrentUserInfo.UserName, false));
            sb.AppendFormat("var qsloggedid='{0}';\n", CurrentUser.OriginalUserId);
            sb.AppendFormat("var qsloggedname='{0}';\n", CurrentUser.OriginalUserId);
            sb.AppendFormat("var dateImagePath=\"{0}Runtime/calendar.gif\";\n", AntiXss.JavaScriptEncode(ImagesPath, false));
            sb.AppendFormat("var StatusWorkflow='{0}';\n", this.model.ActivityInstance.WorkflowInstance.Status.ToString());
            sb.AppendFormat("firstDayOfWeek ='{0}';\n", this.IsRightToLeft ? "0" : "1");

            // For each subform field whose FormResolver is an ActivityFormResolver, this adds a
            // lookup line in GetActID and extends two conditions. With subform activities A (a
            // multiple form) and B, the first becomes "if (!(activityId == -1|| activityId ==
            // 'A'|| activityId == 'B'))" and the second "if (activityId == -1|| activityId ==
            // 'A')".
            bool line = false;
            string getActID = string.Empty;
            string arr2index = "if (activityId == -1";
            string arr1index = "if (!(activityId == -1";
            foreach (FormField ff in this.form.Fields)
            {
                SubformField formField = ff as SubformField;
                if (formField != null)
                {
                    ActivityFormResolver activityForm = formField.FormResolver as ActivityFormResolver;
                    if (activityForm != null)
                    {
                        line = true;
                        arr1index += "|| activityId == '" + activityForm.Activity.Id + "'";

                        if (formField.Form.IsMultiple)
                        {
                            arr2index += "|| activityId == '" + activityForm.Activity.Id + "'";
                        }

                        getActID += string.Format("if (activityName=='{0}') return '{1}';\n", AntiXss.JavaScriptEncode(activityForm.Activity.Name, false), activityForm.Activity.Id, "0");
                    }
                }
            }

            arr2index += ")";
            arr1index += "))";

            sb.Append("function GetActID(activityName)\n");
            sb.Append("{\n");
            sb.Append(getActID);
            sb.Append("return 0;\n");
            sb.Append("}\n");
            sb.Append("function OpenSubForms (activityName,FieldClientName,WithoutPerm,QS)\n");
            sb.Append("{\n");
            sb.Append("var activityId=GetActID(activityName);\n");

            // OpenSubForms gets a body only when at least one such subform exists; an unknown
            // activity name makes GetActID return 0, which fails the first condition, so the
            // function returns false.
            if (line)
            {
                sb.Append("try{\n");

                sb.Append(arr1index);
                sb.Append(" {\n return false;}\nvar Redirect = 0;\n//Determine the file name\n");

                sb.Append(arr2index);
                sb.Append("\n{\n// Continuous Mode\n");
                // Both branches load PathUtil.SubFormUrl and differ only in Redirect: 1 for a
                // subform shown as a multiple form, 0 otherwise.
                sb.Append("FileName = \"" + AntiXss.JavaScriptEncode(SelleZo.Sequence.Client.Web.Utils.PathUtil.SubFormUrl, false) + "\";\n");
                sb.Append("Redirect = 1;\n");
                sb.Append("}\nelse\n{\n//Regular Mode\nFileName = \"" + AntiXss.JavaScriptEncode(SelleZo.Sequence.Client.Web.Utils.PathUtil.SubFormUrl, false) + "\";\nRedirect = 0;\n}\n");

                sb.Append("// Find the relevant IFrame\nvar IFrm = document.getElementsByName(FieldClientName)[0];\n");

                sb.Append("// Find the Querystring\n");

                // A nested subform extends the current path with the iframe's id, for example
                // "Orders" becomes "Orders,Lines", and the child page's EnsureForm walks that
                // path.
                if (this.SubFormHierarchy == string.Empty)
                {
                    sb.Append("QueryString =\"isSubForm=true&activityId=\" + activityId + \"&subFormHierarchy=\"+IFrm.id+\"&activityInstanceId=\" + activityInstanceId + \"&messageInstanceId=\" + messageInstanceId +\"&redirect=\" + Redirect\n");
                }
                else
                {
                    sb.Append("QueryString =\"isSubForm=true&activityId=\" + activityId + \"&subFormHierarchy=" + AntiXss.JavaScriptEncode(this.SubFormHierarchy, false) + ",\"+IFrm.id+\"&activityInstanceId=\" + activityInstanceId + \"&messageInstanceId=\" + messageInstanceId + \"&redirect=\" + Redirect\n");
                }

                sb.Append("IFrm.src = FileName + \"?\" + QueryString\n");
                sb.Append("return true;}catch(Err){return false;}\n");
            }

            sb.Append("}\n");

            // The multiple and single SaveData functions are identical except for the
            // required-field check: checkOkay for a multiple form, CheckIfRequired for a single
            // one.
            if (form.IsMultiple)
            {
                sb.Append("var lastRow='';\n var arrRows = new Array();\n var arrRowsCounter = 0;\n");
                sb.Append("function colorSelectedRow(rowId)\n{\n arrRows[arrRowsCounter] = rowId;\n arrRowsCounter ++;\n ");
                sb.Append("for (var i=0 ; i<arrRows.length-1 ; i++)\n{\n var arrRowsBackground = document.getElementById(arrRows[i]); if (arrRowsBackground != null){arrRowsBackground.style.backgroundColor = document.getElementsByTagName('Body')[0].style.backgroundColor;}\n \n} \n var rowBackColor = document.getElementById(rowId); if (rowBackColor != null){rowBackColor.style.backgroundColor = '#E2E7ED';}\n}\n");

                sb.Append("function SaveData(redir,CloseAI,checkRequired)\n{\n");
                sb.Append("// CloseAI=0 - DO NOT Update CompletionDate and UpdateDate of tblActionItem(s)\n");
                sb.Append("// CloseAI=1(Default) - Update CompletionDate and UpdateDate of tblActionItem(s)\n");
                sb.Append("// CloseAI=2 - Update CompletionDate and UpdateDate of tblActionItem(s) of all task instances\n");
                sb.Append("// checkRequired = false - In combination with redir = 0 the required fields will not be checked\n");

                // Below permission code 2 the generated SaveData returns at once, so nothing is
                // posted.
                if (permission < 2)
                {
                    sb.Append("\nreturn;\n}\n");
                }
                else
                {
                    sb.Append("if (checkRequired == null) checkRequired = true;\n");
                    sb.Append("if(saveAndRedirect =='0') redir=0;\n");
                    sb.Append("if (CloseAI==0 && redir==0) // Do not close AIs \n {\n closeActionItem.value='0';\n}\n");
                    sb.Append("else if (CloseAI == 2)\n {\n closeActionItem.value='2';\n}\n");
                    sb.Append("else\n{\n closeActionItem.value='1';\n}\n");

                    sb.Append("if (checkRequired && !isRecursiveCheckIfRequired && !checkOkay())\n{\nreturn;\n}\n");

                    sb.Append("if (window.frameElement == null)\n{\n");
                    sb.Append("ProgressDiv.style.display = 'block';\n");
                    sb.Append("ProgressDivTop.style.display = 'block';\n}\n");
                    sb.Append("body_onscroll();\n ReleaseDisabled(); \n");
                    sb.Append("if (document.getElementById('BtnReset') && document.getElementById('BtnUpdate'))\n{\n");
                    sb.Append("document.getElementById('BtnReset').disabled = true;\ndocument.getElementById('BtnUpdate').disabled = true;\n}\n");
                    // The client's redir argument becomes doRedirect, which OnSaveButtonClick
                    // reads to choose between saving and submitting.
                    sb.Append("if (redir == 0)\ndoRedirect.value='0';\nelse\ndoRedirect.value='1';\n");
                    sb.Append("__doPostBack(saveButtonHelper.id, '');\n}\n");
                }
            }
            else
            {
                sb.Append("function SaveData(redir,CloseAI,checkRequired)\n{\n");
                sb.Append("// CloseAI=0 - DO NOT Update CompletionDate and UpdateDate of tblActionItem(s)\n");
                sb.Append("// CloseAI=1(Default) - Update CompletionDate and UpdateDate of tblActionItem(s)\n");
                sb.Append("// CloseAI=2 - Update CompletionDate and UpdateDate of tblActionItem(s) of all task instances\n");
                sb.Append("// checkRequired = false - In combination with redir = 0 the required fields will not be checked\n");

                if (permission < 2)
                {
                    sb.Append("\nreturn;\n}\n");
                }
                else
                {
                    sb.Append("if (checkRequired == null) checkRequired = true;\n");
                    sb.Append("if(saveAndRedirect =='0') redir=0;\n");
                    sb.Append("if (CloseAI==0 && redir==0) // Do not close AIs \n {\n closeActionItem.value='0';\n}\n");
                    sb.Append("else if (CloseAI == 2)\n {\n closeActionItem.value='2';\n}\n");
                    sb.Append("else\n{\n closeActionItem.value='1';\n}\n");

                    sb.Append("if (checkRequired && !isRecursiveCheckIfRequired && !CheckIfRequired())\n{\nreturn;\n}\n");

                    sb.Append("if (window.frameElement == null)\n{\n");
                    sb.Append("ProgressDiv.style.display = 'block';\n");
                    sb.Append("ProgressDivTop.style.display = 'block';\n}\n");
                    sb.Append("body_onscroll();\n ReleaseDisabled(); \n");
                    sb.Append("if (document.getElementById('BtnReset') && document.getElementById('BtnUpdate'))\n{\n");
                    sb.Append("document.getElementById('BtnReset').disabled = true;\ndocument.getElementById('BtnUpdate').disabled = true;\n}\n");
                    sb.Append("if (redir == 0)\ndoRedirect.value='0';\nelse\ndoRedirect.value='1';\n");
                    sb.Append("__doPostBack(saveButtonHelper.id, '');\n}\n");
                }
            }

            // Keeps the two progress boxes at 200 pixels from the top-left of the visible area
            // while they are shown.
            sb.Append("function body_onscroll()\n{\n");

            sb.Append("if (ProgressDivTop.style.display == 'block')\n{\n");
            sb.Append("ProgressDiv.style.top = 200 + document.body.scrollTop;\n");
            sb.Append("ProgressDiv.style.left = 200 + document.body.scrollLeft;\n");
            sb.Append("ProgressDivTop.style.top = 200 + document.body.scrollTop;\n");
            sb.Append("ProgressDivTop.style.left = 200 + document.body.scrollLeft;\n}\n}\n");

            //undefine when view mode , cause javaScript to fail and window.onload didn't run .
            sb.Append("function VisibleButtons(){\n\ttry\n{\n\t");
            // Users below permission code 2 get VisibleButtons hiding the update and reset
            // buttons.
            if (permission < 2)
            {
                sb.Append("document.getElementById('BtnUpdate').style.display = 'none';\n\t");
                sb.Append("document.getElementById('BtnReset').style.display = 'none';\n");
            }

            sb.Append("} catch(err){}\n}\n");
            sb.Append("</script>\n");

            // The form's own client code is appended after the closing script tag as given.
            sb.Append(this.form.ClientCode);

            return sb.ToString();
        }

        private int GetUserID()
        {
            // Returns 0 when the engine reports no current user.
            AuthenticatedUser user = this.GetAuthenticatedUser();
            if (user != null)
            {
                return user.UserId;
            }

            return 0;
        }

        private AuthenticatedUser GetAuthenticatedUser()
        {
            return WorkflowRuntime.Engine.GetCurrentUser();
        }

        private void AddPermissionNode(XmlDocument xmlForm)
        {
            XmlNode permission = xmlForm.CreateElement("PermCode");

            XmlAttribute attrPermission;
            attrPermission = xmlForm.CreateAttribute("Code");
            attrPermission.Value = this.GetPermissionCode().ToString();
            permission.Attributes.Append(attrPermission);
            // The node is appended to the document's last child, which is the root element unless
            // something follows it, where the XSLT can read the permission code.
            xmlForm.LastChild.AppendChild(permission);
        }

        private int GetPermissionCode()
        {
            // The numeric value of the model's permission level, used both in the XML and in the
            // generated script.
            return (int)this.model.PermissionAccess;
        }

        /// <summary>
        /// Transforms the XML data source using XSLT
        /// </summary>
        /// <returns></returns>
        private string TransformXmlFromDataSource(bool addNewRow)
        {
            // Builds the form XML from the bound rows and default values, adds permission, browser
            // and date nodes, marks the sorted column for a multiple form, and applies the form's
            // XSLT with the images path as a parameter.
            if (this.data == null)
            {
                // Binding here without building the form avoids calling BuildForm again from
                // inside it.
                this.DataBind(true);
            }

            // Default values for new rows are evaluated by FormViewDefaultValueResolver against
            // the activity instance and the current HTTP context.
            FormXmlDefaultView xmlView = new FormXmlDefaultView(form, model.ActivityInstance, data, new FormViewDefaultValueResolver(model.ActivityInstance, new SelleZo.Sequence.Web.HttpContextWrapper(HttpContext.Current)));

            XmlDocument xmlForm = null;

            if (DefaultValues == null)
            {
                DefaultValues = new Dictionary<Guid, object>();
            }

            xmlForm = xmlView.RenderForm(addNewRow, DefaultValues);
            this.AddPermissionNode(xmlForm);
            this.AddBrowserNode(xmlForm);
            this.AddDateSettingsNode(xmlForm);

            // The sort marker comes from the data view's own sort here, while
            // TransformXmlFromInputData uses OrderBy from ViewState.
            if (form.IsMultiple && data != null && data.IsSorted)
            {
                XmlNode node = FindHeaderTitle(xmlForm, data.Sort);

                XmlAttribute isSortedAttr = xmlForm.CreateAttribute("isSorted");
                isSortedAttr.Value = "true";
                node.Attributes.Append(isSortedAttr);

                XmlAttribute direction = xmlForm.CreateAttribute("direction");
                direction.Value = data.SortDirection.ToString();
                node.Attributes.Append(direction);
            }

            string xsltFile = string.Empty;
            string file = GetXsltFileName(form);
            try
            {
                // Path.Combine throws on invalid path characters; then the default AddForm.xslt is
                // used instead.
                xsltFile = Path.Combine(PathUtil.SharedResourcesPhysicalPath + "xslt", file);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError("SelleZo.Sequence.Client.Web.UI.Views.FormView.cs," + ex.Message, ex);
                xsltFile = Path.Combine(PathUtil.SharedResourcesPhysicalPath + "xslt", "AddForm.xslt");
            }

            XslCompiledTransform myXslTrans = this.GetXslCompiledTransform(xsltFile);

            // XsltArgumentList.AddParam throws when the parameter already exists, so the list is
            // cleared before each transform.
            ArgsList.Clear();
            ArgsList.AddParam("imageUrl", "", this.ImagesPath);

            StringBuilder dataToBind = new StringBuilder();
            StringWriter sw = new StringWriter(dataToBind);

            myXslTrans.Transform(xmlForm, ArgsList, sw);

            // The pager exists only for a multiple form.
            if (this.form.IsMultiple)
            {
                this.SetPager(addNewRow);
            }

            return dataToBind.ToString();
        }

        private string GetXsltFileName(Form form)
        {
            string file = null;
            try
            {
                // In debug mode the two standard sheets are swapped for their XHTMLComp variants,
                // and any other sheet name is used as it stands.
                if (this.model.InDebugMode)
                {
                    if (form.Style.Xslt.Equals("AddForm.xslt", StringComparison.OrdinalIgnoreCase))
                    {
                        file = "AddForm.XHTMLComp.xslt";
                    }
                    else if (form.Style.Xslt.Equals("AddFormContinous.xslt", StringComparison.OrdinalIgnoreCase))
                    {
                        file = "AddFormContinous.XHTMLComp.xslt";
                    }
                    else
                    {
                        file = form.Style.Xslt;
                    }
                }
                else
                {
                    file = form.Style.Xslt;
                }
            }
            catch (Exception ex)
            {
                // If reading the form style fails, for example because it is null, the standard
                // sheet for the current mode is used.
                DiagnosticUtility.EventLog.LogError("SelleZo.Sequence.Client.Web.UI.Views.FormView.cs," + ex.Message, ex);
                if (model.InDebugMode)
                {
                    file = "AddForm.XHTMLComp.xslt";
                }
                else
                {
                    file = "AddForm.xslt";
                }
            }

            return file;
        }

        /// <summary>
        /// Transforms the XML data source using XSLT
        /// </summary>
        /// <returns></returns>
        private string TransformXmlFromInputData(FormInstance data, bool addNewRow)
        {
            // Renders the posted FormInstance rather than stored rows, with no default values, so
            // the user's input is redisplayed after an error; the sheet is located through
            // Server.MapPath rather than the physical shared-resources path.
            FormXmlDefaultView xmlView = new FormXmlDefaultView(form, model.ActivityInstance, data, new FormViewDefaultValueResolver(model.ActivityInstance, new SelleZo.Sequence.Web.HttpContextWrapper(HttpContext.Current)));

            XmlDocument xmlForm = null;

            xmlForm = xmlView.RenderForm(addNewRow, null);

            this.AddPermissionNode(xmlForm);
            this.AddBrowserNode(xmlForm);
            this.AddDateSettingsNode(xmlForm);

            // The sorted header is taken from OrderBy, and no marker is added when no header
            // matches.
            if (form.IsMultiple && !string.IsNullOrEmpty(this.OrderBy))
            {
                XmlNode node = FindHeaderTitle(xmlForm, this.OrderBy);

                if (node != null)
                {
                    XmlAttribute isSortedAttr = xmlForm.CreateAttribute("isSorted");
                    isSortedAttr.Value = "true";
                    node.Attributes.Append(isSortedAttr);

                    XmlAttribute direction = xmlForm.CreateAttribute("direction");
                    direction.Value = this.OrderDirection.ToString();
                    node.Attributes.Append(direction);
                }
            }

            string xsltFile = string.Empty;
            string file = GetXsltFileName(form);
            try
            {
                xsltFile = Path.Combine(HttpContext.Current.Server.MapPath(PathUtil.SharedResourcesVirtualPath + "xslt"), file);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError("SelleZo.Sequence.Client.Web.UI.Views.FormView.cs," + ex.Message, ex);
                xsltFile = Path.Combine(HttpContext.Current.Server.MapPath(PathUtil.SharedResourcesVirtualPath + "xslt"), "AddForm.xslt");
            }

            XslCompiledTransform myXslTrans = this.GetXslCompiledTransform(xsltFile);

            ArgsList.Clear();
            ArgsList.AddParam("imageUrl", "", this.ImagesPath);

            StringBuilder dataToBind = new StringBuilder();
            StringWriter sw = new StringWriter(dataToBind);

            myXslTrans.Transform(xmlForm, ArgsList, sw);

            if (this.form.IsMultiple)
            {
                this.SetPager(addNewRow);
            }

            return dataToBind.ToString();
        }

        private static XmlNode FindHeaderTitle(XmlDocument xmlForm, string sortParameter)
        {
            // Returns the first HeaderTitle element whose sortParameter equals the given name; a
            // null name matches an empty attribute.
            foreach (XmlElement header in xmlForm.SelectNodes("//HeaderTitle"))
            {
                if (header.GetAttribute("sortParameter") == (sortParameter ?? string.Empty))
                {
                    return header;
                }
            }

            return null;
        }

        private XslCompiledTransform GetXslCompiledTransform(string path)
        {
            XslCompiledTransform transformation = null;
            // Compiled transforms are cached by file path for every request to share.
            if (HttpContext.Current.Cache[path] != null)
            {
                transformation = (System.Xml.Xsl.XslCompiledTransform)HttpContext.Current.Cache[path];
            }

            if (transformation == null)
            {
                transformation = new XslCompiledTransform();
                transformation.Load(path);
                // The file dependency removes the cache entry when the XSLT file changes, and
                // NotRemovable keeps it from being dropped under memory pressure.
                HttpContext.Current.Cache.Insert(path, transformation, new System.Web.Caching.CacheDependency(path), System.Web.Caching.Cache.NoAbsoluteExpiration, System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.NotRemovable, null);
            }

            return transformation;
        }

        /// <summary>
        /// Adds the browser node.
        /// </summary>
        /// <param name="xmlForm">The XML form.</param>
        private void AddBrowserNode(XmlDocument xmlForm)
        {
            XmlNode browserInfo = xmlForm.CreateElement("Browser");

            XmlAttribute attrVersion;
            attrVersion = xmlForm.CreateAttribute("Version");
            string browserName = this.Context.Request.Browser.Browser;
            // A browser reported under another name but whose user agent contains "Trident" is
            // reported to the XSLT as InternetExplorer.
            if (browserName != "IE" && browserName != "InternetExplorer" && this.Context.Request.UserAgent.IndexOf("Trident", StringComparison.OrdinalIgnoreCase) > -1)
            {
                browserName = "InternetExplorer";
            }

            attrVersion.Value = browserName;
            browserInfo.Attributes.Append(attrVersion);
            xmlForm.LastChild.AppendChild(browserInfo);
        }

        /// <summary>
        /// Adds the date settings node.
        /// </summary>
        /// <param name="xmlForm">The XML form.</param>
        private void AddDateSettingsNode(XmlDocument xmlForm)
        {
            XmlNode dateFormatInfo = xmlForm.CreateElement("DateSettings");

            XmlAttribute attrFormat;
            attrFormat = xmlForm.CreateAttribute("Format");
            // Passes the current culture's date format to the XSLT.
            attrFormat.Value = GlobalizationInfo.Current.DateFormat;
            dateFormatInfo.Attributes.Append(attrFormat);
            xmlForm.LastChild.AppendChild(dateFormatInfo);
        }

        /// <summary>
        /// Registers the client side events for the pager.
        /// </summary>
        private void RegisterPagerClientSideEvents()
        {
            // With update permission every pager button checks the input on the client before
            // paging.
            if (this.CanUpdate)
            {
                this.pager.FirstClientSideClick = "return checkOkay();";
                this.pager.NextClientSideClick = "return checkOkay();";
                this.pager.PrevClientSideClick = "return checkOkay();";
                this.pager.LastClientSideClick = "return checkOkay();";
            }
        }

        /// <summary>
        /// Reads the posted rows into a new instance. A FormInstance of the current form is used
        /// when saveSubFormRoot is "1" or no subform field resolves, otherwise a SubformInstance
        /// for the resolved field. HtmlFormDataReader gets the stored DataKeys, the add flag,
        /// whether the form is multiple and the posted row index.
        /// </summary>
        private FormInstance GetPostData(bool appendNewRow)
        {
            EnsureForm();
            FormInstance instance = null;

            if (HttpContext.Current.Request.Form[this.saveSubFormRoot.UniqueID] != null
                && HttpContext.Current.Request.Form[this.saveSubFormRoot.UniqueID] == "1")
            {
                instance = new FormInstance(this.Form, GlobalizationInfo.Current.Culture);
            }
            else if (ResolveSubformField() == null)
            {
                instance = new FormInstance(this.Form, GlobalizationInfo.Current.Culture);
            }
            else
            {
                instance = new SubformInstance(ResolveSubformField(), GlobalizationInfo.Current.Culture);
            }

            int rowEventData = -1;
            
            // TryParse sets the value to 0 when the text is not a number, so the -1 above does not
            // survive a failed parse.
            int.TryParse(this.txtRowEvent.Value, out rowEventData);

            HtmlFormDataReader reader = new HtmlFormDataReader(this.DataKeys, appendNewRow, instance.Form.IsMultiple, rowEventData);
            HtmlFormDataAdapter adapter = new HtmlFormDataAdapter();
            adapter.Fill(reader, instance);

            return instance;
        }

        private void LoadSubformData(FormInstance data)
        {
            // Attaches each subform's pending data from Session, keyed by subform field id, to the
            // matching field in every row.
            foreach (FormInstanceRow row in data.Rows)
            {
                foreach (SubformFieldInstance subFormField in row.OfType<SubformFieldInstance>())
                {
                    FormInstance subFormInstance = HttpContext.Current.Session[subFormField.Field.Id.ToString()] as FormInstance;
                    if (subFormInstance != null)
                    {
                        subFormField.SubformInstance = subFormInstance;
                    }
                }
            }
        }

        private void SaveData(bool update)
        {
            // Without update permission nothing is saved and the form is only rebuilt.
            if (!CanUpdate)
            {
                BuildForm();
                return;
            }

            bool addNewRow = false;
            if (IsMultiple)
            {
                // A multiple form adds a row only when the client set insert mode; a single form
                // treats an empty key list as a new record.
                addNewRow = HttpContext.Current.Request[txtInsert.UniqueID] == "1";
            }
            else
            {
                addNewRow = DataKeys == null || DataKeys.Length == 0;
            }

            FormInstance data = GetPostData(addNewRow);

            if (IsSubForm)
            {
                // With saveSubFormRoot set, a subform keeps its data in Session for the parent
                // form to collect instead of saving it.
                if (HttpContext.Current.Request.Form[this.saveSubFormRoot.UniqueID] != null
                    && HttpContext.Current.Request.Form[this.saveSubFormRoot.UniqueID] == "1")
                {
                    LoadSubformData(data);
                    if (this.FormOwner != null)
                    {
                        // When FormOwner is set the data is stored under the field id; otherwise
                        // under the key taken from ViewState, and the form is rebuilt from this
                        // data.
                        SubformField subFormField = (SubformField)this.FormOwner;
                        HttpContext.Current.Session[subFormField.Id.ToString()] = data;
                    }
                    else if (this.ViewState["SubFormField"] != null)
                    {
                        string SubFormSessionKey = this.ViewState["SubFormField"].ToString().Replace(this.UniqueID, "");
                        HttpContext.Current.Session[SubFormSessionKey] = data;
                        this.inputData = data;
                        this.BuildForm(addNewRow, false);
                    }
                }
                else
                {
                    this.CreateArgumentsAndSave(data, update, addNewRow);
                }
            }
            else
            {
                LoadSubformData(data);
                this.CreateArgumentsAndSave(data, update, addNewRow);
            }
        }

        /// <summary>
        /// Called to create arguments for action and invoke.
        /// </summary>
        /// <param name="data">Posted data.</param>
        /// <param name="update">Update or submit action.</param>
        /// <param name="addNewRow">Marks a multiple form to add a new row.</param>
        protected virtual void CreateArgumentsAndSave(FormInstance data, bool update, bool addNewRow)
        {
            // Validates the posted data, then runs the model's Save for an update or a subform,
            // and Submit for a top-level submit. The view may be left only after a top-level
            // submit.
            if (ValidateInput(data))
            {
                model.Data = data;

                model.CanNavigateFromView = !update && !this.IsSubForm;

                if (update)
                {
                    model.Save.Execute(null);
                }
                else if (!IsSubForm)
                {
                    model.Submit.Execute(null);
                }
                else
                {
                    model.Save.Execute(null);
                    // A subform that saved on a submit is rebound so it shows the stored rows.
                    this.requiresDataBinding = true;
                }

                if (model.SavingErrors)
                {
                    // After a saving error the posted data is kept, the form is rebuilt from it,
                    // rebinding is cancelled so it is not overwritten, and a delayed alert is
                    // registered on the current handler page.
                    this.inputData = data;
                    this.hasErrors = true;
                    this.BuildForm(addNewRow);
                    this.requiresDataBinding = false;
                    System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
                    page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "ErrorSavingData" + this.UniqueID, string.Format("window.setTimeout(function() {{ alert({0}); }}, 100);", JsUtil.EncloseJsValueString(AspGlobalResourceProvider.Instance.GetResourceString("ErrorSavingData"))), true);
                    return;
                }

                // After a successful save the Session entries of the subform fields in the saved
                // rows are removed.
                this.ClearSubFormsSession(data);
            }
            else
            {
                // Failed validation rebuilds the form from the posted data and shows the errors in
                // an alert.
                this.inputData = data;
                this.BuildForm(addNewRow);
                ShowErrors();
            }
        }

        private void ClearSubFormsSession(FormInstance data)
        {
            foreach (FormInstanceRow row in data.Rows)
            {
                foreach (SubformFieldInstance subFormField in row.OfType<SubformFieldInstance>())
                {
                    HttpContext.Current.Session.Remove(subFormField.Field.Id.ToString());
                }
            }
        }

        private void ClearSubFormSession()
        {
            // Removes Session entries only for the current form's direct subform fields.
            foreach (SubformField subFormField in Form.Fields.OfType<SubformField>())
            {
                HttpContext.Current.Session.Remove(subFormField.Id.ToString());
            }
        }

        private void ClearSubFormSessionRecursive(Form form)
        {

            // Descends through every subform field's own subform, removing each field's Session
            // entry; a null form ends the descent.
            if (form == null)
            {
                return;
            }

            foreach (SubformField subFormField in form.Fields.OfType<SubformField>())
            {
                HttpContext.Current.Session.Remove(subFormField.Id.ToString());
                ClearSubFormSessionRecursive(subFormField.Subform);
            }
        }

        /// <summary>
        /// Validates the input.
        /// </summary>
        /// <param name="data">The input data.</param>
        private bool ValidateInput(FormInstance data)
        {
            // The result is kept in a field because HasErrors, BuildForm and ShowErrors read it
            // later in the request.
            this.validationResult = data.Validate();

            return !validationResult.HasErrors;
        }

        private void ShowErrors()
        {
            StringBuilder errorBuilder = new StringBuilder();
            // Each error is appended as "field: text" and the combined text is shown in one alert
            // after a 100 ms delay.
            foreach (FormInstanceValidationError error in validationResult.Errors)
            {
                errorBuilder.AppendFormat("{0}: {1}", error.FieldInstance.Name, error.ErrorText);
            }

            Page.ClientScript.RegisterStartupScript(typeof(Page), this.UniqueID + "formValidation", string.Format("window.setTimeout(function() {{ alert({0}); }}, 100);", JsUtil.EncloseJsValueString(errorBuilder.ToString())), true);
        }

        private void RegisterJavaScriptInclude(string key, string url)
        {
            if (this.Page != null)
            {
                // Resolves "~" paths to client URLs and registers each include once per key;
                // nothing is registered when the control is not on a page.
                this.Page.ClientScript.RegisterClientScriptInclude(typeof(Page), key, this.ResolveClientUrl(url));
            }
        }
        #endregion

        /// <summary>
        /// Evaluates form default-value expressions against a RuntimeExpression built from the
        /// activity instance, an optional message instance and the HTTP context.
        /// </summary>
        private class FormViewDefaultValueResolver : IFormDefaultValueProvider
        {
            private RuntimeExpression rt;
            private ActivityInstance activityInstance;

            /// <summary>
            /// Both shorter constructors pass null for the parts they leave out.
            /// </summary>
            public FormViewDefaultValueResolver(ActivityInstance activityInstance)
                : this(activityInstance, null)
            {
            }

            public FormViewDefaultValueResolver(ActivityInstance activityInstance, IHttpContext httpContext)
                : this(activityInstance, null, httpContext)
            {
            }

            public FormViewDefaultValueResolver(ActivityInstance activityInstance, MessageInstance messageInstance, IHttpContext httpContext)
            {
                this.activityInstance = activityInstance;
                this.rt = RuntimeExpression.Create(activityInstance, messageInstance, httpContext);
            }

            internal ActivityInstance ActivityInstance
            {
                get
                {
                    return this.activityInstance;
                }
            }

            public object GetDefaultValue(SqExpression expression)
            {
                // A failing expression is traced when error tracing is on and yields null, so one
                // bad default does not stop the form from rendering.
                try
                {
                    return expression.Invoke<object>(this.rt);
                }
                catch (Exception ex)
                {
                    if (DiagnosticUtility.Runtime.ShouldTraceError)
                    {
                        DiagnosticUtility.Runtime.TraceData(System.Diagnostics.TraceEventType.Error, ex);
                    }
                }

                return null;
            }

            #region IFormDefaultValueProvider Members

            /// <summary>
            /// The expression context is created once in the constructor and shared by every
            /// evaluation.
            /// </summary>
            RuntimeExpression IFormDefaultValueProvider.Context
            {
                get { return this.rt; }
            }

            object IFormDefaultValueProvider.GetValue(SqExpression expression)
            {
                return this.GetDefaultValue(expression);
            }
            #endregion
        }
    }
}
