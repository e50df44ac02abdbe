/*
 * Widget with no settings of its own: it names the client widget $ft.SEQFT.MostlyUsedProcesses,
 * gives MostlyUsedProcessesPanel as the panel it renders into, and loads its fingerprinted script
 * during prerender.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Analytics.Queries;
using SelleZo.Sequence.DataStreams;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views.Setup;
using SelleZo.Sequence.Views.UI;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Flowtime.Helpers;
using SelleZo.Sequence.Flowtime.Serializer;

namespace SelleZo.Sequence.Flowtime.Controls
{
    public class MostlyUsedProcessesControl : WidgetControl
    {
        protected Panel MostlyUsedProcessesPanel;

        protected override Panel ContainerPanel
        {
            get { return MostlyUsedProcessesPanel; }
        }

        protected override string WidgetFullName
        {
            get { return "$ft.SEQFT.MostlyUsedProcesses"; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Base prerender runs before this include is registered, so the base's own
            // registrations come first.
            base.OnPreRender(e);
            this.Page.ClientScript.RegisterClientScriptInclude("mostlyUsedProcessesjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/mostlyUsedProcesses.min.js"));
            
        }
    }
}
