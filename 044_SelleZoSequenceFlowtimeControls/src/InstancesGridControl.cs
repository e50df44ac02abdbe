/*
 * Abstract base for workflow instance grids: it adds a view status setting to the filterable grid,
 * names the client widget $ft.SEQFT.Instances and loads the instances grid script in prerender.
 * Derived grids may replace WidgetFullName, as the shared instances grid does.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Views;
using SelleZo.Sequence.Views.UI;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Handler.UI;
using SelleZo.Sequence.DataStreams.Variables;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.ProcessModel.Graphs;
using SelleZo.Sequence.Flowtime.Serializer;
using SelleZo.Sequence.Flowtime.Helpers;
using SelleZo.Sequence.Analytics.Queries;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Views.Query;
using SelleZo.Sequence.Web.Json;


namespace SelleZo.Sequence.Flowtime.Controls
{
    public abstract class InstancesGridControl : FilterableGridControl, IVariablesSupportedGrid
    {
        /// <summary>
        /// The client option is named workflowInstanceState, while the ViewState key and the change
        /// notification use WorkflowViewStatus; the value defaults to Active.
        /// </summary>
        [WidgetOption("workflowInstanceState")]
        public SelleZo.Sequence.Views.WorkflowInstanceViewStatus WorkflowViewStatus
        {
            get { return ViewState.Get("WorkflowViewStatus", WorkflowInstanceViewStatus.Active); }
            set
            {
                if (value != this.WorkflowViewStatus)
                    NotifyPropertyChanged("WorkflowViewStatus");


                ViewState.Set<WorkflowInstanceViewStatus>("WorkflowViewStatus", value);
            }
        }

        protected override string WidgetFullName
        {
            get { return "$ft.SEQFT.Instances"; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The path is registered under "instancesGridjs" without the fingerprint that the
            // other widget scripts pass through.
            this.Page.ClientScript.RegisterClientScriptInclude("instancesGridjs", PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/instancesGrid.min.js");
           
        }

    }
}
