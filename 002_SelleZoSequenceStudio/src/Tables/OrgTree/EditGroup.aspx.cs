/*
 * Edits the name, mailbox, calendar and cost per person of an existing department, identified by
 * the GroupId request value. OnPreInit loads the group before the base page's PreInit.
 * CreateChildControls then binds the properties form to that group. On Save, GroupProperties_Save
 * copies the form values back onto the same group object and calls UpdateGroup. On success it
 * registers a script that renames the tree node and closes the dialog; on failure it shows an
 * alert chosen by the exception message.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Processes;
using SelleZo.Sequence.Specialized;
using SelleZo.Sequence.Studio;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Diagnostics;
namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
    ///<sumary>
    ///Represents the code behind logic for the EditGroup.aspx page.</sumary>
    public class EditGroup : ObsGroupSecuredPage
    {
        /// <summary>
        /// Form control bound to the loaded group. Its Save event is handled by
        /// GroupProperties_Save.
        /// </summary>
        protected GroupPropertiesControl GroupProperties;

        protected override void OnPreInit(EventArgs e)
        {
            // Unlike AddGroup, the GroupId here is the department being edited.
            int groupId = GetGroupId(Request["GroupId"]);

            // Loaded before base.OnPreInit so the group field is set for the base page and for
            // InitializePermissionViolationMessage.
            this.group = this.ObsService.GetGroupById(groupId);

            base.OnPreInit(e);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Binding after base.CreateChildControls fills the form with the group's current
            // values.
            this.GroupProperties.DataSource = this.group;
            this.GroupProperties.DataBind();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            ((ObsMaster)this.Master).PageTitle = RsText.ManageProperties;
        }

        protected override void InitializePermissionViolationMessage()
        {
            this.PermissionViolationMessage =
               string.Format("You don't have sufficient permissions to edit the '{0}' department.", group.DisplayName);
        }

        protected void GroupProperties_Save(object sender, EventArgs args)
        {
            // The form values are written onto the loaded group instance, which UpdateGroup then
            // saves.
            this.group.DisplayName = this.GroupProperties.Name;
            this.group.Email = this.GroupProperties.Mailbox;
            this.group.CalendarId = this.GroupProperties.CalendarId;
            // Cost per person is stored through the group's indexer under the lowercase key
            // "costperperson".
            this.group["costperperson"] = this.GroupProperties.CostPerPerson;

            try
            {
                this.ObsService.UpdateGroup(this.group);

                // The new display name is JavaScript-encoded because it is placed inside a
                // double-quoted string. For group 7 named Sales, the script is
                // "window.top.ChangeNodeText(7, "Sales"); btnClose_onclick();".
                ScriptManager.RegisterStartupScript(this, GetType(), "close", string.Format("window.top.ChangeNodeText({0}, \"{1}\"); btnClose_onclick();",
                            this.group.GroupId, AntiXss.JavaScriptEncode(this.group.DisplayName, false)), true);
            }
            catch (Exception ex)
            {
                // A message containing "unique", in any case, shows the name-exists alert. Other
                // failures show a generic alert and are traced.
                if (ex.Message.IndexOf("unique", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    ScriptManager.RegisterStartupScript(this, GetType(), "error", string.Format("alert(\"{0}\");",
                        AntiXss.JavaScriptEncode(RsAlerts.GroupNameExists, false)), true);
                }
                else
                {
                    ScriptManager.RegisterStartupScript(this, GetType(), "error", string.Format("alert(\"{0}\");",
                        AntiXss.JavaScriptEncode(RsAlerts.FailedToSaveGroup, false)), true);

                    DiagnosticUtility.Designtime.TraceErrorData(ex);
                }
            }
        }
    }
}
