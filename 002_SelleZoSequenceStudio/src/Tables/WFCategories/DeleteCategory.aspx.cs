namespace SelleZo.Sequence.Studio.Tables.WFCategories
{
	using System;
	using System.Web;
	using System.Web.UI;

	using SelleZo.Sequence.Diagnostics;
	using SelleZo.Sequence.Studio.Resources;
	using SelleZo.Sequence.Studio.BasePages;

	/// <summary>
	/// Deletes the tree node selected on the client, then refreshes its parent's branch.
	/// </summary>
	public class DeleteCategory : AdministrationSecuredPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.HtmlControls.HtmlTableCell header;

		override protected void InitializePermissionViolationMessage()
		{
			this.PermissionViolationMessage = "You don't have sufficient permissions to delete a workflow category.";
		}

		#region Private Members

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Delete Category
			Guid id = new Guid(Request.Cookies["OrgCookie"].Value);
			// The ids and type come from cookies set by the tree. A missing cookie throws
			// NullReferenceException, and a malformed id throws FormatException, before anything
			// is deleted.
			Guid parentID = new Guid(Request.Cookies["ParentCookie"].Value);
			string type = Request.Cookies["Type"].Value;

			//Delete
			if (type == "9")
				DeleteWorkflowSpace(id,parentID);
			else				
				Delete(id);			

			// Return a Full Message to the client and refresh the Tree
			header.InnerText = RsAlerts.SuccessfullyDeleted;
			// The success message is shown only when the delete succeeded, because both delete
			// helpers log the error and rethrow it.
			this.RegisterStartupScript("",
				"<script type='text/javascript'>try{window.parent.opener.top.refreshRootWorkspaceNode();}catch (ex) { } "+
				"window.parent.frames['FLeft'].IFrameTree.IFDocAction.navigate('TreeAction.aspx?Key=" +
				parentID + "')</script>");
		}

		/// <summary>
		/// Removes the workflow space from its parent category rather than deleting the space
		/// itself; exceptions are logged and rethrown.
		/// </summary>
		private void DeleteWorkflowSpace(Guid spaceId, Guid categoryId)
		{
			try
			{
				AdministrationService.DeleteWorkflowSpaceFromCategory(spaceId, categoryId);
			}
			catch(Exception ex)
			{
				DiagnosticUtility.EventLog.LogError(ex.Message, ex);
				throw;
			}
		}

		private void Delete(Guid id)
		{
			try
			{
				AdministrationService.DeleteCategory(id);
			}
			catch(Exception ex)
			{
				DiagnosticUtility.EventLog.LogError(ex.Message, ex);
				throw;
			}
		}
		#endregion
	}
}
