/*
 * Grid widget for delegations: it binds the client widget to the DelegationContainer panel and,
 * after the base pre-render, includes the delegation grid script from the shared resources path.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Flowtime.Controls
{
    public class DelegationGridControl : GridControl
    {
        protected Panel DelegationContainer;

        protected override Panel ContainerPanel
        {
            get { return DelegationContainer; }
        }
        protected override string WidgetFullName
        {
            get { return "$ft.SEQFT.Delegations"; }
        }
        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            this.Page.ClientScript.RegisterClientScriptInclude("delegationGridjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/delegationGrid.min.js"));
        }
    }
}
