/*
 * Builds a dialog for adding an employee to the organization group named by the OrgCookie cookie.
 * OnPreInit loads that group first, so the header text and the permission message can read it
 * later. On every load, Page_Load fetches the localized texts and adds the role label, the admin
 * checkbox and a role dropdown built from the organization roles. It then wires the add button to
 * a client confirmation that carries a stored message. The close button redirects back to the
 * employee list for the same cookie key.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Obs;

namespace SelleZo.Sequence.Studio.Tables.OrgTree 
{
	/// <summary>
	/// Summary description for AddEmp.
	/// </summary>
	public class AddEmp : BasePages.ObsGroupSecuredPage
	{
		protected HtmlForm frmAddEmp;
		protected HtmlTableCell headerTop;
		protected HtmlSelect listbox6;
		protected HtmlTableCell headerRole;
		protected HtmlTableCell groupManager;
		protected HtmlInputButton addEmp;
		protected HtmlInputButton close;

		#region Event Handlers

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// The injected script sends the browser to Main.aspx whenever the page is open outside
			// a frame, that is, when its window is its own parent.
			Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "error", "<script type='text/javascript'>if(window.parent.location == window.location){window.navigate(Application['GlobalVirtualPath']+'Main.aspx');} </script>");
			if (!CurrentUser.CurrentUserInfo.Ltr)
				Response.Write("<script type='text/javascript'> document.dir='rtl'; </script>");

			if (!IsPostBack)
			{
				listbox6.EnableViewState = true;
			}
		
			//Get the values from the DataBase
			SetControlsOfPage();

			FillEmpTitle();

			addEmp.Attributes.Add("onclick", "return AddEmp_onclick('" + HttpUtility.JavaScriptStringEncode((string)this.ViewState["message"]) + "');");
			
			close.ServerClick += close_ServerClick;
			
		}
		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
		}
		#endregion
		#endregion

		private void FillEmpTitle()
		{
			// The dropdown is created anew on each request. Its first entry has empty text and the
			// value "0", and the roles follow, sorted by title, with their ids as values.
			var DisplayEmpTitle = new DropDownList();
			DisplayEmpTitle.ID = "EmpTitle";
			ListItem newItem = new ListItem(string.Empty, "0");
            DisplayEmpTitle.Items.Add(newItem);

			var roles = ObsService.GetOrganizationRoles();
			foreach (var or in from or in roles
							   orderby or.RoleTitle
							   select or)
			{
				newItem = new ListItem(or.RoleTitle, or.RoleId.ToString());
				DisplayEmpTitle.Items.Add(newItem);
			}
			DisplayEmpTitle.Style.Add("width","65%");
			DisplayEmpTitle.CssClass = "clsGeneralTxt";
			headerRole.Controls.Add(DisplayEmpTitle);
		}

		private void SetControlsOfPage()
		{
			string[] strArray1 = {"8430", "142", "200530", "58"};
			string[] strArray2 = {"1","22"};

			AdministrationService.GetGlobalPageTexts(strArray1, strArray2, null, GlobalizationInfo.Current.UICulture.Name ,"AddEmp");

			// After the lookup, the array slots serve as display texts: index 3 prefixes the
			// encoded group name, 1 labels the admin checkbox, 0 labels the role list and 2
			// becomes the add-button message, while strArray2 gives the two button captions.
			headerTop.InnerHtml = strArray1[3] + " " + Server.HtmlEncode(group.DisplayName);
			Label lbl = new Label();
			lbl.Text = strArray1[1];
			groupManager.Controls.Add(lbl);

			var chk = new HtmlInputCheckBox();
			chk.ID = "checkAdmin";
			groupManager.Controls.Add(chk);

			lbl = new Label();
			lbl.Text = strArray1[0] + "  ";
			headerRole.Controls.Add(lbl);
			
			close.Value = strArray2[1];
			addEmp.Value = strArray2[0];

			this.ViewState["message"] = strArray1[2];
		}

		private void close_ServerClick(object sender, EventArgs e)
		{
			Response.Redirect("DisplayEmpList.aspx?Key=" + Request.Cookies["OrgCookie"].Value + "&ReadOnly=");
		}

        protected override void OnPreInit(EventArgs e)
        {
            // The group is loaded before base.OnPreInit, so it is already set when later stages
            // read it for the header and the permission message.
            int groupID = GetGroupId(Request.Cookies["OrgCookie"].Value);
            group = ObsService.GetGroupById(groupID); 

            base.OnPreInit(e);
        }

        protected override void InitializePermissionViolationMessage()
        {
            PermissionViolationMessage = string.Format("You don't have sufficient permissions to add employees to the '{0}' department.",
                                                       group.DisplayName);
        }    
    }
}
