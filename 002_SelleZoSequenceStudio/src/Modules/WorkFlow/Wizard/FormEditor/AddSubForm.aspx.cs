/*
 * Lets the designer bind a subform field to another form activity of the same workflow. On the
 * first request the drop-down lists every FormActivity except the current one, sorted by name, or
 * hides the choice when there is none. On add, the field in the edited form gets iframe markup,
 * data and form resolvers that point at the chosen activity, and a load handler added to the
 * form's client code. The change is validated and submitted, and FinishJob is then called in the
 * browser with the field's re-rendered design HTML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Studio.BasePages;
 
namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	public partial class AddSubForm : FormActivityPage
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
				GetSubForm();
		}

		private void GetSubForm()
		{
			ActivityId = new Guid(Request.QueryString["activityId"]);

			// Excluding ActivityId keeps a form from being offered as its own subform.
			IEnumerable<FormActivity> formActivities = Workflow.Activities
				.Where(activity => activity.Id != ActivityId)
				.OfType<FormActivity>();

			if (formActivities.Count() > 0)
			{
				formActivities = formActivities.OrderBy(activity => activity.Name);

				foreach (FormActivity formActivity in formActivities)
				{
					ListItem item = new ListItem(formActivity.Name, formActivity.Id.ToString());
					FormsName.Items.Add(item);
				}
			}
			else
			{
				NoSubTd.Style.Add("display", "block");
				Select.Style.Add("display", "none");
				btnAdd.Enabled = false;
				FormsName.Visible = false;
				subFormTd.Visible = false;
			}
		}

		protected void btnAdd_Click(object sender, System.EventArgs e)
		{
			Guid fieldId = new Guid(Request.QueryString["fieldId"]);
			FormId = new Guid(Request.QueryString["formId"]);
			Guid subActivityId = new Guid(FormsName.SelectedValue);

			FormActivity subActivity = (FormActivity) Workflow.GetActivity(subActivityId);
			Form subForm = subActivity.Form;
			bool isLtr = !GlobalizationInfo.Current.UICulture.TextInfo.IsRightToLeft;

			using (WorkflowEditContext context = this.DesignService.RequestEditContext(FormObj))
			{
				Form form = (Form)context.RootWorkflowElement;
				SubformField field = (SubformField) form.GetField(fieldId);
				string fieldText = field.Text;
				int zIndex = field.Style.ZIndex;
				string itemsIndex;

				// itemsIndex is cut from the field's current text and reused both in the iframe
				// name and in the OpenSubForms call, so the two refer to the same Items name; for
				// example, with Ltr a text of Items3 gives 3. Otherwise the first 22 and the last
				// 4 characters are dropped.
				if (CurrentUser.CurrentUserInfo.Ltr)
				{
					itemsIndex = fieldText.Substring(5);
				}
				else
				{
					itemsIndex = fieldText.Substring(22, fieldText.Length - 26);
				}

				StringBuilder html = new StringBuilder();
				// formType is 2 only when the sub-activity has a form and that form is multiple; a
				// null form gives 1.
				html.AppendFormat("<iframe src=\"about:blank\" activityId=\"{0}\" formType=\"{1}\" tabindex=\"{2}\"",
					subActivityId, (subForm != null && subForm.IsMultiple) ? 2 : 1, field.TabOrder);
				html.AppendFormat(" id=\"{0}\" border=\"0\" name=\"Items{1}\" frameBorder=\"0\" width=\"100%\" height=\"95%\" scrolling=\"no\"></iframe>",
					field.Name, itemsIndex);

				field.DataSourceResolver = new ActivityDataSourceResolver(subActivityId);
				field.FormResolver = new ActivityFormResolver(subActivityId);
				field.Text = html.ToString();

				// Block scripts and startup scripts are kept in separate registries, so this
				// "finish" key does not clash with the startup script registered below.
				this.ClientScript.RegisterClientScriptBlock(typeof(System.Web.UI.Page), "finish",
					"<script type=\"text/javascript\">\n<!--\n\tvar NewOrder=" + zIndex + ";\n\tFinishJob();\n//-->\n</script>\n");

				html = new StringBuilder();
				html.Append("\n\n<script type=\"text/javascript\">\n<!--\n\t");
				html.AppendFormat("addLoadEventHandler(function(e){0} OpenSubForms(\"{1}\",\"Items{2}\"); {3})",
					"{", subActivity.Name, itemsIndex, "}");
				html.Append("\n//-->\n</script>\n");

				form.ClientCode += html.ToString();

				context.Validate();
				context.SubmitChanges();

				string fieldHtmlText = field.DisplayFieldDesignMode(form.IsMultiple, isLtr);

				fieldHtmlText = fieldHtmlText.Replace("\r\n", "").Replace("\"", "\\\"");

				this.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "finish",
					string.Format("<script type=\"text/javascript\">\n<!--\n\tFinishJob(\"{0}\", \"{1}\");\n//-->\n</script>\n",
					field.Name, fieldHtmlText));
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
		}
		#endregion
	}
}
