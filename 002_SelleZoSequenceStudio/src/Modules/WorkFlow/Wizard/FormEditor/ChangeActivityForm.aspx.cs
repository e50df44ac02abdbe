/*
 * Wizard step that gives a form activity its form in one of three ways: a new empty form named
 * after the activity, a copy of a form picked from any workflow space and workflow, or a form
 * already in the current workflow. The hidden txtFormId carries the picked form id, and the radio
 * and combo handlers keep it in step with whichever list is shown. On Next the form reference is
 * written inside an edit context, and the browser is sent to MainEditForm for that form. Workflow
 * spaces are loaded once, and each combo change refills the combos below it.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
 
namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{

	public partial class ChangeActivityForm : CreateFormBasePage<FormActivity>
	{
        protected void Page_Load(object sender, EventArgs e)
		{
            // Both ids are read on every request, postbacks included, before Activity is used
            // below; a missing or malformed value makes the Guid constructor throw.
            WorkflowId = new Guid(Request["workflowId"]);
            ActivityId = new Guid(Request["activityId"]);

			this.ClientScript.RegisterClientScriptBlock(typeof(System.Web.UI.Page),
				"paramScript",
				"\n<script type=\"text/javascript\">\n\tvar " +
				"activityId=\"" + ActivityId.ToString() + "\";\n\tvar " +
				"workflowId=\"" + WorkflowId.ToString() + "\";\n" +
				"</script>\n");

			txtText.Value = Activity.Name;
		}

		protected void btnNext_Click(object sender, System.EventArgs e)
		{
			Form tempForm = null;
			bool reuseForm = false;
            Guid tempFormId = Guid.Empty;

            // An empty hidden field leaves tempFormId as Guid.Empty, which is then passed to the
            // duplicate or reuse helper.
            if (!string.IsNullOrEmpty(txtFormId.Value))
                tempFormId = new Guid(txtFormId.Value);

			if (radioType1.Checked)
			{
                tempForm = new Form();

                tempForm.Description = Activity.Description;
			    tempForm.Title = Activity.Name;
			}
			else if (radioType2.Checked)
			{
				tempForm = CreateFormDuplicateAnExistingForm(tempFormId, Activity.Name);
			}
			else if (radioType3.Checked)
			{
				tempForm = CreateFormUseExistingForm(tempFormId);
				reuseForm = true;
			}

			// If no radio button is checked, tempForm stays null and the click does nothing.
			if (this.Workflow != null && tempForm != null)
			{
				try
				{
					using (WorkflowEditContext context = this.DesignService.RequestEditContext(Workflow))
					{
                        Workflow workflow = (Workflow)context.RootWorkflowElement;
                        FormActivity activity = (FormActivity) workflow.GetActivity(ActivityId);
						
						// A reused form already belongs to this workflow, so only a new or
						// duplicated form is added to Forms; in every case the activity then
						// points at the form by id.
						if (!reuseForm)
						{
							workflow.Forms.Add(tempForm);
						}

						activity.FormRef = new FormReference(tempForm.Id);

						// Validate runs before SubmitChanges; an exception from either, or from
						// the lookups above, is shown to the user by the catch below.
						context.Validate();
						context.SubmitChanges();
                    }

					// The reply script opens the form editor for the chosen form, names the window
					// after the activity, and tries to add it to the opener's openForms list,
					// ignoring any error when there is no such opener.
					Response.Write("<script type=\"text/javascript\">");

                    Response.Write("window.location.href = \"MainEditForm.aspx?workflowId=" + this.WorkflowId + "&activityId=" + ActivityId + "&formId=" + tempForm.Id + "\";");

					Response.Write("window.name = \"" + ActivityId + "\";");
					Response.Write("try{ top.getOpener(window).top.openForms.push(window); } ");
					Response.Write("catch(e){}");

					Response.Write("</script>");
					Response.End();
				}
				catch (Exception errors)
				{
					this.GetService<IUIService>().ShowError(errors.Message);
				}
			}
		}

		protected void radioType_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.DesignService != null)
			{
				// Each branch resets txtFormId from the list it makes visible, so the submitted id
				// matches the shown selection; the new-form option clears it.
				if (radioType1.Checked)
				{
					pnlDuplicateForm.Visible = false;
					pnlNewForm.Visible = true;
					pnlUseExistingForm.Visible = false;

					lblFormsListTitle.Text = "";
					txtFormId.Value = string.Empty;
				}
				else if (radioType2.Checked)
				{
					pnlUseExistingForm.Visible = false;
					pnlNewForm.Visible = false;
				    pnlDuplicateForm.Visible = true;

					lblFormsListTitle.Text = "Existing Forms";
					txtFormId.Value = FormListComboBox.SelectedValue;
				}
				else if (radioType3.Checked)
				{
					pnlNewForm.Visible = false;
					pnlDuplicateForm.Visible = false;
					pnlUseExistingForm.Visible = true;

					// The list is cleared and rebuilt from the current workflow's forms, ordered
					// by title, each time this option is chosen.
					ddlCurrentFormList.Items.Clear();
					foreach (var form in Workflow.Forms.OrderBy(f => f.Title))
					{
						ddlCurrentFormList.Items.Add(
							new ListItem(form.Title, form.Id.ToString())
						);
					}
					lblFormsListTitle.Text = "Forms in the Current Workflow";
					txtFormId.Value = ddlCurrentFormList.SelectedValue;
				}

			}
		}

		protected void ddlForms_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			DropDownList comboBox = (DropDownList) sender;
			txtFormId.Value = comboBox.SelectedValue;
		}

		#region Radcombobox

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (!Page.IsPostBack)
			{
				this.LoadWorkflowSpaces();
			}
		}


        protected void OnWorkflowSpaceListComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // A change of space empties the workflow and form combos and txtFormId, so an id
            // picked under the old space cannot be submitted; the workflows of the new space are
            // then bound, ordered by name.
            if (e.Value != e.OldValue)
            {
                WorkflowListComboBox.Items.Clear();
                WorkflowListComboBox.ClearSelection();

                FormListComboBox.Items.Clear();
                FormListComboBox.ClearSelection();

                WorkflowListComboBox.Text = FormListComboBox.Text = txtFormId.Value = string.Empty;

                if (!string.IsNullOrEmpty(e.Value))
                {
                    Guid workflowSpaceId = new Guid(this.WorkflowSpaceListComboBox.SelectedValue);
                    WorkflowSpace workflowSpace = WorkflowElementHelper.DefinitionService.GetWorkflowSpace(workflowSpaceId);

                    WorkflowListComboBox.DataSource = workflowSpace.Workflows.OrderBy(w => w.Name);
                    WorkflowListComboBox.DataBind();
                }
            }
        }

        protected void OnWorkflowListComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (e.Value != e.OldValue)
            {
                // The same cascade one level down: a new workflow clears the form list and
                // txtFormId before binding that workflow's forms by title.
                FormListComboBox.Items.Clear();
                FormListComboBox.ClearSelection();

                FormListComboBox.Text = txtFormId.Value = string.Empty;

                if (!string.IsNullOrEmpty(e.Value))
                {
                    Guid workflowId = new Guid(e.Value);
                    Workflow workflow = WorkflowElementHelper.GetWorkflow(workflowId);

                    this.FormListComboBox.DataSource = workflow.Forms.OrderBy(f => f.Title); 
                    this.FormListComboBox.DataBind();
                }
            }
        }

        protected void OnFormListComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        { 
            txtFormId.Value = e.Value; 
        }


        private void LoadWorkflowSpaces()
        {
            this.WorkflowSpaceListComboBox.Items.Clear();

            this.WorkflowSpaceListComboBox.DataSource = WorkflowElementHelper.DefinitionService.WorkflowSpaces;
            this.WorkflowSpaceListComboBox.DataBind();
        }

		#endregion		
	}
}
