/*
 * First step of configuring a SPComboField's row source: choosing a stored procedure and setting
 * its parameter values. Page_Load reads workflow, activity, form and field ids from the query
 * string. On the first request it lists the available procedures and builds a parameter grid for
 * the procedure named by SPName. The XML parameter list from CommandBuilder both fills the hidden
 * hParameters field and, through doc, prefills each row's value. Each grid row and ExprButton get
 * a script that opens the expression wizard. btnNext_Click rebuilds the field's data source from
 * the selected procedure and the XML posted back in hParameters, submits it, and redirects to
 * SPComboFields.aspx.
 */
#region

using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Expressions;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Studio.BasePages;
using Activity = SelleZo.Sequence.Activity;
using SqExpression = SelleZo.Sequence.Expressions.SqExpression;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Security;

#endregion

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.Controls
{
	public class SPComboRowSource : FormActivityPage
	{
		private Guid fieldId;

		/// <summary>
		/// Parameter XML loaded in FillParametersGrid just before the grid is bound;
		/// dgParameters_ItemDataBound reads it for each row, so it is only filled during that
		/// first-request binding.
		/// </summary>
		protected XmlDocument doc;
		protected HtmlForm Form1;
		protected ListBox lstStoredProcedures;
		protected HtmlGenericControl divScroll;
		protected DataGrid dgParameters;
		protected Button btnNext;
		/// <summary>
		/// Carries the parameter XML to the client; btnNext_Click parses the posted value,
		/// expecting Parameter elements with Name, Type, Size and Value children under Parameters.
		/// </summary>
		protected HtmlInputHidden hParameters;
		protected HtmlInputButton ExprButton;

		protected void Page_Load(object sender, EventArgs e)
		{
			// Each id must be present and well formed in the query string, or the Guid constructor
			// throws.
			this.WorkflowId = new Guid(this.Request["workflowId"]);
			this.ActivityId = new Guid(this.Request["activityId"]);
			this.FormId = new Guid(this.Request["formId"]);
			this.fieldId = new Guid(this.Request["fieldId"]);

			if (!this.IsPostBack)
			{
				this.FillSPList();
				this.FillParametersGrid(this.Request["SPName"]);
			}

			btnNext.Attributes["onclick"] = "return btnNext_click()";
			lstStoredProcedures.Attributes["onchange"] = "lstStoredProcedures_onchange()";

			SetJavascriptParameters();
		}

		/// <summary>
		/// Runs on every request, wiring ExprButton to open the expression wizard in Object format
		/// with the HTML form input provider, returning its result to the client control ExprSource
		/// through the callback expressionCallback. Activity.Parent is cast to Workflow, so the
		/// activity must sit directly under a workflow.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			WorkflowExpressionWizardOptions options = new WorkflowExpressionWizardOptions(this, (Workflow)this.Activity.Parent, this.Activity, this.Activity.Form);

			options.PageTitle = "Source Stored Procedure Setting";
			options.WizardTitle = "Source Stored Procedure Parameter Expression";
			options.ClientValueControl = "ExprSource";
			options.ExpressionFormat = SqExpressionFormat.Object;
			options.InputProvider = typeof(HtmlFormInputRuntimeExpressionInputProvider).AssemblyQualifiedName;
			options.ClientCallback = "expressionCallback";

			ExprButton.Attributes["onclick"] = Page.ClientScript.GetShowModalDialogReference(options);
			this.Page.RegisterControlOnClient(this.ExprButton);
		}

		/// <summary>
		/// InitializeComponent attaches dgParameters_ItemDataBound here, before any data binding in
		/// Page_Load, so every row goes through that handler.
		/// </summary>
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
			this.dgParameters.ItemDataBound += new DataGridItemEventHandler(dgParameters_ItemDataBound);
		}

		/// <summary>
		/// Binds the procedure list from the spDev_GetSourceStoredProcedures reader, with id as
		/// value and name as text, and preselects SPName from the query string; a name not in the
		/// list is ignored by the empty catch. The reader is closed in finally whether or not
		/// binding succeeds.
		/// </summary>
		private void FillSPList()
		{
			SqlDataReader reader = null;
			try
			{
				reader = Util.GetDataReader("spDev_GetSourceStoredProcedures");

				lstStoredProcedures.DataValueField = "id";
				lstStoredProcedures.DataTextField = "name";

				lstStoredProcedures.DataSource = reader;

				lstStoredProcedures.DataBind();

				string selectedSP = this.Request["SPName"];
				if (selectedSP != null && selectedSP.Length > 0)
				{
					try
					{
						lstStoredProcedures.SelectedValue = selectedSP;
					}
					catch
					{}
				}
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "Modules/Workflow/Wizard/FormEditor/Controls/SPComboRowSource.aspx", "FillSPList");
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}

		/// <summary>
		/// With a procedure name, CommandBuilder builds the command and its parameter XML for the
		/// field, and any validation message is passed to client script. Without a name, an empty
		/// Parameters document and a command with no parameters give an empty grid.
		/// </summary>
		private void FillParametersGrid(string SPName)
		{
			SqlCommand command = null;
			string parameters = null;
			SPComboField dbField = (SPComboField)this.FormObj.GetField(this.fieldId);

			try
			{
				if (SPName != null && SPName.Length > 0)
				{
					command = CommandBuilder.BuildCommand(SPName, dbField, out parameters);
					string errorMessage = CommandBuilder.ValidateStoredProcedure(command);

					this.ErrorMessageScript(errorMessage);

					// The paging and search parameters are dropped from the grid because
					// btnNext_Click adds them itself with fixed types and sizes.
					if (command.Parameters.Contains("@pageSize")) command.Parameters.RemoveAt("@pageSize");
					if (command.Parameters.Contains("@pageNum")) command.Parameters.RemoveAt("@pageNum");
					if (command.Parameters.Contains("@searchValue")) command.Parameters.RemoveAt("@searchValue");
					if (command.Parameters.Contains("@fieldValue")) command.Parameters.RemoveAt("@fieldValue");

					this.hParameters.Value = parameters;
				}
				else
				{
					parameters = "<Parameters></Parameters>";
					this.hParameters.Value = parameters;
					command = new SqlCommand("");
				}

				// doc has to be loaded before DataBind, because each row's ItemDataBound looks up
				// its value in it.
				this.doc = new XmlDocument();

				using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(parameters)))
				{
					doc.Load(reader);
				}

				this.dgParameters.DataSource = command.Parameters;
				this.dgParameters.DataBind();
			}
			catch (Exception ex)
			{
				// On any failure the grid is bound to an empty parameter collection so the page
				// still renders, and the error is logged.
				command = new SqlCommand("");
				dgParameters.DataSource = command.Parameters;
				this.dgParameters.DataBind();
				Util.LogError(ex, "Modules/Workflow/Wizard/FormEditor/Controls/SPComboRowSource.aspx", "FillParametersGrid");
			}
		}

		private void dgParameters_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			// Only data rows are filled; header, footer and other item types fall through
			// untouched.
			switch (e.Item.ItemType)
			{
				case ListItemType.Item:
				case ListItemType.AlternatingItem:

					SqlParameter parameter = (SqlParameter)e.Item.DataItem;

					Label lblName = (Label)e.Item.FindControl("lblName");
					Label lblType = (Label)e.Item.FindControl("lblType");
					Label lblSize = (Label)e.Item.FindControl("lblSize");
					TextBox txtValue = (TextBox)e.Item.FindControl("txtValue");
					HtmlInputButton btn = (HtmlInputButton)e.Item.FindControl("btn3Dots");

					lblName.Text = parameter.ParameterName;
					lblName.ToolTip = parameter.ParameterName;
					// Labels show the parameter's name, its DbType in lower case and its size.
					lblType.Text = parameter.DbType.ToString().ToLower();
					lblType.ToolTip = parameter.DbType.ToString().ToLower();
					lblSize.Text = parameter.Size.ToString();
					lblSize.ToolTip = parameter.Size.ToString();
					lblSize.ToolTip = parameter.Size.ToString();

					// Finds the parameter's Value by name without regard to case: translate lowers
					// Name for A to Z and the parameter name is lowered in C#, so @CustomerId
					// matches a Name of @customerid.
					XmlNode node = doc.SelectSingleNode(String.Format("//Parameters/Parameter[translate(Name/text(),'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz') = \"{0}\"]/Value", parameter.ParameterName.ToLower()));

					// With no matching Parameter element the value starts empty.
					if (node == null)
					{
						txtValue.Text = String.Empty;
						txtValue.ToolTip = string.Empty;
					}
					else
					{
						txtValue.Text = node.InnerText;
						txtValue.ToolTip = node.InnerText;
					}

					// Each row's button opens the expression wizard aimed at that row's value text
					// box by client id, with no client callback, unlike ExprButton.
					WorkflowExpressionWizardOptions options = new WorkflowExpressionWizardOptions(this, (Workflow)this.Activity.Parent, this.Activity, this.Activity.Form);

					options.PageTitle = "Source Stored Procedure Setting";
					options.WizardTitle = "Source Stored Procedure Parameter Expression";
					options.ClientValueControl = txtValue.ClientID;
					options.ExpressionFormat = SqExpressionFormat.Object;
					options.InputProvider = typeof(HtmlFormInputRuntimeExpressionInputProvider).AssemblyQualifiedName;

					btn.Attributes["onclick"] = Page.ClientScript.GetShowModalDialogReference(options);

					break;
			}
		}

		/// <summary>
		/// Exposes the four ids to client script under the key "variables"; Guid.ToString gives
		/// only hex digits and hyphens, so the values contain no quote characters.
		/// </summary>
		private void SetJavascriptParameters()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
			sb.AppendFormat("var workflowId = \"{0}\";\n\t", this.WorkflowId);
			sb.AppendFormat("var activityId = \"{0}\";\n\t", this.ActivityId);
			sb.AppendFormat("var formId = \"{0}\";\n\t", this.FormId);
			sb.AppendFormat("var fieldId = \"{0}\";\n", this.fieldId);
			sb.Append("//-->\n</script>\n");

			this.ClientScript.RegisterClientScriptBlock(typeof(System.Web.UI.Page), "variables", sb.ToString());
		}

		protected void btnNext_Click(object sender, EventArgs e)
		{
			SPComboField dbField = (SPComboField)this.FormObj.GetField(this.fieldId);

			WorkflowEditContext editContext = null;
			try
			{
				editContext = this.DesignService.RequestEditContext(dbField);
				SPComboField efield = (SPComboField)editContext.RootWorkflowElement;

				// The field's DataSource is cast with as and used directly, so it must be a
				// DbDataSourceDefinition; CommandText becomes the selected list value, the id
				// column bound in FillSPList.
				DbDataSourceDefinition dataSource = efield.DataSource as DbDataSourceDefinition;
				dataSource.CommandText = this.lstStoredProcedures.SelectedValue;

				// Parameters are rebuilt from scratch: first the four paging and search
				// parameters, with size 255 for the two strings, then one per Parameter element in
				// hParameters.
				dataSource.Parameters.Clear();

				DbDataSourceParameter pageSize = new DbDataSourceParameter("@pageSize", DbType.Int32);
				DbDataSourceParameter pageNum = new DbDataSourceParameter("@pageNum", DbType.Int32);
				DbDataSourceParameter searchValue = new DbDataSourceParameter("@searchValue", DbType.String);
				DbDataSourceParameter fieldValue = new DbDataSourceParameter("@fieldValue", DbType.String);
				searchValue.Size = 255;
				fieldValue.Size = 255;

				// Each of the four gets the text "DBNull.Value" as its value, not the DBNull
				// object.
				pageSize.Value = "DBNull.Value";
				pageNum.Value = "DBNull.Value";
				fieldValue.Value = "DBNull.Value";
				searchValue.Value = "DBNull.Value";

				dataSource.Parameters.Add(pageSize);
				dataSource.Parameters.Add(pageNum);
				dataSource.Parameters.Add(searchValue);
				dataSource.Parameters.Add(fieldValue);

				XmlDocument parameters = new XmlDocument();

				using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(this.hParameters.Value)))
				{
					parameters.Load(reader);
				}

				XmlNodeList nodes = parameters.SelectNodes("//Parameters/Parameter");

				foreach (XmlNode node in nodes)
				{
					DbDataSourceParameter param = new DbDataSourceParameter();

					param.ParameterName = node.SelectSingleNode("./Name").InnerText;
					// Type is parsed into DbType ignoring case, so "int32" matches Int32; an
					// unknown type name throws and nothing is submitted.
					param.DbType = (DbType)Enum.Parse(typeof(DbType), node.SelectSingleNode("./Type").InnerText, true);
					param.Size = Util.NVL(node.SelectSingleNode("./Size").InnerText, -1);
					// The value text is wrapped as an object expression, matching the Object
					// format the wizard produces.
					param.Value = SqExpression.Object(node.SelectSingleNode("./Value").InnerText);

					dataSource.Parameters.Add(param);
				}

				editContext.Validate();
				editContext.SubmitChanges();

				// Passing false keeps Redirect from ending the response inside the try block,
				// which would otherwise raise ThreadAbortException into the catch; the next step
				// receives field, procedure, form and activity ids.
				Response.Redirect(String.Format("SPComboFields.aspx?fieldId={0}&SPName={1}&formId={2}&activityId={3}", this.fieldId, this.lstStoredProcedures.SelectedValue, this.FormId, ActivityId), false);
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "Modules/Workflow/Wizard/FormEditor/Controls/SPComboRowSource.aspx", "btnNext_Click");
			}
			finally
			{
				// The edit context is released in finally whether the save succeeded or failed.
				if (editContext != null)
					editContext.Dispose();
			}
		}

		/// <summary>
		/// Passes a validation message to client script as NotValidSPMessage, encoded for a
		/// JavaScript string; as a startup script it runs after the page's elements exist.
		/// </summary>
		private void ErrorMessageScript(string Message)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
			sb.AppendFormat("NotValidSPMessage = \"{0}\";\n", AntiXss.JavaScriptEncode(Message.Replace("\r", "\\r").Replace("\n", "\\n"), false));
			sb.Append("//-->\n</script>\n");

			this.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "NotValidSPMessage", sb.ToString());
		}
	}
}
