/*
 * Wizard step that creates or edits a form activity and attaches a form to it. OnLoad first
 * applies query parameters through IfGetExternalParam and then fills empty name and alias boxes
 * with defaults. Three radio buttons choose a new blank form, a copy of a form from any workflow
 * (picked through cascading space, workflow and form combos), or a reference to a form already in
 * this workflow. The chosen form id always travels in the hidden txtFormId. btnNext_Click builds
 * the form, adds or updates the activity inside an edit context, and then writes script that
 * notifies the opener and navigates to MainEditForm.aspx.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Linq;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Utils;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Style;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
    public class StepForm : CreateFormBasePage<Activity>
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected HtmlInputText txtText;
        protected HtmlTableCell error_name;
        protected HtmlInputText txtAlias;
        protected HtmlTextArea txtdesc;
        protected RadioButton radioType1;
        protected RadioButton radioType2;
        protected RadioButton radioType3;
        protected UpdatePanel formPanel;
        protected Label lblFormsListTitle;
        protected Panel pnlNewForm;
        protected Panel pnlDuplicateForm;
        protected RadComboBox WorkflowSpaceListComboBox;
        protected RadComboBox WorkflowListComboBox;
        protected RadComboBox FormListComboBox;
        protected Panel pnlUseExistingForm;
        protected DropDownList ddlCurrentFormList;
        protected HtmlInputHidden txtFormId;
        protected HtmlInputHidden txtActivityId;
        protected Button btnNext;

        /// <summary>
        /// Taken from the WizardPath query parameter and emitted, JavaScript-encoded, as a client
        /// global on every request.
        /// </summary>
        private String WizardPath = String.Empty;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Runs before the first-load defaults so query values fill the boxes first, and the
            // defaults below only fill what is still empty.
            this.IfGetExternalParam();


            if (!this.IsPostBack)
            {
                if (txtText.Value == string.Empty)
                {
                    txtText.Value = WfUtil.GetNewActivityName(
                        this.Workflow, typeof(FormActivity));
                }

                if (txtAlias.Value == string.Empty)
                {
                    txtAlias.Value = txtText.Value;
                }

                btnNext.Attributes.Add("onclick", "return btnNext_onclick();");                
            }

            // Guids need no escaping; WizardPath is encoded because it comes from the query
            // string.
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "paramScript", "<script type='text/javascript'>var activityId='" 
                + ActivityId.ToString() + "'; var workflowId='" + WorkflowId.ToString() + "'; var WizardPath='" + HttpUtility.JavaScriptStringEncode(WizardPath) + "';</script>");
        }

        protected void btnNext_Click(object sender, EventArgs e)
        {
            string actDesc = this.txtdesc.Value;
            string actAlias = this.txtAlias.Value;
            string actText = this.txtText.Value;
            bool IsFormReference = false;

            Form form = null;

            Guid formId = Guid.Empty;
            // With no id chosen formId stays Guid.Empty, which the duplicate and reference paths
            // then fail to match.
            if (!(string.IsNullOrEmpty(this.txtFormId.Value)))
            {
                formId = new Guid(this.txtFormId.Value);
            }

            // If no radio button is checked, form stays null and nothing is saved.
            if (this.radioType1.Checked)
            {
                form = new Form();

                form.Description = actDesc;
                form.Title = actText;
            }
            else if (this.radioType2.Checked)
            {
                form = CreateFormDuplicateAnExistingForm(formId, this.txtText.Value);
            }
            else if (this.radioType3.Checked)
            {
                // FirstOrDefault can return null for an unknown id, in which case the guard below
                // skips the save.
                form = CreateFormUseExistingForm(formId);
                IsFormReference = true;
            }

            if (this.Workflow != null && form != null)
            {
                try
                {
                    using (WorkflowEditContext context = this.DesignService.RequestEditContext(this.Workflow))
                    {
                        Workflow workflow = (Workflow)context.RootWorkflowElement;

                        FormActivity activity = null;

                        // A new activity is created only when no ActivityId is known. Matching the
                        // fixed Guid yields a TaskActivity, which the assignment shows derives
                        // from FormActivity.
                        if (ActivityId == Guid.Empty)
                        {
                            if (activityType.CompareTo(new Guid("7bc85963-e107-4da7-971a-d5f1b83eb91d")) == 0)
                            {
                                activity = new TaskActivity();
                            }
                            else
                            {
                                activity = new FormActivity();
                            }

                            workflow.Activities.Add(activity);


                        }
                        else
                        {
                            // The cast throws if the existing activity is not a FormActivity.
                            activity = (FormActivity)workflow.GetActivity(ActivityId);
                        }

                        activity.Description = actDesc;
                        activity.Name = actText;
                        activity.Alias = actAlias;

                        // Only new or duplicated forms are added; a referenced form already
                        // belongs to this workflow and must not be added twice.
                        if (!IsFormReference)
                        {
                            workflow.Forms.Add(form);
                        }
                        activity.FormRef = new FormReference(form.Id);

                        // The ids are copied only after SubmitChanges, so the script below carries
                        // the new activity's Id.
                        context.Validate();
                        context.SubmitChanges();
                        WorkflowId = workflow.Id;
                        ActivityId = activity.Id;

                    }


                    //更新父窗体的Activity控件

                    this.Response.Write("<script type=\"text/javascript\">");
                    // The braces are passed as arguments {0} and {5} so string.Format does not
                    // read them as placeholders. User text is passed through
                    // JsUtil.StringToJsValueString, and any error in the opener call is shown with
                    // alert.
                    this.Response.Write(string.Format("try {0} top.getOpener(window).parent.OnActivityBasicDetailsUpdated('{1}', '{2}', '{3}', '{4}'); {5} catch(e) {0} alert(e.description); {5}",
                        "{",
                        ActivityId,
                        JsUtil.StringToJsValueString(this.txtText.Value, true),
                        JsUtil.StringToJsValueString(this.txtAlias.Value, true),
                        JsUtil.StringToJsValueString(this.txtdesc.Value, true),
                        "}"
                        ));

                    // Reloads this window as the main form editor for the saved workflow, activity
                    // and form.
                    this.Response.Write("window.location.href = \"MainEditForm.aspx?workflowId=" + WorkflowId + "&activityId=" + ActivityId + "&formId=" + form.Id + "\";");
                    this.Response.Write("window.name = \"" + ActivityId + "\";"); 
                    // Registers this window in the opener's openForms list; any failure there is
                    // ignored.
                    this.Response.Write("try{ top.getOpener(window).top.openForms.push(window); } ");
                    this.Response.Write("catch(e){}");
                    this.Response.Write("</script>");


                    // Ends the response so only the written script reaches the browser instead of
                    // the page markup.
                    this.Response.End();
                }
                catch (Exception ex)
                {
                    this.GetService<IUIService>().ShowError(ex.Message);
                }

            }
        }

        /// <summary>
        /// Prefills the boxes and activityType from the query string. For a new activity, actName
        /// fills the title only when it is empty, ActivityDesc takes precedence over actDesc, and
        /// activityType comes from ActType or a fixed default Guid. For an existing activity its
        /// own values are used instead.
        /// </summary>
        public void IfGetExternalParam()
        {
            if (Request.QueryString["workflowId"] != null)
            {
                WorkflowId = new Guid(Request.QueryString["workflowId"]);
            }

            if (Request.QueryString["flagBack"] != null)
            {
                String flagGoStep = Util.NVL(Request.QueryString["flagBack"], string.Empty);
            }

            if (Request.QueryString["WizardPath"] != null)
            {
                this.WizardPath = Util.NVL(Request.QueryString["WizardPath"], string.Empty);
            }

            //Control of existing form list selection
            if (Request.QueryString["FormName"] != null)
            {
                string FormName = Request.QueryString["FormName"].Replace("/", "");
                FormName = Request.QueryString["FormName"].Replace("\\", "");
                this.txtText.Value = Request.QueryString["ActivityTitle"];
            }
            if (this.Activity == null)
            {
                if (txtText.Value == "" && Request.QueryString["actName"] != null && Request.QueryString["actName"] != null)
                {
              
                        txtText.Value = Request.QueryString["actName"];
                }
                if (Request.QueryString["ActivityDesc"] != null)
                {
                    txtdesc.Value = Request.QueryString["ActivityDesc"];
                }

                if (txtdesc.Value == string.Empty && Request.QueryString["actDesc"] != null && Request.QueryString["actDesc"].ToString() != null)
                {
                   
                        txtdesc.Value = Request.QueryString["actDesc"];
                   
                }
                if (Request.QueryString["actAlias"] != null)
                {
                    txtAlias.Value = Request.QueryString["actAlias"];

                }
                if (Request.QueryString["ActType"] != null)
                {
                    // Util.NVL is given Guid.Empty as the fallback for the ActType value.
                    activityType = Util.NVL((object)Request.QueryString["ActType"], Guid.Empty);
                }
                else
                {
                    activityType = new Guid("4408a8f5-4d83-4c00-a650-9f13f4b31e51");
                }
            }
            else
            {
                // Limited to the first load so the user's edits survive postbacks.
                if (!IsPostBack)
                {
                    txtText.Value = this.Activity.Name;
                    txtAlias.Value = this.Activity.Alias;
                    txtdesc.Value = this.Activity.Description;
                }
                // Recomputed on every request because btnNext_Click reads it, but only on the
                // new-activity path.
                activityType = WfUtil.GetActivityTypeId(this.Activity);
            }
        }

        /// <summary>
        /// Shows the panel for the chosen option and seeds txtFormId from that panel's current
        /// selection, so Next works without touching the list. The reference option rebuilds its
        /// list from this workflow's forms, sorted by Title.
        /// </summary>
        protected void radioType_CheckedChanged(object sender, EventArgs e)
        {
            if (this.DesignService != null)
            {
                if (this.radioType1.Checked)
                {
                    this.pnlDuplicateForm.Visible = false;
                    this.pnlNewForm.Visible = true;

                    pnlUseExistingForm.Visible = false;
                    lblFormsListTitle.Text = "";
                    txtFormId.Value = String.Empty;
                }
                else if (this.radioType2.Checked)
                {
                    pnlUseExistingForm.Visible = false;
                    this.pnlNewForm.Visible = false;
                    this.pnlDuplicateForm.Visible = true;
                    lblFormsListTitle.Text = "Existing Forms";
                    txtFormId.Value = this.FormListComboBox.SelectedValue;
                }
                else if (this.radioType3.Checked)
                {
                    pnlNewForm.Visible = false;
                    this.pnlDuplicateForm.Visible = false;
                    pnlUseExistingForm.Visible = true;
                    ddlCurrentFormList.Items.Clear();

                    foreach (Form form in Workflow.Forms.OrderBy(f => { return f.Title; }))
                    {
                        ddlCurrentFormList.Items.Add(new ListItem(form.Title, form.Id.ToString()));
                    }
                    lblFormsListTitle.Text = "Forms in the Current Workflow";
                    txtFormId.Value = ddlCurrentFormList.SelectedValue;
                }
            }
        }

        protected void ddlForms_SelectedIndexChanged(object sender, EventArgs e)
        {
            txtFormId.Value = ((DropDownList)sender).SelectedValue;
        }

        /// <summary>
        /// Workflow spaces are bound only on first load.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!Page.IsPostBack)
            {
                LoadWorkflowSpaces();
            }
        }


        /// <summary>
        /// Changing the space clears the workflow and form combos and txtFormId, so no form from
        /// the old space stays selected. An empty value leaves them empty.
        /// </summary>
        protected void OnWorkflowSpaceListComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (e.Value != e.OldValue)
            {
                this.WorkflowListComboBox.Items.Clear();
                this.WorkflowListComboBox.ClearSelection();

                this.FormListComboBox.Items.Clear();
                this.FormListComboBox.ClearSelection();

                this.FormListComboBox.Text = this.WorkflowListComboBox.Text = this.txtFormId.Value = string.Empty;

                if (!string.IsNullOrEmpty(e.Value))
                {
                    Guid workflowSpaceId = new Guid(this.WorkflowSpaceListComboBox.SelectedValue);

                    WorkflowSpace workflowSpace = WorkflowElementHelper.DefinitionService.GetWorkflowSpace(workflowSpaceId);

                    this.WorkflowListComboBox.DataSource = workflowSpace.Workflows.OrderBy(w => { return w.Name;  });
                    this.WorkflowListComboBox.DataBind();
                }
            }
        }

        /// <summary>
        /// Same cascade one level down: a new workflow clears the form list and txtFormId, and then
        /// rebinds that workflow's forms sorted by Title.
        /// </summary>
        protected void OnWorkflowListComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (e.Value != e.OldValue)
            {
                this.FormListComboBox.Items.Clear();
                this.FormListComboBox.ClearSelection();

                this.FormListComboBox.Text = this.txtFormId.Value = string.Empty;

                if (!string.IsNullOrEmpty(e.Value))
                {
                    Guid workflowId = new Guid(e.Value);

                    Workflow workflow = WorkflowElementHelper.GetWorkflow(workflowId);

                    this.FormListComboBox.DataSource = workflow.Forms.OrderBy(f => { return f.Title; });
                    this.FormListComboBox.DataBind();
                }
            }
        }

        protected void OnFormListComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            this.txtFormId.Value = e.Value;
        }

        #region Studio Common/HACK/Public Methods

        private void LoadWorkflowSpaces()
        {
            this.WorkflowSpaceListComboBox.Items.Clear();
            this.WorkflowSpaceListComboBox.DataSource = WorkflowElementHelper.DefinitionService.WorkflowSpaces;
            this.WorkflowSpaceListComboBox.DataBind();
        }
        #endregion
    }

    /// <summary>
    /// Base for form-creation pages. It holds the activity type and builds client option lists and
    /// Form instances for the new, duplicate and reference choices.
    /// </summary>
    public class CreateFormBasePage<T> : ActivityPage<T> where T : Activity
    {
        /// <summary>
        /// Set by IfGetExternalParam and compared in btnNext_Click to decide between TaskActivity
        /// and FormActivity.
        /// </summary>
        protected Guid activityType;

        /// <summary>
        /// Emits the JavaScript variable List2 with one OPTION per FormActivity in the workflow,
        /// sorted by name. The variable is an empty string when there is no DesignService.
        /// </summary>
        public void FillListExistingForm()
        {
            StringBuilder sb = new StringBuilder();

            if (this.DesignService != null)
            {
                foreach (FormActivity activity in
                    this.Workflow.Activities
                    .Where(f => f is FormActivity)
                    .OrderBy(f => { return f.Name; }))
                {
                    // The form id fills both urn and value; the tooltip joins description, name
                    // and workflow name with non-breaking spaces, each HTML-encoded.
                    sb.AppendFormat("<OPTION urn='{0}' title='{1}&nbsp;&nbsp;&nbsp;&nbsp;{2}&nbsp;&nbsp;&nbsp;&nbsp;{3}' value='{0}'>{2}&nbsp;&nbsp;&nbsp;&nbsp;Process: {3}</OPTION>",
                        activity.Form.Id,
                        Server.HtmlEncode(activity.Description),
                        Server.HtmlEncode(activity.Name),
                        Server.HtmlEncode(activity.Workflow.Name));
                }
            }

            ClientScript.RegisterClientScriptBlock(typeof(Page),
                "sendList2", "var List2=\"" + HttpUtility.JavaScriptStringEncode(sb.ToString()) + "\";\n",
                true);
        }

        /// <summary>
        /// Same markup as List2, but covering every form of every workflow in DesignService, sorted
        /// by Title within each workflow, and emitted as List1.
        /// </summary>
        public void FillListDuplicateAnExistingForm()
        {
            StringBuilder sb = new StringBuilder();

            if (this.DesignService != null)
            {
                foreach (Workflow workflow in
                        this.DesignService.Workflows)
                {
                    foreach (Form form in
                        workflow.Forms.OrderBy(f => { return f.Title; }))
                    {
                        sb.AppendFormat("<OPTION urn='{0}' title='{1}&nbsp;&nbsp;&nbsp;&nbsp;{2}&nbsp;&nbsp;&nbsp;&nbsp;{3}' value='{0}'>{2}&nbsp;&nbsp;&nbsp;&nbsp;Process: {3}</OPTION>",
                            form.Id,
                            Server.HtmlEncode(form.Description),
                            Server.HtmlEncode(form.Title),
                            Server.HtmlEncode(form.Workflow.Name));
                    }
                }
            }

            ClientScript.RegisterClientScriptBlock(typeof(Page),
                "sendList1", "var List1=\"" + HttpUtility.JavaScriptStringEncode(sb.ToString()) + "\";\n",
                true);
        }

        public Form CreateFormUseExistingForm(Guid formId)
        {
            return this.Workflow.Forms.Where(f => f.Id == formId).FirstOrDefault();
        }


        /// <summary>
        /// Loads the source form from Global.Engine only when a workflow is present, then
        /// duplicates it under the given name. The result of the as cast is null if the copy is not
        /// a Form.
        /// </summary>
        public Form CreateFormDuplicateAnExistingForm(Guid formId, string name)
        {

            string formName = Request.Form["formNameHidden"];

            Form form = null;
            if (this.Workflow != null)
            {
                form = WfUtil.GetFormByFormId(Global.Engine, formId);
            }

            WorkflowElementDuplicator elementDuplicator =
                new WorkflowElementDuplicator(form);
            Form duplicatedForm = elementDuplicator.Duplicate(name) as Form;

            return duplicatedForm;
        }

        public void CheckOutActivity()
        {
        }

    }

}
