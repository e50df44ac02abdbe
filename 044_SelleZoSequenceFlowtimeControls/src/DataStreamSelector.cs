/*
 * Builds the list of dashboards a user can pick from and hands it to the browser widget. On load
 * it reads the dashboards view, joins each record to a data stream definition by id, and keeps
 * streams that carry a role-based authorization policy. The result is written into the page as a
 * global JavaScript array named allDashboards. Pre-render then includes the client script that
 * shows the selector inside DataStreamSelectorPanel.
 */
using System;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.DataStreams;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Flowtime.Controls
{
    public class DataStreamSelector : WidgetControl
    {
        protected Panel DataStreamSelectorPanel;

        protected override string WidgetFullName { get { return "$ft.SEQFT.DataStreamSelector"; } }
        protected override Panel ContainerPanel { get { return DataStreamSelectorPanel; } }
        protected override void OnLoad(EventArgs e)
        {
            var service = Engine.GetService<IDataStreamDashboardsViewService>();
            // The view reader is disposed at the end of this using block, so the lazy query below
            // is materialized with ToArray inside the block, while the reader is still open.
            using (var reader = service.GetView(service.CreateViewSettings()))
            {
                var dsList = Engine.GetService<IDataStreamDefinitionService>();
                // Join followed by from-in-joined acts as an inner join: a stream with no view
                // record is dropped, and a stream with two dashboard records yields two items. The
                // policy check compares exact runtime types, so a subclass of
                // RoleBasedAuthorizationPolicy does not qualify.
                var viewItems = from d in dsList.DataStreams
                                join r in (from r in reader.Cast<ObjectDataRecord>()
                                           select new
                                           {
                                               ContainerName = r["ContainerName"],
                                               DataStreamId = r["DataStreamId"],
                                               DataStreamName = r["DataStreamName"],
                                               DataStreamAlias = r["DataStreamAlias"],
                                               DashboardName = r["DashboardName"],
                                               DashboardId = r["DashboardId"]
                                           }
                     ) on d.Id equals r.DataStreamId
                                into joined
                                from j in joined
                                where d.AuthorizationPolicies.Any(p => p.GetType() == typeof(RoleBasedAuthorizationPolicy))
                                orderby j.DashboardName
                                select new
                                {
                                    j.ContainerName,
                                    j.DataStreamId,
                                    j.DataStreamName,
                                    j.DataStreamAlias,
                                    j.DashboardName,
                                    j.DashboardId
                                };
                var dashboards = viewItems.ToArray();
                // With no matching dashboards no script is registered, so allDashboards is left
                // undefined on the client rather than set to an empty array.
                if (dashboards.Length > 0)
                {
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    System.Web.UI.ScriptManager.RegisterClientScriptBlock(
                        this,
                        typeof (DataStreamSelector),
                        "dashboards",
                        string.Format("var allDashboards = {0};", serializer.Serialize(dashboards)),
                        true);
                }
            }
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.Page.ClientScript.RegisterClientScriptInclude("dataStreamSelector", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/dataStreamSelector.min.js"));
        }
    }
}
