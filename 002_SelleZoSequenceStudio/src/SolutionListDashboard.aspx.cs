/*
 * Dashboard listing solutions. It sets the list title, toolbar labels and tooltips, points the
 * list's filter at the search box, and registers the delete-confirmation text for client script.
 */
namespace SelleZo.Sequence.Studio
{
    using System;
    using System.Text;
    using System.Web.Security;
    using System.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.Administration;
    using SelleZo.Sequence.Studio.Resources;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Web.Utility;

    /// <summary>
    /// Solution List Dashboard
    /// </summary>
    public partial class SolutionListDashboard : AdministrationSecuredPage
    {
        protected override void OnPreRender(EventArgs e)
        {
            // Set before base.OnPreRender; the master copies the title into its tooltip during its
            // own, later PreRender.
            Master.ListTitle = RsText.Solutions;
            base.OnPreRender(e);
            
            ListDashboard.FilterControlClientId = searchTextBox.ClientID;

            addSolution.InnerText = RsButtons.CreateNewSolution;
            addSolution.Attributes.Add("title", RsButtons.CreateNewSolution);

            deleteItems.InnerText = RsButtons.DeleteSelectedItems;
            deleteItems.Attributes.Add("title", RsButtons.DeleteSelectedItems);

            StringBuilder startupScript = new StringBuilder();
            // The "solutions" key lets the block be registered once per page. The alert text goes
            // through JsUtil.EncloseJsValueString.
            startupScript.AppendFormat("var approveMultipleDeleteAlert = {0}; ", JsUtil.EncloseJsValueString(RsAlerts.ApproveDelete));
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "solutions", startupScript.ToString(), true);
        }

        /// <summary>
        /// Typed access to the master's ListTitle. The cast fails if the page is given a different
        /// master.
        /// </summary>
        public new AdministrationListDashboard Master
        {
            get { return (AdministrationListDashboard)base.Master; }
        }
    }
}
