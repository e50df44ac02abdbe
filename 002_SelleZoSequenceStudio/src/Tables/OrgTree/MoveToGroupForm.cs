/*
 * Moves one employee out of a group into another group picked on the page, with a role and a
 * manager flag. OnPreInit runs before Page_Load and the click handler. It reads EmpId and GroupId
 * from the query string and loads the source group, so every later step relies on those fields.
 * Page_Load registers client variables and fills texts on the first request. OkButton_Click calls
 * ObsService.MoveUser and either shows an alert or redirects back to the group's employee list.
 * The data manager gets an Employees model whose queries load every association eagerly.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Web.UI;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
    public class MoveToGroupForm : ObsGroupSecuredPage
    {
        /// <summary>
        /// Both ids are read from the query string in OnPreInit on every request, postbacks
        /// included, rather than from the hidden fields.
        /// </summary>
        int employeeId;
        int groupId;

        protected DataManagerControl dmDataManager;

        
		protected SelleZo.Sequence.Studio.Controls.OrganizationTree organizationTree;
		protected TextBox OrganizationNameTextBox;
		protected Label EmployeeRolesLabel;
		protected SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox EmployeeRolesComboBox;
		protected SelleZo.Sequence.Forms.Web.UI.Controls.DataSource dsEmployeeRoles;
		protected CheckBox GroupManagerCheckBox;
		protected SelleZo.Sequence.Forms.Web.UI.Controls.Button OkButton;
		protected HtmlInputButton btnCancel;
		protected HiddenField SelectedOrganizationIdHiddenField;
		protected HiddenField EmployeeIdHiddenField;
		protected HiddenField OldOrganizationIdHiddenField;
		
        /// <summary>
        /// The string becomes an EntityNamespace through an implicit conversion; it selects the
        /// model built in dmDataManager_DataContextManagerCreating.
        /// </summary>
        private EntityNamespace EntityNamespace = "sys:Employees";

		protected void Page_Load(object sender, EventArgs e)
		{
			// When the page is opened on its own instead of inside a frame, its window and its
			// parent's are the same, so the script sends the browser to Main.aspx under the
			// application's virtual path.
			ScriptManager.RegisterStartupScript(this, typeof(Page), "script", "if (window.parent.location == window.location){window.navigate(\""+AntiXss.JavaScriptEncode((string)Application["GlobalVirtualPath"], false)+"Main.aspx\")}", true);

			GetOrgAndGroup();

			// Texts and hidden fields are filled only on the first request; on postbacks the
			// controls keep them through view state.
			if(!IsPostBack)
			{
				FillPageTexts();
			}


			// Exposes the localized "select a group" text as the client variable choose, and the
			// GroupId value below as groupId, for the page's client script; both are
			// JavaScript-encoded first.
			ScriptManager.RegisterStartupScript(this, typeof(Page), "declare", "var choose=\""+AntiXss.JavaScriptEncode(Studio.Resources.RsAlerts.SelectAGroup, false)+"\";\n", true);

			if(Request.QueryString["GroupId"] != null)
			{
				ScriptManager.RegisterStartupScript(this, typeof(Page), "declare1", "var groupId = "+AntiXss.JavaScriptEncode(Request.QueryString["GroupId"], false)+";\n", true);
			}
		}

        private string employeeName = string.Empty;

        private void GetOrgAndGroup()
        {
            try
            {
                // A failure is logged and leaves employeeName empty instead of stopping the page.
                employeeName = ObsService.GetUserByUserId(employeeId).DisplayName;
            }
            catch (Exception ex)
            {
                Util.LogError(ex, "Tables/MoveToGroup.aspx", "Page_Load");
            }
        }

        private void FillPageTexts()
        {
            EmployeeRolesLabel.Text = Resources.RsFieldLabels.RoleInGroup;
            GroupManagerCheckBox.Text = Resources.RsFieldLabels.GroupManager;
            OkButton.Text = Resources.RsButtons.OK;
            btnCancel.Value = Resources.RsButtons.Cancel;

            EmployeeIdHiddenField.Value = employeeId.ToString();
            OldOrganizationIdHiddenField.Value = groupId.ToString();
        }

        protected void dmDataManager_DataContextManagerCreating(object sender, DataManagerControlEventArgs e)
        {
            IEntityDataModelService service = GetService<IEntityDataModelService>();
            EntityDataModel model = service.GetDataModel(EntityNamespace);

            e.DataContextManager = new TableDataContextManager(model, this);
        }

        class TableDataContextManager : DataContextManager
        {
            internal TableDataContextManager(DataModel primaryModel, IServiceProvider serviceProvider) : base(primaryModel, serviceProvider)
            {
            }

            /// <summary>
            /// Adds every association of each query's element type to the load options, so related
            /// entities come back with the queried ones.
            /// </summary>
            protected override IEntityProvider CreateQueryProvider(EntityModel model)
            {
                IEntityProvider provider = base.CreateQueryProvider(model);
                EntityLoadOptions loadOptions = provider.LoadOptions;
                foreach(EntityQuery query in model.DefaultContainer.Queries)
                {
                    foreach (EntityAssociation association in query.ElementType.Associations)
                    {
                        loadOptions.Include(association);
                    }
                }
                
                return provider;
            }
        }
		
		protected override void OnInit(EventArgs e)
		{
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			InitializeComponent();
			base.OnInit(e);
		}
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.ID = "MoveToGroupForm";
        }

        protected void OkButton_Click(object sender, EventArgs e)
        {
            // The target group id comes from the posted hidden field. The role comes from the
            // combo, whose first item is preselected in EmployeeRolesComboBox_DataBound.
            int newGroupId = GetGroupId(SelectedOrganizationIdHiddenField.Value);
            int roleId = Convert.ToInt32(EmployeeRolesComboBox.SelectedValue);
            bool manager = GroupManagerCheckBox.Checked;

            bool moved = ObsService.MoveUser(employeeId, groupId, newGroupId, roleId, manager);
            // A false result is shown as the employee already being in that group, and the
            // selection is cleared so a group must be picked again.
            if (!moved)
            {
                SelectedOrganizationIdHiddenField.Value = String.Empty;
                ScriptManager.RegisterStartupScript(this, typeof(Page), "alert", "alert(\"" + AntiXss.JavaScriptEncode(Resources.RsAlerts.EmployeeExistsInGroup, false) +
                    "\");", true);
                
                return;
            }
            // Passing false lets the request finish normally instead of ending the response here.
            Response.Redirect("EmployeesInGroup.aspx?GroupId=" + AntiXss.UrlEncode(Request.QueryString["GroupId"]), false);
        }

        protected void EmployeeRolesComboBox_DataBound(object sender, EventArgs e)
        {
            EmployeeRolesComboBox.SelectedIndex = 0;
        }

        protected override void OnPreInit(EventArgs e)
        {
            employeeId = Util.NVL(Request.QueryString["EmpId"],0);
            groupId = Util.NVL(Request.QueryString["GroupId"],0);
            group = ObsService.GetGroupById(groupId);
            base.OnPreInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            ((ObsMaster)Master).PageTitle = Resources.RsText.MovingEmployee;
        }

        protected override void InitializePermissionViolationMessage()
        {
            // Reads group.DisplayName, so it needs the group loaded in OnPreInit.
            PermissionViolationMessage = string.Format("You don't have sufficient permissions to move users from the '{0}' department.", group.DisplayName);
        }
    }
}
