/*
 * Serves one page both for adding an indicator (name and description) and for editing one. With no
 * ID in the request the add buttons show; with an ID the update buttons show and the record is
 * loaded. Page_Load picks the mode and fills the page only on the first request, sets text
 * direction and writes JavaScript variables for the client script. GetPageData reads captions by
 * row position and, for an ID, parses it as a Guid and loads that record. The add, update and
 * delete handlers each call one stored procedure and on success return through RedirectBack. On
 * failure they register an alert through GenerateErrorMessage and log the error.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Studio.Resources;

using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Studio.Tables
{
	public class UpdateIndicators : SelleZo.Sequence.Design.Web.UI.Tables.EntityQueryPage
	{
		protected System.Web.UI.HtmlControls.HtmlGenericControl body;
		protected System.Web.UI.WebControls.Label lblTableName;
		protected System.Web.UI.WebControls.Label lblName;
		protected System.Web.UI.WebControls.Label lblReq1;
		protected System.Web.UI.WebControls.TextBox txtName;
		protected System.Web.UI.WebControls.Label lblDescription;
		protected System.Web.UI.WebControls.TextBox txtDescription;
		protected System.Web.UI.HtmlControls.HtmlTable tblAddButtons;
		protected System.Web.UI.WebControls.Button btnAdd;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnCancel;
		protected System.Web.UI.HtmlControls.HtmlInputReset btnReset;
		protected System.Web.UI.HtmlControls.HtmlTable tblUpdateButtons;
		protected System.Web.UI.WebControls.Button btnUpdate;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnClose;
		protected System.Web.UI.HtmlControls.HtmlInputReset btnResetU;

	
		protected void Page_Load(object sender, EventArgs e)
		{
			if(!IsPostBack)
			{
				// Any ID value, even an empty one, selects update mode; only a missing ID selects
				// add mode. Exactly one button table is visible.
				tblAddButtons.Visible = (Request["ID"] == null);
				tblUpdateButtons.Visible = !tblAddButtons.Visible;
				
				GetPageData();
			}

			// Both directions are set explicitly here, so the markup's own direction is always
			// overridden.
			if(this.CurrentUser.CurrentUserInfo.Ltr)
				body.Attributes["dir"] = "ltr";
			else
				body.Attributes["dir"] = "rtl";
	
			// Both buttons share one client function; a false return cancels the postback.
			btnAdd.Attributes["onclick"] = "return btnUpdate_onclick()";
			btnUpdate.Attributes["onclick"] = "return btnUpdate_onclick()";

			// generate javascript variables
			StringBuilder sb = new StringBuilder();
			sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
			sb.AppendFormat("var tableId = \"{0}\";\n\t", SelleZo.Sequence.Web.Security.AntiXss.JavaScriptEncode(TableId.ToString(), false));
			sb.AppendFormat("var culture = \"{0}\";\n\t", SelleZo.Sequence.Globalization.GlobalizationInfo.Current.UICulture.Name);
			sb.AppendFormat("var txtNameEmpty = \"{0}\";\n", RsAlerts.NameEmpty);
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
			// The caption reads "AddRecordTo: Indicators" or "UpdateTable: Indicators" from
			// resources.
			if (Request["ID"] == null)
			{
				lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.AddRecordTo, RsTableNames.Indicators);
			}
			else
			{
				lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.Indicators);
			}

			// Both button sets get texts in either mode; the hidden table's buttons are not
			// rendered.
			btnAdd.Text			= RsButtons.Add;
			btnReset.Value		= RsButtons.Reset;
			btnCancel.Value		= RsButtons.Cancel;

			btnUpdate.Text		= RsButtons.Update;
			btnResetU.Value		= RsButtons.Reset;
			btnClose.Value		= RsButtons.Close;

			// With no permission, captions and the record stay unloaded.
			if(this.Permission != TablePermissionAccess.None)
			{
				SqlDataReader dtrReader = null;

				SqlParameter CultureParam = new SqlParameter("@Culture", SqlDbType.NVarChar, 10);
				CultureParam.Value = SelleZo.Sequence.Globalization.GlobalizationInfo.Current.UICulture.Name;

				try
				{
					dtrReader = Util.GetDataReader("spAdmin_GetIndicatorsText", new SqlParameter[]{CultureParam});
					// Row 0 becomes the name caption and row 1 the description caption; further
					// rows are ignored.
					int i = 0;
					while(dtrReader.Read())
					{
						switch(i) 
						{
							case 0:
								lblName.Text		= dtrReader["fldFieldAlias"].ToString();
								break;
							case 1:
								lblDescription.Text	= dtrReader["fldFieldAlias"].ToString();
								break;
						}
						i++;
					}
					// The first reader is closed before the variable is reused; the finally block
					// closes only the second one.
					dtrReader.Close();

					if(Request["ID"] != null)
					{
						Guid guidId = Guid.Empty;
						// An unparsable ID throws into the catch, which alerts
						// FailedGetDataFromTable and logs, leaving the text boxes empty.
						if(!GuidUtil.TryParse(Request["ID"], out guidId))
						{
							throw new Exception();
						}
						SqlParameter IDParam = new SqlParameter("@id", SqlDbType.UniqueIdentifier);
						IDParam.Value = guidId;
						dtrReader = Util.GetDataReader("spAdmin_GetIndicator", new SqlParameter[]{IDParam});
						// Only the first row is used; if no row comes back, the boxes stay empty.
						if(dtrReader.Read())
						{
							// Util.NVL is given string.Empty as the fallback for each column.
							txtName.Text		= Util.NVL(dtrReader["fldName"], string.Empty);
							txtDescription.Text = Util.NVL(dtrReader["fldDescription"], string.Empty);
						}
					}
				}
				catch (Exception ex)
				{
					GenerateErrorMessage(RsAlerts.FailedGetDataFromTable);
					Util.LogError (ex, "Table/UpdateIndicators.aspx", "GetPageData");
				}
				finally 
				{
					if(dtrReader != null)
					{
						dtrReader.Close();
					}
				}
			}

			// Without Write, all editing buttons are hidden; cancel and close remain.
			if(this.Permission != TablePermissionAccess.Write)
			{
				btnReset.Visible = btnUpdate.Visible = btnResetU.Visible = btnAdd.Visible = false;
			}
		}

		private void GenerateErrorMessage(string Message)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
			sb.AppendFormat("alert(\"{0}\");\n", SelleZo.Sequence.Web.Security.AntiXss.JavaScriptEncode(Message));
			sb.Append("//-->\n</script>\n");
			this.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "Failed", sb.ToString());
		}
		
		protected void btnAdd_Click(object sender, EventArgs e)
		{
			// Limits are 50 characters for the name and 500 for the description.
			SqlParameter[] Params = new SqlParameter[2];
			Params[0] = new SqlParameter("@name", SqlDbType.NVarChar, 50);
			Params[1] = new SqlParameter("@description", SqlDbType.NVarChar, 500);

			Params[0].Value = txtName.Text;
			Params[1].Value = txtDescription.Text;

			try
			{
				Util.GetDataNonQuery("spAdmin_AddIndicator", Params);
				RedirectBack();
			}
			catch (Exception ex)
			{
				// A message containing "unique", in any case, shows the already-exists alert.
				// Otherwise IndexOf("Indicator") != 0 holds unless the message starts with
				// "Indicator". For example, "Timeout expired" gives -1 and shows the generic
				// failure, while "Indicator in use" gives 0 and is shown verbatim.
				if(ex.Message.IndexOf("unique", StringComparison.InvariantCultureIgnoreCase) != -1)
					GenerateErrorMessage(RsAlerts.RecordAlreadyExistsInTable);
				else if (ex.Message.IndexOf("Indicator") != 0)
					GenerateErrorMessage(RsAlerts.FailedSaveDataToTable);
				else
					GenerateErrorMessage(ex.Message);

				// Logged in all three branches.
				Util.LogError(ex, "Table/UpdateIndicators.aspx", "btnAdd_Click");
			}
		}

		protected void btnUpdate_Click(object sender, EventArgs e)
		{
			// The ID is parsed again from the request on each postback; nothing from the first
			// load is kept.
			Guid guidId = Guid.Empty;
			try
			{
				// A failed parse alerts FailedSaveDataToTable and returns before any database
				// call.
				if(!GuidUtil.TryParse(Request["ID"], out guidId))
				{
					throw new Exception();
				}
			}
			catch (Exception ex)
			{
				GenerateErrorMessage(RsAlerts.FailedSaveDataToTable);
				Util.LogError(ex, "Table/UpdateIndicators.aspx", "btnUpdate_Click");
				return;
			}

			

			SqlParameter[] Params = new SqlParameter[3];
			Params[0] = new SqlParameter("@Name", SqlDbType.NVarChar, 50);
			Params[1] = new SqlParameter("@Description", SqlDbType.NVarChar, 500);
			Params[2] = new SqlParameter("@Id", SqlDbType.UniqueIdentifier);


			Params[0].Value = txtName.Text;
			Params[1].Value = txtDescription.Text;
			Params[2].Value = guidId;

			try
			{
				Util.GetDataNonQuery("spAdmin_UpdateIndicator", Params);
				RedirectBack();
			}
			catch (Exception ex)
			{
				// Same rule as in btnAdd_Click, but the prefix is "Report": only messages starting
				// with it are shown as they are.
				if(ex.Message.IndexOf("unique", StringComparison.InvariantCultureIgnoreCase) != -1)
					GenerateErrorMessage(RsAlerts.RecordAlreadyExistsInTable);
				else if (ex.Message.IndexOf("Report") != 0)
					GenerateErrorMessage(RsAlerts.FailedSaveDataToTable);
				else
					GenerateErrorMessage(ex.Message);

				Util.LogError(ex, "Table/UpdateIndicators.aspx", "btnUpdate_Click");
			}
			
		}

		/// <summary>
		/// Same parse-then-call pattern as update; parse and database failures both show
		/// FailedDeleteDataFromTable.
		/// </summary>
		protected void btnDelete_Click(object sender, EventArgs e)
		{
			Guid guidId = Guid.Empty;
			try
			{
				if(!GuidUtil.TryParse(Request["ID"], out guidId))
				{
					throw new Exception();
				}

			}
			catch (Exception ex)
			{
				GenerateErrorMessage(RsAlerts.FailedDeleteDataFromTable);
				Util.LogError(ex, "Table/UpdateIndicators.aspx", "btnDelete_Click");
				return;
			}

			SqlParameter Param = new SqlParameter("@Id", SqlDbType.UniqueIdentifier);
			Param.Value = guidId;

			try
			{
				Util.GetDataNonQuery("spAdmin_DeleteIndicator", new SqlParameter[]{Param});
				RedirectBack();
			}
			catch (Exception ex)
			{
				GenerateErrorMessage(RsAlerts.FailedDeleteDataFromTable);
				Util.LogError(ex, "Table/UpdateIndicators.aspx", "btnDelete_Click");
			}
		}

		private void RedirectBack()
		{			
			// Uses the raw queryPath from the request, URL-encoded. Passing false avoids
			// Response.End, so the callers' catch blocks are not triggered by the redirect.
			Response.Redirect("QueryDataView.aspx?queryPath=" + SelleZo.Sequence.Web.Security.AntiXss.UrlEncode(Request["queryPath"]), false);
		}
	}
}
