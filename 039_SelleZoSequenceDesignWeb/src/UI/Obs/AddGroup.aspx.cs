/*
 * Creates a child group under the group named by the request's GroupId value. OnPreInit loads that
 * parent into the inherited group field. CreateChildControls passes its id to the properties
 * control and selects a default calendar. The control's save event then creates the group and
 * emits client script, which refreshes the tree and closes the dialog on success or shows an alert
 * on failure.
 */
using SelleZo.Sequence.Design.Web.UI.Masters;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Web.Security;
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    public class AddGroup : ObsGroupSecuredPage
    {
        protected GroupPropertiesControl GroupProperties;

        #region Event Handlers

        protected override void OnPreInit(EventArgs e)
        {
            // The parent is resolved before base.OnPreInit runs, so the group field is already set
            // for the base page and for the permission message below.
            int groupId = GetGroupId(Request["GroupId"]);

            group = ObsService.GetGroupById(groupId);

            base.OnPreInit(e);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            GroupProperties.ParentGroupId = group.GroupId;
            GroupProperties.SelectDefaultCalendar();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            ((ObsMaster)Master).PageTitle = RsText.AddNewGroup;
        }

        protected override string GetPermissionViolationMessage()
        {
            return string.Format("You don't have sufficient permissions to add child departments to the '{0}' department.", group.DisplayName);
        }

        protected void GroupProperties_Save(object sender, EventArgs args)
        {
            try
            {
                // Cost per person is sent as a named entry in the custom property bag, not as its
                // own CreateGroup argument.
                var customProperties = new Dictionary<string, object>();
                customProperties["CostPerPerson"] = GroupProperties.CostPerPerson;

                // This local group is the new one, while this.group stays the parent; the script
                // below needs both ids.
                var group = ObsService3.CreateGroup(GroupProperties.Name, this.group.GroupId, true, false, mailbox: GroupProperties.Mailbox, inheritsPermissionsFromParent: GroupProperties.InheritsPermissionsFromParent, calendarId: GroupProperties.CalendarId, customProperties: customProperties);

                // Here parent is the enclosing window, so the hosting tree reloads the parent's
                // children before the dialog closes.
                ScriptManager.RegisterStartupScript(this, GetType(), "close", String.Format("parent.RefreshChildNodes({0}, {1}); btnClose_onclick();", this.group.GroupId, group.GroupId), true);
            }
            catch (Exception exception)
            {
                // A message containing "unique" in any casing is treated as a duplicate name and
                // is not traced. Any other failure gets the generic alert and is traced.
                if (exception.Message.IndexOf("unique", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    // The resource text is JavaScript-encoded because it sits inside a
                    // double-quoted string literal of the alert call.
                    ScriptManager.RegisterStartupScript(this, GetType(), "error", String.Format("alert(\"{0}\");", AntiXss.JavaScriptEncode(RsAlerts.GroupNameExists, false)), true);
                }
                else
                {
                    ScriptManager.RegisterStartupScript(this, GetType(), "error", String.Format("alert(\"{0}\");", AntiXss.JavaScriptEncode(RsAlerts.FailedToSaveGroup, false)), true);
                    DiagnosticUtility.Designtime.TraceErrorData(exception);
                }
            }
        }

        #endregion
    }
}
