/*
 * Lists the members of one group in a paged DataGrid, with an optional filter on a single field,
 * and lets the user remove a member or start moving one to another group. The group comes from the
 * "Key" query string. OnPreInit resolves it through GetGroupId and ObsService.GetGroupById and
 * keeps it in the group field. Page_Load carries out commands that client script posts in the
 * hidden txtMethod field, while the search and paging handlers only update ViewState. OnPreRender
 * then queries IMembersOfGroupViewService for the current page and filter and binds the grid, and
 * dgData_ItemDataBound fills each row and wires its client-side handlers. ViewState holds the
 * filter name and value, the 1-based page index, an initialized flag and a last-row flag across
 * postbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using SelleZo.Sequence.Studio;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Obs.Views.Users;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
	/// <summary>
	///		Summary description for DisplayEmpList.
	/// </summary>
    public class DisplayEmpList : SelleZo.Sequence.Studio.BasePages.ObsGroupSecuredPage
	{
        #region UserWrapper

        /// <summary>
        /// Wraps a User for one group, adding that user's role title in the group and whether they
        /// are one of the group's admins; both are worked out once, in the constructor.
        /// </summary>
        internal class UserWrapper
        {
            private User user;

            private bool isGroupManager;
            private string roleInGroup;

            internal UserWrapper(User user, Group group, SelleZo.Sequence.Runtime.IObsService service)
            {
                this.user = user;

                // Takes the first role assignment whose UserId matches. With none, RoleInGroup is
                // an empty string rather than null.
                var role = group.RoleAssignments.FirstOrDefault(ra => ra.UserId == user.UserId);
                // Asks the service for the group's admin list on every construction and counts the
                // user as manager if any admin has the same UserId.
                this.isGroupManager = service.GetAdminsInGroup(group.GroupId).FirstOrDefault(u => u.UserId == user.UserId) != null;

                if (role != null)
                {
                    this.roleInGroup = role.Title;
                }
                else
                {
                    this.roleInGroup = String.Empty;
                }
            }

            public int UserId
            {
                get
                {
                    return this.user.UserId;
                }
            }

            public string FirstName
            {
                get
                {
                    return this.user.FirstName;
                }
            }

            public string LastName
            {
                get
                {
                    return this.user.LastName;
                }
            }

            public string Email
            {
                get
                {
                    return this.user.Email;
                }
            }

            public int Role
            {
                get
                {
                    return this.user.Title;
                }
            }

            public bool GroupManager
            {
                get
                {
                    return this.isGroupManager;
                }
            }

            public string RoleInGroup
            {
                get
                {
                    return this.roleInGroup;
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Name of the field the search filters on, as typed into txtSearchField; empty means no
        /// filter. OnPreRender compares it in lower case, so "LastName" and "lastname" both match.
        /// </summary>
        private string PropertyName
        {
            get
            {
                return ViewState["PropertyName"] == null ? String.Empty : (string)ViewState["PropertyName"];
            }
            set
            {
                ViewState["PropertyName"] = value;
            }
        }

        private string PropertyValue
        {
            get
            {
                return ViewState["PropertyValue"] == null ? String.Empty : (string)ViewState["PropertyValue"];
            }
            set
            {
                ViewState["PropertyValue"] = value;
            }
        }

        /// <summary>
        /// 1-based page number kept in ViewState, while the grid's CurrentPageIndex is 0-based. For
        /// example, setting 3 stores 3 and moves the grid to index 2. The getter stores 1 on first
        /// read, and a stored value that fails to parse comes back as 0.
        /// </summary>
        private int PageIndex
		{
			get
			{
				if(ViewState["PageIndex"] == null)
				{
					ViewState["PageIndex"] = 1;
				}
                int result;
                int.TryParse(ViewState["PageIndex"].ToString(), out result);
                return result;
			}
			set
			{
				ViewState["PageIndex"] = value;
				if(dgData != null)
				{
					dgData.CurrentPageIndex = value - 1;
				}
			}
		}

        /// <summary>
        /// Makes Page_Load copy PageIndex into the grid only once, on the first request, and not on
        /// every postback.
        /// </summary>
        private bool Initialized
        {
            get
            {
                if (ViewState["Initialized"] == null)
                {
                    return false;
                }
                bool result;
                bool.TryParse(ViewState["Initialized"].ToString(), out result);
                return result;
            }
            set
            {
                ViewState["Initialized"] = value;
            }
        }

        /// <summary>
        /// Loads the group lazily from the "Key" query string, which defaults to "a". OnPreInit
        /// normally fills the field already, so this lookup runs only if that left it null.
        /// </summary>
        private Group CurrentGroup
        {
            get
            {
                if (this.@group == null)
                {
                    string key = Util.NVL(Request.QueryString["Key"], "a");
                    int groupId = this.GetGroupId(key);
                    this.@group = this.ObsService.GetGroupById(groupId);
                }

                return this.@group;
            }
        }

        /// <summary>
        /// Set by OnPreRender when the page being shown is past the first and holds exactly one row
        /// on the final page. DeleteEmployee reads it to step back a page once that row is gone.
        /// </summary>
        private bool IsLastRow
        {
            get
            {
                if (ViewState["LastRow"] == null)
                {
                    return false;
                }

                bool result;
                bool.TryParse(ViewState["LastRow"].ToString(), out result);
                return result;
            }
            set
            {
                ViewState["LastRow"] = value;
            }
        }
        #endregion

        protected Button Button1;
		protected Button btnAdd;
		protected DataGrid dgData;
		protected string DeleteMessage;
		protected HtmlGenericControl BodyTag;
		protected HtmlForm frmLinks;
		protected Label lblTitle;

		protected TextBox txtSearchCrt;
		protected TextBox txtSearchField;
		protected Button btnPostSearch;

		protected HtmlInputHidden txtOrgNum;
		protected HtmlInputHidden txtOrgId;
		protected HtmlInputHidden txtEmpId;
		protected HtmlInputHidden txtMethod;
		protected HtmlGenericControl linksLst;

		#region Web Form Designer generated code
		/// <summary>
		/// Event handlers are wired here, before the base init runs, so paging and row binding are
		/// hooked up before any postback events fire.
		/// </summary>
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
			this.dgData.PageIndexChanged += new DataGridPageChangedEventHandler(this.dgData_PageIndexChanged);
			this.dgData.ItemDataBound += new DataGridItemEventHandler(this.dgData_ItemDataBound);
		}
		#endregion

        protected void Page_Load(object sender, EventArgs e)
		{
			ValidateSession();      
            		
			// lblTitle is set again on every request, so the group name has to be appended again
			// on postbacks as well.
			lblTitle.Text = Util.GetSystemText(100390);

			string dir = CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl";
			BodyTag.Attributes.Add("dir", dir);

			int PageNum = Util.NVL(Request.QueryString["PageNum"],0);
			
			if(!Page.IsPostBack)
			{
				try
				{
					string Key = Util.NVL(Request.QueryString["Key"],"a");
					// The "a8" key is turned into "a" only for the value stored in txtOrgNum. The
					// group itself was already looked up from the raw key in OnPreInit.
					if (Key == "a8")
					{
						Key = "a";
					}
                    var group = this.CurrentGroup;
                    if (group != null)
                    {
                        txtOrgId.Value = group.GroupId.ToString();
                        txtOrgNum.Value = Key;
                        lblTitle.Text += " " + Server.HtmlEncode(group.DisplayName);
                    }
                }
                catch(Exception ex)
				{
					Util.LogError(ex,"DisplayEmpList.aspx","Page_Load()");
				}
			}
			else
			{
				// txtMethod carries a command posted by client script. "Delete" removes the user
				// whose id is in txtEmpId and shows a confirmation alert.
				if(txtMethod.@Value == "Delete")
				{
					txtMethod.Value = "";
					DeleteEmployee();
					Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "Script1", "<Script language=javascript>alert (\""+Util.GetSystemText(100391)+"\")</Script>");
				}
				// "MTG" sends the browser to MoveToGroup.aspx with the old group id, the key and
				// the employee id, each JavaScript-encoded before it goes into the script.
				if(txtMethod.@Value == "MTG")
				{
					Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "Script1", "<Script language=javascript>{window.navigate('MoveToGroup.aspx?OldOrgID="+HttpUtility.JavaScriptStringEncode(txtOrgId.@Value)+"&OldOrgNum="+HttpUtility.JavaScriptStringEncode(txtOrgNum.@Value)+"&EmpId="+HttpUtility.JavaScriptStringEncode(txtEmpId.@Value)+"');}</Script>");
				}

                if (this.group != null)
                {
                    lblTitle.Text += " " + Server.HtmlEncode(this.group.DisplayName);
                }
				// Cleared so that the same command does not run again on the next postback.
				txtMethod.Value = "";
			}
			// On the first request this moves the grid to the stored page index, which is 1 by
			// default, and marks the page as initialized.
			if (!this.Initialized)
			{
				dgData.CurrentPageIndex = this.PageIndex - 1;
                this.Initialized = true;
            }
			
			DeleteMessage = SelleZo.Sequence.Studio.Resources.RsAlerts.ApproveRemoveEmployeeFromGroupQuestion;
		}

        /// <summary>
        /// Binding happens in PreRender and not in Load, so that changes made by postback handlers
        /// (search, page change, delete) are already in ViewState when the query runs.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.SetTitles();

            try
            {
                IMembersOfGroupViewService views = this.GetService<IMembersOfGroupViewService>();

                MembersOfGroupViewSettings settings = views.CreateViewSettings() as MembersOfGroupViewSettings;

                settings.PageSize = dgData.PageSize;
                settings.PageNum = this.PageIndex;

                settings.GroupId = this.CurrentGroup.GroupId;

                // Only one property filters at a time. An empty or unknown name adds no filter,
                // and "groupmanager" applies only when the value parses as a boolean, such as
                // "true" or "False".
                string propertyName = this.PropertyName.ToLower();

                switch (propertyName)
                {
                    case "firstname":
                        settings.FirstName = this.PropertyValue;
                        break;

                    case "lastname":
                        settings.LastName = this.PropertyValue;
                        break;

                    case "email":
                        settings.Email = this.PropertyValue;
                        break;

                    case "role":
                        settings.Title = this.PropertyValue;
                        break;

                    case "groupmanager":

                        bool groupManager;
                        if (!String.IsNullOrEmpty(this.PropertyValue) && bool.TryParse(this.PropertyValue, out groupManager))
                        {
                            settings.GroupManager = groupManager;
                        }
                        break;

                    case "roleingroup":
                        settings.GroupTitle = this.PropertyValue;
                        break;
                }

                // Copies the records of the requested page into a list so the grid can bind to
                // them after the reader is disposed.
                using (ObjectDataReader reader = views.GetView(settings) as ObjectDataReader)
                {
                    List<ObjectDataRecord> values = new List<ObjectDataRecord>();

                    var enumerator = reader.GetEnumerator();

                    while (enumerator.MoveNext())
                    {
                        values.Add(enumerator.Current as ObjectDataRecord);
                    }

                    // Gives the grid the total number of matching rows, so its pager can offer
                    // every page even though only one page of records is bound.
                    dgData.VirtualItemCount = settings.TotalRows;

                    // Example: with TotalRows 21 and PageSize 10, the last page is ceiling(2.1) =
                    // 3. If page 3 shows a single row, IsLastRow becomes true, so removing that
                    // row moves the list back to page 2.
                    if (this.PageIndex > 1 && settings.CurrentRows == 1 && this.PageIndex == (int)Math.Ceiling((settings.TotalRows * 1m) / (settings.PageSize * 1m)))
                    {
                        this.IsLastRow = true;
                    }

                    dgData.DataSource = values;
                    // "Id" fills dgData.DataKeys, which dgData_ItemDataBound reads to build each
                    // row's links.
                    dgData.DataKeyField = "Id";
                    dgData.DataBind();
                }
            }
            catch (Exception x)
            {
                SelleZo.Sequence.Diagnostics.DiagnosticUtility.EventLog.LogError("LoadEmployeesGrid", x.Message, x);
            }
        }

		/// <summary>
		/// Removes the user in txtEmpId from the current group. A non-numeric id makes int.Parse
		/// throw, and the catch logs it. When the service returns false, only an error is logged
		/// and the page does not change.
		/// </summary>
		private void DeleteEmployee() 
		{	
			try
			{
                int userId = int.Parse(txtEmpId.Value);
                int groupId = this.CurrentGroup.GroupId;
                bool result = this.ObsService.RemoveUserFromGroup(userId, groupId);
                if (!result)
                {
                    Util.LogError("DisplayEmpList.aspx > DeleteEmployee() > failed!");
                }
                else
                {
                    // The flag is cleared here as it is used, so a later delete does not step back
                    // again.
                    if (this.IsLastRow)
                    {
                        this.IsLastRow = false;
                        if (this.PageIndex > 1)
                        {
                            this.PageIndex--;
                        }
                    }
                }
			}
			catch(Exception ex)
			{
				Util.LogError(ex,"DisplayEmpList.aspx","DeleteEmployee");
			}
		}

		/// <summary>
		/// The grid reports a 0-based page, which is stored as 1-based. The PageIndex setter also
		/// moves the grid to the new page.
		/// </summary>
		private void dgData_PageIndexChanged(object source, DataGridPageChangedEventArgs e) 
		{
			PageIndex = e.NewPageIndex + 1;
        }

        /// <summary>
        /// A new search always starts from page 1, because an earlier page number may lie past the
        /// end of the filtered results.
        /// </summary>
        protected void btnPostSearch_Click(object sender, EventArgs e)
        {
            PropertyName = this.txtSearchField.Text;
            PropertyValue = this.txtSearchCrt.Text;
            PageIndex = 1;
        }

        /// <summary>
        /// Headers are set by fixed column index: 1–6 are the data fields, 7 is move-to-group and 8
        /// is remove. Column 0 keeps whatever header it already has.
        /// </summary>
        private void SetTitles()
        {
            dgData.Columns[1].HeaderText = Resources.RsFieldLabels.LastName;
            dgData.Columns[2].HeaderText = Resources.RsFieldLabels.FirstName;
            dgData.Columns[3].HeaderText = Resources.RsFieldLabels.Role;
            dgData.Columns[4].HeaderText = Resources.RsFieldLabels.Email;
            dgData.Columns[5].HeaderText = Resources.RsFieldLabels.GroupManager;
            dgData.Columns[6].HeaderText = Resources.RsFieldLabels.RoleInGroup;
            dgData.Columns[7].HeaderText = Resources.RsFieldLabels.MoveToGroup;
            dgData.Columns[8].HeaderText = Resources.RsFieldLabels.Remove;
        }

        private void dgData_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            try
            {
                switch (e.Item.ItemType)
                {
                    case ListItemType.Header:
                        {
                            e.Item.Cells[1].Style.Add("border-left", "0px solid black");
                            break;
                        }

                    case ListItemType.Item:
                    case ListItemType.AlternatingItem:
                        {
                            // Clears the side borders of every cell except the last two, which are
                            // the move and remove button columns.
                            for (int i = 0; i < e.Item.Cells.Count - 2; i++)
                            {
                                e.Item.Cells[i].Style.Add("border-left", "0px solid black");
                                e.Item.Cells[i].Style.Add("border-right", "0px solid black");
                            }

                            ObjectDataRecord values = (ObjectDataRecord)e.Item.DataItem;

                            // A new disabled checkbox is added on each bind to show the manager
                            // flag. A value that does not parse as a boolean shows unchecked.
                            CheckBox chk5 = new CheckBox();
                            chk5.ID = "chk5";
                            e.Item.Cells[5].Controls.Add(chk5);
                            bool groupManager;
                            bool.TryParse(values["GroupManager"].ToString(), out groupManager);
                            chk5.Checked = groupManager;
                            chk5.Visible = true;
                            chk5.Enabled = false;

                            e.Item.Cells[6].Text = Server.HtmlEncode(values["RoleInGroup"].ToString());
                            e.Item.Cells[1].Text = Server.HtmlEncode(values["LastName"].ToString());
                            e.Item.Cells[2].Text = Server.HtmlEncode(values["FirstName"].ToString());
                            e.Item.Cells[4].Text = Server.HtmlEncode(values["EmailAddress"].ToString());

                            string title = values["Title"].ToString();

                            // An empty title is shown as "-" so the cell is never blank.
                            e.Item.Cells[3].Text = title == "" ? "-" : Server.HtmlEncode(title);

                            // Unless the query string has ReadOnly=1, the whole row becomes a link
                            // to HandleEmployee.aspx for that employee, and the delete and move
                            // buttons get confirm handlers keyed by the same id.
                            if (Request.QueryString["ReadOnly"] == null || Request.QueryString["ReadOnly"].ToString() != "1")
                            {
                                string id = dgData.DataKeys[e.Item.ItemIndex].ToString();
                                e.Item.Attributes.Add("onclick", "window.navigate('../HandleEmployee.aspx?empID=" + id + "&groupID=" + HttpUtility.JavaScriptStringEncode(txtOrgNum.Value) + "&opener=orgTree&queryPath=sys:Employees/Employees');");
                                e.Item.Attributes.Add("onmouseover", "this.style.backgroundColor='lightgrey';this.style.cursor='hand';");
                                e.Item.Attributes.Add("onmouseout", "this.style.backgroundColor='#ffffff'");
                                e.Item.Cells[1].Style.Add("border-left", "0px solid black");

                                ImageButton btnDelete = (ImageButton)e.Item.FindControl("btnDelete");
                                btnDelete.Attributes.Remove("onclick");
                                // cancelBubble keeps the delete click from reaching the row's own
                                // onclick, which would otherwise navigate away.
                                btnDelete.Attributes.Add("onclick", "{event.cancelBubble=true;return confirmDelete('" + id + "')};");

                                ImageButton btnMTG = (ImageButton)e.Item.FindControl("btnMTG");
                                btnMTG.Attributes.Remove("onclick");
                                btnMTG.Attributes.Add("onclick", "return confirmMTG('" + id + "')");
                            }

                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // Binding errors are logged, so one bad row does not stop the page from rendering.
                Util.LogError(ex, "Edit.aspx", "dgData_ItemDataBound()");
            }
        }

        /// <summary>
        /// The group is loaded before base.OnPreInit, so everything that runs later, including
        /// InitializePermissionViolationMessage, can use it.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            string key = Util.NVL(this.Request.QueryString["Key"], "a");
            int groupId = this.GetGroupId(key);
            this.@group = this.ObsService.GetGroupById(groupId);

            base.OnPreInit(e);
        }

        /// <summary>
        /// The message names the group through CurrentGroup, which loads the group if it is not yet
        /// set.
        /// </summary>
        protected override void InitializePermissionViolationMessage()
        {
            this.PermissionViolationMessage = String.Format("You don't have sufficient permissions to view employees in the '{0}' department.", this.CurrentGroup.DisplayName);
        }
    }
}
