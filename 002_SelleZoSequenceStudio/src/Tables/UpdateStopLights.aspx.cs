/*
 * Add-or-edit page for a stop-light level, which links an indicator to a from/to value range and a
 * colour. Data goes through stored procedures via Util. On the first load, one procedure returns
 * the localized field labels and the indicator list, and another returns the record being edited.
 * The query-string Id chooses between the add and update button sets, and the matching click
 * handler saves through an add or update procedure before redirecting to QueryDataView. Client
 * checks run first, using localized messages the page writes into startup script, and server
 * errors are shown as a script alert and logged.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Services;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Studio.Tables
{
	public class UpdateStopLights : EntityQueryPage
	{
		#region Web Controls

		protected System.Web.UI.HtmlControls.HtmlGenericControl body;
		protected System.Web.UI.ScriptManager scriptManager1;
		protected Label lblTableName;
		protected Label lblIndicator;
		protected Label lblReq1;
		protected DropDownList cmbIndicators;
		protected Label lblFromValue;
		protected Label lblReq2;
		protected TextBox txtFromValue;
		protected Label lblToValue;
		protected Label lblReq3;
		protected TextBox txtToValue;
		protected Label lblColor;
		protected Label lblReq4;
		protected RadColorPicker cpCoclor;
		protected System.Web.UI.HtmlControls.HtmlTable tblAddButtons;
		protected Button btnAdd;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnCancel;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnReset;
		protected System.Web.UI.HtmlControls.HtmlTable tblUpdateButtons;
		protected Button btnUpdate;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnClose;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnResetU;
		#endregion
		
		#region Events Handlers

		/// <summary>
		/// Runs on every request: session check first, then first-request setup, then the
		/// attributes and script that must be emitted on every render.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			ValidateSession();			
			if (!this.IsPostBack)
			{												
				// Request["Id"] searches the query string, form and other collections with a
				// case-insensitive key, so it is the same value later read as Request["ID"]; its
				// absence means add mode.
				tblAddButtons.Visible = (Request["Id"] == null);
				tblUpdateButtons.Visible = !tblAddButtons.Visible;
				// The picker starts with no colour; GetPageData overwrites it when an existing
				// record is loaded.
				cpCoclor.SelectedColor = System.Drawing.Color.Empty;
				GetPageData();
			}
		    body.Attributes["dir"] = base.CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl";

			// The client function's return value decides whether the postback happens, so a false
			// result keeps btnAdd_Click or btnUpdate_Click from running.
			btnAdd.Attributes["onclick"] = "return btnUpdate_onclick()"; 
			btnUpdate.Attributes["onclick"] = "return btnUpdate_onclick()";
			
			StringBuilder sb = new StringBuilder();

			// Globals read by page script: table id, UI culture, the localized alert texts, the
			// JavaScript-encoded query path and the colour picker's client id.
			sb.AppendFormat("var tableId = \"{0}\";\n\t", TableId);
			sb.AppendFormat("var approveDeleteQuestion = \"{0}\";\n\t", Resources.RsAlerts.ApproveDeleteQuestion);
			sb.AppendFormat("var culture = \"{0}\";\n\t", GlobalizationInfo.Current.UICulture.Name);
			sb.AppendFormat("var indicatorEmpty = \"{0}\";\n\t", Resources.RsAlerts.IndicatorEmpty);
			sb.AppendFormat("var fromValueEmpty = \"{0}\";\n\t", Resources.RsAlerts.FromValueEmpty);
			sb.AppendFormat("var fromValueMustBeInteger = \"{0}\";\n\t", Resources.RsAlerts.FromValueMustBeInteger);
			sb.AppendFormat("var toValueEmpty = \"{0}\";\n\t", Resources.RsAlerts.ToValueEmpty);
			sb.AppendFormat("var toValueMustBeInteger = \"{0}\";\n\t", Resources.RsAlerts.ToValueMustBeInteger);
			sb.AppendFormat("var colorEmpty = \"{0}\";\n\t", Resources.RsAlerts.ColorEmpty);
			sb.AppendFormat("var queryPath = \"{0}\";\n", System.Web.HttpUtility.JavaScriptStringEncode(QueryPath));
			sb.AppendFormat("var colorPickerId = \"{0}\";", this.cpCoclor.ClientID);
			
			// Passing true makes ASP.NET add the script tags; the "js" key means the block is
			// registered once per request.
			this.Page.ClientScript.RegisterStartupScript(typeof(Page), "js", sb.ToString(), true);
		}
		#endregion
		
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    

		}
		#endregion

		#region Private methods
		/// <summary>
		/// Sets the title, button texts, the indicator list and, in update mode, the record's
		/// values; called only on the first request.
		/// </summary>
		private void GetPageData()
		{
			if (Request["ID"]==null)
			{
				lblTableName.Text = string.Format("{0}: {1}", Resources.RsFieldLabels.AddRecordTo, Resources.RsTableNames.IndicatorLevels);
			}
			else
			{
				lblTableName.Text = string.Format("{0}: {1}", Resources.RsFieldLabels.UpdateTable, Resources.RsTableNames.IndicatorLevels);
			}
			btnAdd.Text = Resources.RsButtons.Add;
			btnReset.Value = Resources.RsButtons.Reset;
			btnCancel.Value = Resources.RsButtons.Cancel;
			btnUpdate.Text = Resources.RsButtons.Update;
			btnResetU.Value = Resources.RsButtons.Reset;
			btnClose.Value = Resources.RsButtons.Close;

			// With no permission at all, nothing is read from the database, though the title and
			// button texts are still set.
			if (Permission != TablePermissionAccess.None)
			{
				SqlDataReader dr = null;
				SqlParameter pCulture = new SqlParameter("@culture", System.Data.SqlDbType.NVarChar, 10);
				pCulture.Value = GlobalizationInfo.Current.UICulture.Name;
				
				try
				{
					dr = Util.GetDataReader("spAdmin_GetStopLightsText", pCulture);
					// f counts rows of the first result set: rows 0 to 3 become the indicator,
					// from, to and colour labels in that order, extra rows are ignored, and
					// missing rows leave a label's markup text.
					int f=0;
					while (dr.Read())
					{
						switch(f)
						{
							case 0:
								this.lblIndicator.Text=dr["fldFieldAlias"].ToString();
								break;
							case 1:
								this.lblFromValue.Text=dr["fldFieldAlias"].ToString();
								break;
							case 2:
								this.lblToValue.Text=dr["fldFieldAlias"].ToString();
								break;
							case 3:
								this.lblColor.Text=dr["fldFieldAlias"].ToString();
								break;
						}
						f++;
					}						
					// The second result set, if present, fills the indicator list; a blank item
					// carrying Guid.Empty in "D" format is then put first so no indicator is
					// preselected.
					if(dr.NextResult())
					{
						this.cmbIndicators.DataSource = dr;
						this.cmbIndicators.DataBind();
						ListItem item = new ListItem(string.Empty, Guid.Empty.ToString("D"));
						this.cmbIndicators.Items.Insert(0, item);
					}
					// Closed before dr is reused for the second procedure; the finally block
					// closes whichever reader is current.
					dr.Close();

					if (Request["ID"]!=null)
					{
						Guid tableId=Guid.Empty;
										
						// An unparsable Id throws into the catch below, which shows the
						// FailedGetDataFromTable alert and logs the exception.
						if (!GuidUtil.TryParse(Request["ID"], out tableId))
						{
							throw new Exception();
						}

						SqlParameter pPrm = new SqlParameter("@Id", System.Data.SqlDbType.UniqueIdentifier);
						pPrm.Value = tableId;
						dr = Util.GetDataReader("spAdmin_GetStopLight", pPrm);

						if (dr.Read())
						{																				
							// NVL fallbacks: a null indicator selects the blank item, null bounds
							// leave the boxes empty, and a null colour shows as white.
							this.cmbIndicators.SelectedValue=Util.NVL(dr["fldIndicatorId"], Guid.Empty.ToString("D"));
							this.txtFromValue.Text=Util.NVL(dr["fldFromValue"], string.Empty);
							this.txtToValue.Text=Util.NVL(dr["fldToValue"], string.Empty);
							this.cpCoclor.SelectedColor=System.Drawing.ColorTranslator.FromHtml(Util.NVL(dr["fldColor"], "#ffffff"));
						}
					}
				}
				catch(Exception ex)
				{
					GenerateErrorMessage(Resources.RsAlerts.FailedGetDataFromTable);
					Util.LogError(ex, "Table/UpdateStopLights.aspx", "GetPageData");
				}
				finally
				{
					if (dr!=null) dr.Close();
				}
			}
			
			// Without Write, the save and reset buttons of both sets are hidden; Cancel and Close
			// stay.
			if (Permission != TablePermissionAccess.Write)
			{
				this.btnUpdate.Visible = this.btnResetU.Visible = this.btnAdd.Visible = this.btnReset.Visible = false;
			}
		}

		/// <summary>
		/// The message is placed inside a double-quoted alert call, and the script tags are written
		/// here because this overload does not add them. The "Failed" key means only the first
		/// message registered in a request is rendered.
		/// </summary>
		private void GenerateErrorMessage(string Message)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
			sb.AppendFormat("alert(\"{0}\");\n", Message);
			sb.Append("//-->\n</script>\n");
			Page.ClientScript.RegisterStartupScript(typeof(Page), "Failed", sb.ToString());
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Builds four typed parameters from the form and runs the add procedure. The from and to
		/// values go in as raw text to Int parameters, so they are converted when the command
		/// executes, and the colour is stored as the HTML colour string from
		/// ColorTranslator.ToHtml.
		/// </summary>
		protected void btnAdd_Click(object sender, EventArgs e)
		{
			SqlParameter[] p=new SqlParameter[4];
			p[0]=new SqlParameter("@IndicatorId", System.Data.SqlDbType.UniqueIdentifier);
			p[1]=new SqlParameter("@FromValue", System.Data.SqlDbType.Int);
			p[2]=new SqlParameter("@ToValue", System.Data.SqlDbType.Int);
			p[3]=new SqlParameter("@Color", System.Data.SqlDbType.NVarChar, 50);
			// The blank first item of the list yields Guid.Empty here.
			p[0].Value=new Guid(this.cmbIndicators.SelectedValue);
			p[1].Value=this.txtFromValue.Text;
			p[2].Value=this.txtToValue.Text;
			p[3].Value=System.Drawing.ColorTranslator.ToHtml(this.cpCoclor.SelectedColor);			
			
			try
			{
				Util.GetDataNonQuery("spAdmin_AddStopLight", p);
				Response.Redirect("QueryDataView.aspx?queryPath=" + QueryPath, false);
			}
			catch(Exception ex)
			{
				// Only a message that begins with "Indicator" is shown as it is; any other failure
				// shows the generic FailedSaveDataToTable text, and both cases are logged.
				if (ex.Message.IndexOf("Indicator")!=0)
				{
					GenerateErrorMessage(SelleZo.Sequence.Studio.Resources.RsAlerts.FailedSaveDataToTable);
				}
				else
				{
					GenerateErrorMessage(ex.Message);
				}
				Util.LogError(ex, "Table/UpdateStopLights.aspx", "btnAdd_Click");
			}
		}

		protected void btnUpdate_Click(object sender, EventArgs e)
		{
			Guid id=Guid.Empty;
			
			try
			{
				// A missing or unparsable Id throws an exception whose default message does not
				// start with "Report", so the user sees the generic save-failure alert.
				if (!GuidUtil.TryParse(Request["ID"], out id))
				{
					throw new Exception();
				}
				
				SqlParameter[] p=new SqlParameter[5];
				p[0]=new SqlParameter("@IndicatorId", System.Data.SqlDbType.UniqueIdentifier);
				p[1]=new SqlParameter("@FromValue", System.Data.SqlDbType.Int);
				p[2]=new SqlParameter("@ToValue", System.Data.SqlDbType.Int);
				p[3]=new SqlParameter("@Color", System.Data.SqlDbType.NVarChar, 50);
				p[4]=new SqlParameter("@Id", System.Data.SqlDbType.UniqueIdentifier);
				p[0].Value=new Guid(this.cmbIndicators.SelectedValue);
				p[1].Value=this.txtFromValue.Text;
				p[2].Value=this.txtToValue.Text;
				p[3].Value=System.Drawing.ColorTranslator.ToHtml(this.cpCoclor.SelectedColor);
				p[4].Value=id;						

				Util.GetDataNonQuery("spAdmin_UpdateStopLight", p);
				Response.Redirect("QueryDataView.aspx?queryPath=" + QueryPath, false);
			}
			catch(Exception ex)
			{
				// Same rule as btnAdd_Click, except that a message shown verbatim must begin with
				// "Report".
				if (ex.Message.IndexOf("Report")!=0)
				{
					GenerateErrorMessage(SelleZo.Sequence.Studio.Resources.RsAlerts.FailedSaveDataToTable);
				}
				else
				{
					GenerateErrorMessage(ex.Message);
				}
				Util.LogError(ex, "Table/UpdateStopLights.aspx", "btnUpdate_Click");
			}			
		}
		#endregion
	}
}
