/*
 * Lets a designer pick which result column of a stored procedure a SPComboField shows as its text.
 * Page_Load reads formId and fieldId from the query string and loads the field on every request.
 * On the first request the list box is bound to the columns of the procedure named by SPName,
 * excluding fldId, and the field's current text column is preselected. btnFinish_Click opens an
 * edit context on the field, sets fldId as the value column and the chosen column as the text
 * column, validates and submits, then writes a script that refreshes the opener's FlowBottom frame
 * and closes the dialog.
 */
#region

using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Studio.BasePages;
using Activity = SelleZo.Sequence.Activity;

#endregion

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.Controls
{
	public class SPComboFields : FormActivityPage
	{
		private Guid fieldId;
		private SPComboField spComboField;

		protected HtmlForm Form1;
		protected ListBox lstSPFields;
		protected TextBox txtSelectedField;
		protected Button btnFinish;

		protected void Page_Load(object sender, EventArgs e)
		{
			// FormId is assigned before FormObj is used to look up the field; a missing or
			// malformed id in the query string makes the Guid constructor throw.
			this.FormId = new Guid(this.Request["formId"]);
			this.fieldId = new Guid(this.Request["fieldId"]);
			this.spComboField = (SPComboField)this.FormObj.GetField(this.fieldId);

			// The list is filled only on the first request; on postback its items and selection
			// come back from view state, which is where btnFinish_Click reads the chosen column.
			if (!this.IsPostBack)
			{
				this.FillFieldsList();
			}

			// Client handlers are attached on every request because attributes set here are not
			// kept as part of the list items.
			this.lstSPFields.Attributes["onchange"] = "lstSPFields_onchange()";
			this.btnFinish.Attributes["onclick"] = "return btnFinish_onclick()";
			this.SetJavascriptParameters();
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}

		private void FillFieldsList()
		{
			SqlCommand command = null;

			try
			{
				command = CommandBuilder.BuildCommand(this.Request["SPName"]);
				var schema = CommandBuilder.GetSchemaTable(command);

				if (schema != null)
				{
					DataView view = new DataView(schema);

					// fldId is hidden from the choices because btnFinish_Click always uses it as
					// the value column.
					view.RowFilter = String.Format("ColumnName <> '{0}'", "fldId");

					this.lstSPFields.DataTextField = "ColumnName";
					this.lstSPFields.DataValueField = "ColumnName";

					this.lstSPFields.DataSource = view;
					this.lstSPFields.DataBind();

					// The text box is filled only when the stored text column is still among the
					// procedure's columns other than fldId; otherwise it is cleared.
					if (!String.IsNullOrEmpty(this.spComboField.DataTextField))
					{
						try
						{
							var columns = schema.AsEnumerable().
								Select(r => r.Field<string>("ColumnName")).
								Where(s => s != "fldId");
							this.lstSPFields.SelectedValue = this.spComboField.DataTextField;

							if (columns.Contains(this.spComboField.DataTextField))
								this.txtSelectedField.Text = this.spComboField.DataTextField;
							else
								this.txtSelectedField.Text = String.Empty;
						}
						catch
						{ }
					}
				}
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "Modules/Workflow/Wizard/FormEditor/Controls/SPComboFields.aspx", "FillFieldsList");
			}
		}

		private void SetJavascriptParameters()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
			// BackUrl carries the referring page's address to client script, encoded for use
			// inside a JavaScript string literal.
			sb.AppendFormat("var BackUrl = '{0}';\n", HttpUtility.JavaScriptStringEncode(this.Request.UrlReferrer.AbsoluteUri));
			sb.Append("//-->\n</script>\n");

			this.ClientScript.RegisterClientScriptBlock(typeof(System.Web.UI.Page), "variables", sb.ToString());
		}

		protected void btnFinish_Click(object sender, EventArgs e)
		{
			WorkflowEditContext editContext = null;
			try
			{
				// Changes are made on the edit context's copy of the field, RootWorkflowElement,
				// and only take effect when SubmitChanges succeeds.
				editContext = this.DesignService.RequestEditContext(this.spComboField);
				SPComboField dbField = (SPComboField)editContext.RootWorkflowElement;

				// The value column is fixed to fldId, the same column left out of the list.
				dbField.DataValueField = "fldId";
				dbField.DataTextField = this.lstSPFields.SelectedValue;

				StringBuilder sb = new StringBuilder();

				sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
				sb.Append("top.getOpener(window).parent.frames[\"FlowBottom\"].navigate(top.getOpener(window).parent.frames[\"FlowBottom\"].document.URLUnencoded);\n\t");
				sb.Append("top.closeDialog(window);\n");
				sb.Append("//-->\n</script>\n");

				// Validation runs before submission, so an invalid field throws into the catch and
				// nothing is saved.
				editContext.Validate();
				editContext.SubmitChanges();

				// The close script is written only once the changes are saved, so a failed save
				// leaves the dialog open.
				this.Response.Write(sb.ToString());
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "Modules/Workflow/Wizard/FormEditor/Controls/SPComboFields.aspx", "btnFinish_Click");
			}
			finally
			{
				// The edit context is released in finally whether the save succeeded or failed.
				if (editContext != null)
					editContext.Dispose();
			}
		}
	}
}
