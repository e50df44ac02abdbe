/*
 * Instance grid that renders into SharedInstancesContainer and names the client widget
 * $ft.SEQFT.SharedInstances. It loads its fingerprinted script after base prerender has registered
 * the instances grid script.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.DataStreams.Variables;
using SelleZo.Sequence.ProcessModel.Graphs;
using SelleZo.Sequence.Setup.Web;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.Utility;


namespace SelleZo.Sequence.Flowtime.Controls
{
    public class SharedInstancesGridControl : InstancesGridControl
    {
        protected Panel SharedInstancesContainer;

        protected override Panel ContainerPanel
        {
            get { return SharedInstancesContainer; }
        }

        protected override string WidgetFullName
        {
            // Replaces the name set by InstancesGridControl, so the client creates the shared
            // instances widget instead.
            get { return "$ft.SEQFT.SharedInstances"; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.Page.ClientScript.RegisterClientScriptInclude("sharedInstancesGridjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/sharedInstancesGrid.min.js"));
       
        }
    }
}
