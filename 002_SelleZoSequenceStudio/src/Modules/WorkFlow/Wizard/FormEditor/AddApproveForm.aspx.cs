/*
 * Fills a drop-down with the approve forms returned by the spGetApproveFormList stored procedure
 * for the TActId query value, and keeps a Twfid from the first row in a hidden field. The list is
 * built only on the first request, and on postbacks the drop-down keeps the items it already has.
 * When the procedure returns no rows, the selection cell and the list are hidden, a no-subform
 * cell is shown and the add button is disabled.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Web;
using System.Web.Security;
using SelleZo.Sequence.Design.Web.UI.Administration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
 
namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	public partial class AddApproveForm : AdministrationSecuredPage
	{
		ListItem item;
		/// <summary>
		/// Acts as a first-row flag: it starts at 1 and is raised after the first row, so Twfid is
		/// taken from that row alone.
		/// </summary>
		int i = 1;
		string ocOn, spStr;
		object conStr;
		SqlParameter[] param;

		SqlDataReader reader;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			ocOn = Util.GetADOConnStr();
			conStr = ocOn;
		
			if (! Page.IsPostBack)
				GetSubForm();

		}

		private void GetSubForm()
		{
			spStr = "spGetApproveFormList";

			param =  new SqlParameter[1];

			param[0] = new SqlParameter("@TActId",System.Data.DbType.Int32);
			param[0].Value = Request.QueryString["TActId"] ;

			reader = Util.GetDataReader(spStr, param);

			if (reader.HasRows)
			{
				while (reader.Read())
				{
					if (i == 1)
					{
						Twfid.Value = Util.NVL(reader["Twfid"] , "0");
						i++;
					}

					item = new ListItem();
					item.Text = Util.NVL(reader["fldFormTitle"] , "0");
					item.Value = Util.NVL(reader["fldid"] , "0");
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
			reader.Close();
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

		protected void btnAdd_Click(object sender, System.EventArgs e)
		{

		}
	}
}
