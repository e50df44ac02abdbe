/*
 * Moves the group named by the GroupId query value under another group chosen in an organization
 * tree. OnPreInit loads that group before the base page runs, and Page_Load registers client
 * script that sends the browser to Main.aspx when the page is opened outside a frame. Page_Load
 * also declares the selection prompt. OkButton_Click reads the chosen group id from a hidden
 * field, asks the service to move the group, and on success emits a CompleteNodeMoving client call
 * carrying the old parent, new parent, group id and number path. Every failure path goes through
 * HandleError, which shows an alert and calls iframeLoaded on the top window.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Obs;
using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsAlerts;
using ResourcesText = SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsText;
using ResFieldLabel = SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsFieldLabels;
using ResButtons = SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsButtons;
using ResAlerts = SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsAlerts;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Masters;
using Design = SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    // Inside the namespace, so that it is found before the SelleZo.Sequence.Resources namespace.
    using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsAlerts;

    public class MoveGroupToGroup : ObsGroupSecuredPage
    {
        protected OrganizationTree organizationTree;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.Button OkButton;
        protected System.Web.UI.HtmlControls.HtmlInputButton btnCancel;
        protected System.Web.UI.WebControls.HiddenField SelectedOrganizationIdHiddenField;

        #region event handling

        protected void Page_Load(object sender, EventArgs e)
        {
            // The check compares the parent window's location with the page's own location, which
            // are equal only when the page is not inside a frame; in that case the browser is sent
            // to Main.aspx under the application's virtual path.
            ScriptManager.RegisterStartupScript(this, typeof(Page), "", "if(window.parent.location == window.location){window.location.href =\"" + Application["GlobalVirtualPath"] + "Main.aspx\"}", true);

            // Declares the client variable choose, holding the encoded "select a group" prompt.
            ScriptManager.RegisterStartupScript(this, typeof(Page), "declare", "var choose = \"" + AntiXss.JavaScriptEncode(Resources.SelectAGroup, false) + "\";\n", true);

            btnCancel.Value = ResButtons.Cancel;
            OkButton.Text = ResButtons.OK;
        }

        protected void OkButton_Click(object sender, EventArgs e)
        {
            // The old parent is taken from the first MemberOf entry. A group with no membership
            // makes that a null dereference, which ends up in the catch below.
            try
            {
                //fetch the parent group
                var parentGroupId = group.MemberOf.FirstOrDefault().GroupId;

                // A hidden field that is empty or not numeric leaves the target id at 0, which is
                // passed to MoveGroup as is.
                var newParentGroupId = 0;
                int.TryParse(this.SelectedOrganizationIdHiddenField.Value, out newParentGroupId);
                if (this.ObsService.MoveGroup(group.GroupId, newParentGroupId))
                {
                    var groupNumberPath = this.ObsService.GetGroupNumberPath(group.GroupId);
                    ScriptManager.RegisterStartupScript(this, typeof(Page), "CompleteNodeMoving", string.Format("CompleteNodeMoving(\"{0}\", {1}, {2}, {3}, \"{4}\");\n", AntiXss.JavaScriptEncode(Resources.GroupMoveSuccess, false), parentGroupId, newParentGroupId, group.GroupId, groupNumberPath), true);
                }
                else
                {
                    this.HandleError(Resources.ResourceManager.GetString("FailedMoveGroupToGroup"));
                }
            }
            catch (Exception ex)
            {
                var moveResName = "FailedMoveGroupToGroup";
                // The exception message is first tried as a resource key. For example, a message
                // with no matching resource makes GetString return null, so the generic
                // FailedMoveGroupToGroup text is shown instead.
                var moveResMsg = Resources.ResourceManager.GetString(ex.Message) ?? Resources.ResourceManager.GetString(moveResName);
                this.HandleError(moveResMsg);
            }
        }

        private void HandleError(string errorMsg)
        {
            // The script tags are written here, so the block is registered with addScriptTags set
            // to false.
            var errMsg = new StringBuilder("<script type=\"text/javascript\">\n<!--\n\t");
            errMsg.AppendFormat("alert(\"{0}\");\nwindow.top.iframeLoaded();\n", AntiXss.JavaScriptEncode(errorMsg, false));
            errMsg.Append("//-->\n</script>\n");
            ScriptManager.RegisterStartupScript(this, typeof(Page), "alert", errMsg.ToString(), false);
        }

        #endregion

        protected override void OnPreInit(EventArgs e)
        {
            int groupId = 0;
            // A missing or non-numeric GroupId gives 0, and the service is then asked for group 0.
            Int32.TryParse(Request.QueryString["GroupId"], out groupId);

            this.group = this.ObsService.GetGroupById(groupId);
            base.OnPreInit(e);
        }

        protected override string GetPermissionViolationMessage()
        {
            return string.Format("You don't have sufficient permissions to move the '{0}' department.", this.group.DisplayName);
        }

        /// <summary>
        /// The title is set on every render, including postbacks, from the loaded group's display
        /// name.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            var master = (ObsMaster)this.Master;
            master.PageTitle = string.Format(ResourcesText.MovingGroup, this.group.DisplayName);
        }
    }
}
