/*
 * Renders a form for adding one input-validation record (field name, regular expression,
 * validation message and culture) and saves it through a stored procedure. Page_Load checks the
 * session, fills captions and the language list on the first request only, sets text direction and
 * writes JavaScript variables for the client script. GetPageData reads two result sets from one
 * procedure call: captions by row position, then cultures for the drop-down. btnAdd_Click sends
 * the four values to the insert procedure and redirects to the query data view, or registers an
 * alert through GenerateErrorMessage. The base page's Permission decides whether data loads and
 * whether the add and reset buttons show.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Studio.Tables
{
	public class AddInputValidation: SelleZo.Sequence.Design.Web.UI.Tables.EntityQueryPage
	{	
		/// <summary>
		/// Set from CurrentUser on every load and read only for the text-direction check.
		/// </summary>
		private AuthenticatedUser sequenceAuthenticated;
		protected System.Web.UI.HtmlControls.HtmlGenericControl body;
		protected System.Web.UI.HtmlControls.HtmlForm AddForm;
		protected System.Web.UI.WebControls.Label lblTableName;
		protected System.Web.UI.WebControls.Label lblFieldName;
		protected System.Web.UI.WebControls.Label lblReq1;
		protected System.Web.UI.WebControls.TextBox txtFieldName;
		protected System.Web.UI.WebControls.Label lblValidationMessage;
		protected System.Web.UI.WebControls.Label lblReq2;
		protected System.Web.UI.WebControls.TextBox txtValidationMessage;
		protected System.Web.UI.WebControls.Label lblRegularExpression;
		protected System.Web.UI.WebControls.Label lblReq3;
		protected System.Web.UI.WebControls.TextBox txtRegularExpression;
		protected System.Web.UI.WebControls.Label lblLanguage;
		protected System.Web.UI.WebControls.Label lblReq4;
		protected System.Web.UI.WebControls.DropDownList cmbLanguage;
		protected System.Web.UI.WebControls.Button btnAdd;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnCancel;
		protected System.Web.UI.HtmlControls.HtmlInputReset btnReset;
	
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Session validation runs before CurrentUser is read below.
			ValidateSession();

			sequenceAuthenticated = this.CurrentUser;
			// If btnAdd_onclick returns false, the browser cancels the submit and btnAdd_Click
			// never runs.
			this.btnAdd.Attributes["onclick"] = "return btnAdd_onclick()";

			// On postback the controls restore captions, list items and entered values from view
			// state, so the database is read only once.
			if(!IsPostBack)
			{
				GetPageData();
			}

			// Only the right-to-left case is set; otherwise the body keeps the direction from its
			// markup.
			if(!sequenceAuthenticated.CurrentUserInfo.Ltr)
				body.Attributes["dir"] = "rtl";

			// generate javascript variables
			StringBuilder sb = new StringBuilder();
			// Response.Write in Page_Load puts this block ahead of the page's rendered markup.
			sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
			sb.AppendFormat("var tableId = \"{0}\";\n\t", SelleZo.Sequence.Web.Security.AntiXss.JavaScriptEncode(TableId.ToString(), false));
			sb.AppendFormat("var approveDeleteQuestion = \"{0}\";\n\t", RsAlerts.ApproveDeleteQuestion);
			sb.AppendFormat("var fieldNameEmpty = \"{0}\";\n\t", RsAlerts.FieldNameEmpty);
			sb.AppendFormat("var languageEmpty = \"{0}\";\n\t", RsAlerts.LanguageEmpty);
			sb.AppendFormat("var validationMessageEmpty = \"{0}\";\n\t", RsAlerts.ValidationMessageEmpty);
			sb.AppendFormat("var regularExpressionEmpty = \"{0}\";\n", RsAlerts.RegularExpressionEmpty);
			sb.AppendFormat("var queryPath = \"{0}\";\n", SelleZo.Sequence.Web.Security.AntiXss.JavaScriptEncode(QueryPath, false));
			sb.Append("//-->\n</script>\n");
			Response.Write(sb.ToString());
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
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
		#endregion
		
		private void GetPageData()
		{
			lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.AddRecordTo, RsTableNames.InputValidations);
			btnAdd.Text		  = RsButtons.Add;
			btnReset.Value	  = RsButtons.Reset;
			btnCancel.Value   = RsButtons.Cancel;

			SqlDataReader dtrReader = null;

			// Holds the UI culture name, such as "en-US", which fits the ten-character limit.
			SqlParameter ParamCulture = new SqlParameter("@Culture", SqlDbType.NVarChar, 10);
			ParamCulture.Value = SelleZo.Sequence.Globalization.GlobalizationInfo.Current.UICulture.Name;
			// True marks the add form; UpdateInputValidation calls the same procedure with false.
			SqlParameter IsAdd = new SqlParameter("@IsAdd", SqlDbType.Bit, 1);
			IsAdd.Value = true;
			// With no permission, neither captions nor languages load, and the labels keep their
			// markup text.
			if (this.Permission != TablePermissionAccess.None)
			{
				try
				{
					dtrReader = Util.GetDataReader("spAdmin_GetInputValidationTableText", new SqlParameter[]{ParamCulture, IsAdd});
					// Rows map to labels by position: 0 field name, 1 validation message, 2
					// regular expression, 3 language. Extra rows are ignored, and missing rows
					// leave labels unchanged.
					int i = 0;
					while(dtrReader.Read())
					{
						switch(i) 
						{
							case (0):
								lblFieldName.Text		= dtrReader["fldFieldAlias"].ToString();
								break;
							case (1):
								lblValidationMessage.Text	= dtrReader["fldFieldAlias"].ToString();
								break;
							case (2):
								lblRegularExpression.Text	= dtrReader["fldFieldAlias"].ToString();
								break;
							case (3):
								lblLanguage.Text	= dtrReader["fldFieldAlias"].ToString();
								break;
						}
						i++;
					}
					
					// The second result set holds the cultures: fldCulture is the item value and
					// fldName the shown text.
					if(dtrReader.NextResult())
					{
						cmbLanguage.DataSource		= dtrReader;
						cmbLanguage.DataValueField	= "fldCulture";
						cmbLanguage.DataTextField	= "fldName";
						cmbLanguage.DataBind();
						
						// The blank item goes in after binding, so it is first and selected by
						// default. If it is left selected, btnAdd_Click sends "0" as the culture.
						ListItem li = new ListItem(String.Empty, "0");
						cmbLanguage.Items.Insert(0, li);
					}
				}
				catch (Exception ex) 
				{
					// Failures are only logged; the page still renders, with whatever was loaded
					// before the error.
					Util.LogError(ex, "AddInputValidation.aspx", "GetPageData");
				}
				finally 
				{
					if(dtrReader != null)
					{
						dtrReader.Close();
					}
				}
			}
			
			// Any level below Write hides add and reset, leaving only cancel.
			if(this.Permission != TablePermissionAccess.Write)
			{
				this.btnAdd.Visible = this.btnReset.Visible = false;
			}
				
		}
				
		protected void btnAdd_Click(object sender, EventArgs e)
		{
			// Limits are 500, 500, 4000 and 10 characters, in parameter order.
			SqlParameter[] Params = new SqlParameter[4];
			Params[0] = new SqlParameter("@FieldName", SqlDbType.NVarChar, 500);
			Params[1] = new SqlParameter("@RegularExpression", SqlDbType.NVarChar, 500);
			Params[2] = new SqlParameter("@ValidationMessage", SqlDbType.NVarChar, 4000);
			Params[3] = new SqlParameter("@Culture", SqlDbType.NVarChar, 10);


			Params[0].Value = txtFieldName.Text;
			Params[1].Value = txtRegularExpression.Text;
			Params[2].Value = txtValidationMessage.Text;
			Params[3].Value = cmbLanguage.SelectedValue;

			try 
			{							
				Util.GetDataNonQuery("spAdmin_AddInputValidation", Params);
				// Passing false skips Response.End, so no ThreadAbortException reaches the catch
				// below.
				Response.Redirect("QueryDataView.aspx?queryPath=" + SelleZo.Sequence.Web.Security.AntiXss.UrlEncode(QueryPath), false);		
			}
			catch (Exception ex)
			{
				// Any error whose message contains "UNIQUE", in any case, shows the already-exists
				// alert. Every other error shows the generic save failure. Neither is logged.
				if (ex.Message.IndexOf("UNIQUE", StringComparison.InvariantCultureIgnoreCase) != -1)
				{
					GenerateErrorMessage(RsAlerts.RecordAlreadyExistsInTable);
				}
				else
				{
					GenerateErrorMessage(RsAlerts.FailedSaveDataToTable);
				}
			}
		}

		/// <summary>
		/// Registered under the key "Failed to Add"; a second registration with that key in the
		/// same request is ignored.
		/// </summary>
		private void GenerateErrorMessage(string Message)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
			// Encoding keeps quotes or line breaks in the message from ending the string literal.
			sb.AppendFormat("alert(\"{0}\");\n", SelleZo.Sequence.Web.Security.AntiXss.JavaScriptEncode(Message));
			sb.Append("//-->\n</script>\n");
			this.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "Failed to Add", sb.ToString());
		}
	}
}
