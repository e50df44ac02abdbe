/*
 * Edits one existing input-validation record identified by Id in the request. Page_Load fills
 * captions, the language list and the record's values on the first request only, sets
 * right-to-left direction when needed and writes JavaScript variables for the client script.
 * GetPageData calls the caption procedure the add page uses, binds the cultures, then loads the
 * record and selects its culture. btnUpdate_Click sends the Id and the four edited values to the
 * update procedure and redirects to the query data view, or registers an alert through
 * GenerateErrorMessage. Permission decides whether data loads and whether update and reset show.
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
	public class UpdateInputValidation : SelleZo.Sequence.Design.Web.UI.Tables.EntityQueryPage 
	{
		/// <summary>
		/// Set from CurrentUser on every load and read only for the direction check.
		/// </summary>
		private AuthenticatedUser sequenceAuthenticated;

		protected System.Web.UI.HtmlControls.HtmlGenericControl body;
		protected System.Web.UI.HtmlControls.HtmlForm UpdateForm;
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
		protected System.Web.UI.WebControls.Button btnUpdate;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnClose;
		protected System.Web.UI.HtmlControls.HtmlInputReset btnReset;
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			sequenceAuthenticated = this.CurrentUser;
			
			// If btnUpdate_onclick returns false, the browser cancels the submit before
			// btnUpdate_Click.
			btnUpdate.Attributes["onclick"] = "return btnUpdate_onclick()";

			// Later postbacks keep the user's edits from view state instead of reloading the
			// record.
			if(!IsPostBack)
			{
				GetPageData();
			}

			if(!sequenceAuthenticated.CurrentUserInfo.Ltr)
				body.Attributes["dir"] = "rtl";

			// generate javascript variables
			StringBuilder sb = new StringBuilder();
			sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
			sb.AppendFormat("var tableId = \"{0}\";\n\t", TableId.ToString());
			sb.AppendFormat("var culture = \"{0}\";\n\t", SelleZo.Sequence.Globalization.GlobalizationInfo.Current.UICulture.Name);
			sb.AppendFormat("var fieldNameEmpty = \"{0}\";\n\t", RsAlerts.FieldNameEmpty);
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
			lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.InputValidations);
			btnUpdate.Text		= RsButtons.Update;
			btnReset.Value		= RsButtons.Reset;
			btnClose.Value		= RsButtons.Close;

			if(this.Permission != TablePermissionAccess.None)
			{
				SqlDataReader dtrReader = null;

				SqlParameter CultureParam = new SqlParameter("@Culture", SqlDbType.NVarChar, 10);
				CultureParam.Value = SelleZo.Sequence.Globalization.GlobalizationInfo.Current.UICulture.Name;
				SqlParameter IsAdd = new SqlParameter("@IsAdd", SqlDbType.Bit, 1);
				// False marks the update form; AddInputValidation passes true to the same
				// procedure.
				IsAdd.Value = false;
				try
				{
					dtrReader = Util.GetDataReader("spAdmin_GetInputValidationTableText", new SqlParameter[]{CultureParam, IsAdd});
					// Captions map by row position: 0 field name, 1 message, 2 regular expression,
					// 3 language.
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

					if(dtrReader.NextResult())
					{
						cmbLanguage.DataSource		= dtrReader;
						cmbLanguage.DataValueField	= "fldCulture";
						cmbLanguage.DataTextField	= "fldName";
						cmbLanguage.DataBind();

						// The blank item goes first with value "0" and is replaced as the
						// selection when the record's culture is set below.
						ListItem li = new ListItem(String.Empty, "0");
						cmbLanguage.Items.Insert(0, li);
					}
					// Closed before the variable is reused; finally closes only the last reader.
					dtrReader.Close();

					
					SqlParameter IdIdParam = new SqlParameter("@Id", SqlDbType.UniqueIdentifier);
					// Only an empty Id maps to Guid.Empty. A missing Id passes null to the Guid
					// constructor, and non-Guid text fails to parse; both exceptions land in the
					// catch with the FailedGetDataFromTable alert.
					if(Request["Id"] != string.Empty)
						IdIdParam.Value = new Guid(Request["Id"]);
					else
						IdIdParam.Value = Guid.Empty;

					dtrReader = Util.GetDataReader("spAdmin_GetInputValidation", new SqlParameter[]{IdIdParam});
					if(dtrReader.Read())
					{
						txtFieldName.Text			= dtrReader["fldName"].ToString(); 
						txtValidationMessage.Text	= dtrReader["fldMessage"].ToString(); 
						txtRegularExpression.Text	= dtrReader["fldRegex"].ToString();
						// A culture not in the list makes the drop-down throw. The catch then
						// shows the alert, but the text boxes filled above keep their values.
						cmbLanguage.SelectedValue	= dtrReader["fldCulture"].ToString();
					}
				}
				catch (Exception ex)
				{
					GenerateErrorMessage(RsAlerts.FailedGetDataFromTable);
					Util.LogError (ex, "UpdateInputValidation.aspx", "GetPageData");
				}
				finally 
				{
					if(dtrReader != null)
					{
						dtrReader.Close();
					}
				}

			}

			// Without Write, update and reset are hidden, leaving only close.
			if(this.Permission != TablePermissionAccess.Write)
			{
				btnReset.Visible = btnUpdate.Visible = false;
			}
		}
		
		protected void btnUpdate_Click(object sender, EventArgs e)
		{
			// Limits are 500, 500, 4000 and 10 characters after the Guid.
			SqlParameter[] Params = new SqlParameter[5];
			Params[0] = new SqlParameter("@ID", SqlDbType.UniqueIdentifier);
			Params[1] = new SqlParameter("@FieldName", SqlDbType.NVarChar, 500);
			Params[2] = new SqlParameter("@RegularExpression", SqlDbType.NVarChar, 500);
			Params[3] = new SqlParameter("@ValidationMessage", SqlDbType.NVarChar, 4000);
			Params[4] = new SqlParameter("@Culture", SqlDbType.NVarChar, 10);

			// Parsed outside the try, so a missing or malformed Id throws out of the handler
			// instead of producing an alert.
			Params[0].Value = new Guid(Request["Id"]);
			Params[1].Value = txtFieldName.Text;
			Params[2].Value = txtRegularExpression.Text;
			Params[3].Value = txtValidationMessage.Text;
			Params[4].Value = cmbLanguage.SelectedValue;
			
			try 
			{							
				Util.GetDataNonQuery("spAdmin_UpdateInputValidation", Params);
				// Passing false keeps Response.End, and its ThreadAbortException, out of this try.
				Response.Redirect("QueryDataView.aspx?queryPath=" + SelleZo.Sequence.Web.Security.AntiXss.UrlEncode(Request["queryPath"]), false);		
			}
			catch (Exception ex) 
			{
				// A message containing "UNIQUE", in any case, shows the already-exists alert;
				// anything else shows the save failure. Neither is logged.
				if (ex.Message.IndexOf("UNIQUE",StringComparison.InvariantCultureIgnoreCase) != -1)
				{
					GenerateErrorMessage(RsAlerts.RecordAlreadyExistsInTable);
				} 
				else 
				{
					GenerateErrorMessage(RsAlerts.FailedSaveDataToTable);
				}
			}
		}
		
		private void GenerateErrorMessage(string Message)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
			sb.AppendFormat("alert(\"{0}\");\n", Message);
			sb.Append("//-->\n</script>\n");
			// Registered under the key "Failed"; a repeat registration in the same request is
			// ignored.
			this.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "Failed", sb.ToString());
		}
	}
}
