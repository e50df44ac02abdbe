/*
 * Moves one organization group under a new parent chosen in an organization tree. OnPreInit loads
 * the group from the GroupId query parameter. The OK click reads the chosen parent id from a
 * hidden field and calls ObsService.MoveGroup. It then runs the client function CompleteNodeMoving
 * or shows an alert through HandleError.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Obs;

namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
	 /// <summary>
		/// Represents a web page for moving departments.
		/// </summary>
	public partial class MoveGroupToGroup : Studio.BasePages.ObsGroupSecuredPage
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			// If the page is loaded outside a frame, the browser is sent to Main.aspx under the
			// application's virtual path.
			ScriptManager.RegisterStartupScript(
				this,
				typeof(Page),
				string.Empty,
				@"if(window.parent.location == window.location){window.navigate(""" + Application["GlobalVirtualPath"] + @"Main.aspx"")}",
				true);

			// Declares the encoded "select a group" text as the client variable choose.
			ScriptManager.RegisterStartupScript(
				this,
				typeof(Page),
				"declare",
				string.Format("var choose = \"{0}\";\n", AntiXss.JavaScriptEncode(RsAlerts.SelectAGroup, false)),
				true);
			
			btnCancel.Value = RsButtons.Cancel;
			OkButton.Text = RsButtons.OK;
		}


		/// <summary>
		/// Handles the Click event of the OkButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		protected void OkButton_Click(object sender, EventArgs e)
		{
			try
			{
				// The old parent is the first group the moved group is a member of; with none, the
				// resulting exception is handled below like any other failure.
				int groupIdOld = group.MemberOf.FirstOrDefault().GroupId;
				int groupIdNew = 0;

				// An unparsable hidden-field value leaves the new parent id at 0.
				int.TryParse(SelectedOrganizationIdHiddenField.Value, out groupIdNew);
				
				bool success = ObsService.MoveGroup(group.GroupId, groupIdNew);
			
				if(success)
				{
					string firstPath = ObsService.GetGroupNumberPath(group.GroupId);
					// Passes the success text, old and new parent ids, the moved group's id and
					// its number path to the client so the tree can be updated.
					ScriptManager.RegisterStartupScript(
						this,
						typeof(Page),
						"CompleteNodeMoving",
						string.Format("CompleteNodeMoving(\"{0}\", {1}, {2}, {3}, \"{4}\");\n", 
							AntiXss.JavaScriptEncode(RsAlerts.GroupMoveSuccess, false),
							groupIdOld,
							groupIdNew,
							group.GroupId,
							firstPath),
						true);
				}
				else
				{
					HandleError(RsAlerts.ResourceManager.GetString("FailedMoveGroupToGroup"));
				}
			}
			catch (Exception exception)
			{
				string errorMsg;

				// The exception message is first tried as a resource key; if no such resource
				// exists, the generic move-failure text is used.
				errorMsg = RsAlerts.ResourceManager.GetString(exception.Message)
					?? RsAlerts.ResourceManager.GetString("FailedMoveGroupToGroup");
						
				HandleError(errorMsg);
			}
		}

		private void HandleError(string errorMsg)
		{

			// The script tags are written here, so registration passes false for adding them;
			// after the alert, window.top.iframeLoaded() is called.
			StringBuilder sb = new StringBuilder("<script type=\"text/javascript\">\n<!--\n\t");
            sb.AppendFormat("alert(\"{0}\");\nwindow.top.iframeLoaded();\n", AntiXss.JavaScriptEncode(errorMsg, false));
			sb.Append("//-->\n</script>\n");
			ScriptManager.RegisterStartupScript(this, typeof(Page), "alert", sb.ToString(), false);
		}

		protected override void OnPreInit(EventArgs e)
		{
			// The GroupId query value goes through Util.NVL with 0 as its second argument.
			int groupId = Util.NVL(Request.QueryString["GroupId"], 0);
			group = ObsService.GetGroupById(groupId);
			base.OnPreInit(e);
		}

		/// <summary>
		/// Initializes the default message used when user doesn't have sufficient permissions
		/// </summary>
		protected override void InitializePermissionViolationMessage()
		{
			PermissionViolationMessage = string.Format("You don't have sufficient permissions to move the '{0}' department.", group.DisplayName);
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			(Master as ObsMaster).PageTitle = string.Format(RsText.MovingGroup, group.DisplayName);
		}

	}
}
