/*
 * Edits an existing department group's display name, mailbox, calendar and cost per person.
 * OnPreInit loads the group named by the GroupId request value into the inherited group field.
 * CreateChildControls hands that group to GroupPropertiesControl, which fills its inputs.
 * GroupProperties_Save copies the inputs back, stores the group through ObsService and answers
 * with a startup script that either renames the parent tree node and closes the dialog or shows an
 * alert.
 */
#region Using Directives

using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Masters;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Web.Security;
using ListBox = SelleZo.Rad.Web.UI.RadListBox;
using ComboBox = SelleZo.Rad.Web.UI.RadComboBox;
using ListBoxItem = SelleZo.Rad.Web.UI.RadListBoxItem;
using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

#endregion

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    // Inside the namespace, so that it is found before the SelleZo.Sequence.Resources namespace.
    using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

    public class EditGroup : ObsGroupSecuredPage
    {
        protected GroupPropertiesControl GroupProperties;

        #region Overrides

        protected override void OnPreInit(EventArgs e)
        {
            // The group is loaded before the base pre-init runs, so the inherited field is already
            // set for that step and for GetPermissionViolationMessage, which reads its
            // DisplayName.
            var groupId = GetGroupId(Request["GroupId"]);

            group = ObsService.GetGroupById(groupId);

            base.OnPreInit(e);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // This runs after the base has built the child controls, so GroupProperties exists;
            // DataBind then copies the group's values into the control's inputs.
            GroupProperties.DataSource = group;
            GroupProperties.DataBind();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            ((ObsMaster) Master).PageTitle = Resources.RsText.ManageProperties;
        }

        #endregion

        protected override string GetPermissionViolationMessage()
        {
            return string.Format("You don't have sufficient permissions to edit the '{0}' department.", group.DisplayName);
        }

        #region Events

        protected void GroupProperties_Save(object sender, EventArgs args)
        {
            group.DisplayName = GroupProperties.Name;
            group.Email = GroupProperties.Mailbox;
            group.CalendarId = GroupProperties.CalendarId;
            // Cost per person is written through the group's string indexer rather than a
            // property; an empty box arrives here as 0.
            group["costperperson"] = GroupProperties.CostPerPerson;

            try
            {
                //Updates the detail of the group
                ObsService.UpdateGroup(group);

                // On success, the parent window's tree node for this group id gets the new name
                // and the dialog closes. The name is JavaScript-encoded so that quotes in it
                // cannot break the string literal.
                ScriptManager.RegisterStartupScript(Page, GetType(), "close", string.Format("parent.ChangeNodeText({0}, \"{1}\"); btnClose_onclick();", group.GroupId, group.DisplayName.JavaScriptEncode()), true);
            }
            catch(Exception ex)
            {
                // The only test for a duplicate name is the text "unique" appearing in the
                // message, in any letter case. Every other failure gets the generic alert below
                // and is traced.
                if (ex.Message.IndexOf("unique", StringComparison.InvariantCultureIgnoreCase) != -1) //There is already an entry with this DisplayName in the database.
                {
                    ScriptManager.RegisterStartupScript(Page, GetType(), "error", string.Format("alert(\"{0}\");", Resources.RsAlerts.GroupNameExists.JavaScriptEncode()), true);
                }
                else
                {
                    //Displays an error and the tracing
                    ScriptManager.RegisterStartupScript(Page, GetType(), "error", string.Format("alert(\"{0}\");", Resources.RsAlerts.FailedToSaveGroup.JavaScriptEncode()), true);
                    DiagnosticUtility.Designtime.TraceErrorData(ex);
                }
            }
        }

        #endregion
    }
}
