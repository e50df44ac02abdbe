/*
 * Creates a child department beneath the group named by the GroupId request value. OnPreInit loads
 * that parent group into the inherited group field before the base page's PreInit runs.
 * CreateChildControls then points the properties form at the parent and picks a default calendar.
 * When the form raises Save, GroupProperties_Save creates the group through ObsService3. On
 * success it registers a script that refreshes the parent's tree node and closes the dialog; on
 * failure it shows an alert chosen by the exception message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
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
    ///Represents the code behind logic for AddGroup.aspx page.</sumary>
    public class AddGroup : ObsGroupSecuredPage
    {
        /// <summary>
        /// Form control supplying the name, mailbox, calendar, cost and permission-inheritance
        /// values. Its Save event is handled by GroupProperties_Save.
        /// </summary>
        protected GroupPropertiesControl GroupProperties;

        protected override void OnPreInit(EventArgs e)
        {
            // The GroupId in the request identifies the parent department, not the group being
            // created.
            int parentGroupId = GetGroupId(Request["GroupId"]);

            // Loaded before base.OnPreInit so the group field is already set for the base page.
            // InitializePermissionViolationMessage also reads it.
            this.group = this.ObsService.GetGroupById(parentGroupId);

            base.OnPreInit(e);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Set after base.CreateChildControls, so the form control exists. The new group's
            // parent is the group loaded in OnPreInit.
            this.GroupProperties.ParentGroupId = group.GroupId;

            this.GroupProperties.SelectDefaultCalendar();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            ((ObsMaster)Master).PageTitle = RsText.AddNewGroup;
        }

        protected override void InitializePermissionViolationMessage()
        {
            // The message names the parent department, because the permission in question is
            // adding children to it.
            this.PermissionViolationMessage =
				string.Format("You don't have sufficient permissions to add child departments to the '{0}' department.", group.DisplayName);
        }

        protected void GroupProperties_Save(object sender, EventArgs args)
        {
            try
            {
                IDictionary<string, object> properties = new Dictionary<string, object>();
                // Cost per person is passed as an extra property under the key "CostPerPerson",
                // not as a named argument.
                properties["CostPerPerson"] = GroupProperties.CostPerPerson;

                Group newGroup = this.ObsService3.CreateGroup(
                                    this.GroupProperties.Name,
                                    this.group.GroupId,
                                    true,
                                    false,
                                    this.GroupProperties.Mailbox,
                                    this.GroupProperties.InheritsPermissionsFromParent,
                                    this.GroupProperties.CalendarId,
                                    properties
                                );

                // For parent 12 and new group 40, the script is "window.top.RefreshChildNodes(12,
                // 40); btnClose_onclick();". The last argument, true, makes ScriptManager wrap the
                // script in tags.
                ScriptManager.RegisterStartupScript(this, GetType(), "close", string.Format("window.top.RefreshChildNodes({0}, {1}); btnClose_onclick();",
                    this.group.GroupId, newGroup.GroupId
                    ), true);
            }
            catch (Exception ex)
            {
                // A message containing "unique" in any letter case is treated as a duplicate name.
                // Only the other failures are traced. Both alerts go through JavaScriptEncode
                // because they sit inside a double-quoted string.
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
