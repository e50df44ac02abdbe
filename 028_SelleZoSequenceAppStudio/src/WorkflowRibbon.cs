/*
 * Renders the workflow designer's ribbon and, just before output, passes the designer's state to
 * client script. Pre-render checks three design-time permissions on the current workflow's space
 * and shows the button for that space's authorization mode. It then builds one startup script. The
 * script sets enableOption attributes on the add buttons from the designer options and defines
 * global variables for simulation settings, the application root and the permission results. The
 * hosting page must implement IWorkflowPage.
 */
using System;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.AppStudio.DesignerOption;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Common;
using SelleZo.Sequence.Design.Web.UI.Common.UserControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.AppStudio
{
	public class WorkflowRibbon : Ribbon
	{
		#region Controls

		protected HtmlGenericControl RibbonHeader;
		protected HtmlGenericControl RibbonEnvironment;
		protected System.Web.UI.WebControls.Image ScrollLeftImage;
		protected System.Web.UI.WebControls.Image ScrollRightImage;
		protected HelpLinkButton helpLinkButton;
		protected HtmlGenericControl OrganizationAuthorizationModeRibbonButton;
		protected HtmlGenericControl RoleBasedAuthorizationModeRibbonButton;

		#endregion

		#region Properties

		/// <summary>
		/// Get the workflow space
		/// </summary>
		private WorkflowSpace WorkflowSpace
		{
			// The cast throws InvalidCastException if the hosting page is not an IWorkflowPage.
			get
			{
				return ((IWorkflowPage)this.Page).Workflow.Space;
			}
		}

		#endregion

		#region Event Handlers

		#region OnPreRender

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			WorkflowSpace space = this.WorkflowSpace;
			IWorkflowDesignService designService = this.SequencePage.Engine.GetServiceWithCheck<IWorkflowDesignService>();
			// Each action is checked separately so the client can enable editing,
			// runtime-permission editing and attached-object management independently.
			var editPermission = designService.CheckDesignTimePermissions(space, WorkflowDesignTimeAuthorizedActions.Edit);
			var setRuntimePermissionsPermission = designService.CheckDesignTimePermissions(space, WorkflowDesignTimeAuthorizedActions.SetRuntimePermissions);
			var manageAttachedObjectsPermission = designService.CheckDesignTimePermissions(space, WorkflowDesignTimeAuthorizedActions.ManageAttachedObjects);

			var scriptRegisterBuilder = new System.Text.StringBuilder();

			// The enableOption lines are written only when a designer with WorkflowDesignerOptions
			// is available; otherwise the script carries the variables alone.
			var workDesigner = this.GetService<Design.Services.IDesignerOptionServiceWrapper>().GetWorkflowDesigner();
			if (workDesigner != null)
			{
				var options = workDesigner.DesignerOptions as WorkflowDesignerOptions;
				if (options != null)
				{
					// Boolean.ToString gives "True" or "False"; lowering it yields a valid
					// JavaScript literal.
					scriptRegisterBuilder.AppendFormat("$(\"#AddSwimlane\").attr(\"enableOption\",{0});\n", options.DisplaySwimlanes.ToString().ToLower());
					scriptRegisterBuilder.AppendFormat("$(\"#AddComment\").attr(\"enableOption\",{0});\n", options.DisplayComments.ToString().ToLower());
					scriptRegisterBuilder.AppendFormat("$(\"#AddLabel\").attr(\"enableOption\",{0});\n", options.DisplayLabels.ToString().ToLower());
					scriptRegisterBuilder.AppendFormat("$(\"#AddContainer\").attr(\"enableOption\",{0});\n", "true");
				}
			}

			var authMode = space.Authorization.AuthorizationMode;
			// At most one of the two buttons is shown; any other mode hides both.
			this.OrganizationAuthorizationModeRibbonButton.Visible = authMode == WorkflowSpaceAuthorizationMode.OrganizationBased;
			this.RoleBasedAuthorizationModeRibbonButton.Visible = authMode == WorkflowSpaceAuthorizationMode.RoleBased;

			// allowSimulation is a bare boolean that is true only when the setting equals "yes" in
			// any letter case.
			scriptRegisterBuilder.AppendFormat("var allowSimulation = {0};\n", (WebConfigurationManager.AppSettings["AllowSimulation"].ToLower() == "yes").ToString().ToLower());
			scriptRegisterBuilder.AppendFormat("var simulation = \"{0}\";\n", WebConfigurationManager.AppSettings["Simulation"].ToLower());
			scriptRegisterBuilder.AppendFormat("var relPath = \"{0}\";\n", this.Page.ResolveUrl("~/"));
			// The permission results are emitted inside quotes, so client code receives strings,
			// not booleans.
			scriptRegisterBuilder.AppendFormat("var haveDesignTimeEditPermission = \"{0}\";\n", editPermission.ToString().ToLower());
			scriptRegisterBuilder.AppendFormat("var haveDesignTimeEditRuntimePermissionsPermission = \"{0}\";\n", setRuntimePermissionsPermission.ToString().ToLower());
			scriptRegisterBuilder.AppendFormat("var haveDesignTimeManageAttachedObjectsPermission = \"{0}\";\n", manageAttachedObjectsPermission.ToString().ToLower());

			// The true argument makes ASP.NET wrap the text in script tags; a second registration
			// with this type and key on the same page is ignored.
			this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "jsVariablesBuilder", scriptRegisterBuilder.ToString(), true);
		}

		#endregion


		#endregion
	}
}
