/*
 * Serves the values of a dashboard dimension to the browser over an ASP.NET client callback. On
 * load it registers a CallServer function that sends a string argument to the server and passes
 * the reply to ReceiveServerData. The dashboard is found from WorkflowSpaceId and DashboardId,
 * both kept in view state, and is cached on first use. RaiseCallbackEvent parses the argument,
 * queries the dimension's entity data source with optional paging and a prefix filter, and stores
 * JSON in dimensionData, which GetCallbackResult then returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Analytics;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.Utility;
using File = System.IO.File;

namespace SelleZo.Sequence.Flowtime.Controls
{
    public class DimensionsControl : WidgetControl, ICallbackEventHandler
    {
        private Dashboard report;

        protected Panel dimensionsPanel;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);


            ClientScriptManager cs = Page.ClientScript;

            // The generated reference hands the reply and the caller's context to
            // ReceiveServerData, so the client script has to define a function by that name.
            String cbReference = cs.GetCallbackEventReference(this,
              "arg", "ReceiveServerData", "context");

            String callbackScript = "function CallServer(arg, context) {"
               + cbReference + "; }";

            cs.RegisterClientScriptBlock(this.GetType(),
           "CallServer", callbackScript, true);
        }

        /// <summary>
        /// Each option setter raises NotifyPropertyChanged only when the value differs, and does so
        /// before the new value is stored, so the getter still returns the old value during the
        /// notification.
        /// </summary>
        [WidgetOption("dashboardId")]
        public Guid DashboardId
        {
            get { return ViewState.Get<Guid>("DashboardId"); }
            set
            {
                if (DashboardId != value)
                    NotifyPropertyChanged("DashboardId");

                ViewState.Set<Guid>("DashboardId", value);
            }
        }

        [WidgetOption("workflowSpaceId")]
        public Guid WorkflowSpaceId
        {
            get { return ViewState.Get<Guid>("WorkflowSpaceId", Guid.Empty); }
            set
            {
                if (WorkflowSpaceId != value)
                    NotifyPropertyChanged("WorkflowSpaceId");

                ViewState.Set<Guid>("WorkflowSpaceId", value);
            }
        }

        [WidgetOption("countColumns")]
        public int CountColumns
        {
            // Falls back to 3 when nothing is stored in view state.
            get { return ViewState.Get<int>("CountColumns", 3); }
            set
            {
                if (CountColumns != value)
                    NotifyPropertyChanged("CountColumns");

                ViewState.Set<int>("CountColumns", value);
            }
        }

        [WidgetOption("direction")]
        public RepeatDirection Direction
        {
            get { return ViewState.Get<RepeatDirection>("Direction", RepeatDirection.Horizontal); }
            set
            {
                if (Direction != value)
                    NotifyPropertyChanged("Direction");

                ViewState.Set<RepeatDirection>("Direction", value);
            }
        }

        [WidgetOption("filterClientEventName")]
        public string FilterClientEventName
        {
            get { return ViewState.Get<string>("FilterClientEventName"); }
            set
            {
                if (FilterClientEventName != value)
                    NotifyPropertyChanged("FilterClientEventName");

                ViewState.Set<string>("FilterClientEventName", value);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.Page.ClientScript.RegisterClientScriptInclude("dimensionsjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/dimensions.min.js"));
        }

        /// <summary>
        /// Lazily caches the dashboard in the report field. A null result is not cached, so every
        /// access repeats the lookup until a dashboard is found.
        /// </summary>
        private Dashboard Report
        {
            get
            {
                if (report == null)
                {
                    report = GetDashboard();
                }
                return report;
            }
        }

        protected virtual void OnDataContextManagerCreating(object sender, DataManagerControlEventArgs e)
        {
            e.DataContextManager = new SelleZo.Sequence.Data.DataContextManager(Report.DataModel, Runtime.WorkflowRuntime.Engine);
        }
        string dimensionData;
        
        /// <summary>
        /// Returns null when WorkflowSpaceId is empty, the workflow space is unknown, the space has
        /// no dashboard extension, or none of its dashboards has the id DashboardId.
        /// </summary>
        private Dashboard GetDashboard()
        {
            WorkflowSpace workflowSpace;
            if ((WorkflowSpaceId != System.Guid.Empty) && this.Engine.GetService<IWorkflowDefinitionService>().TryGetWorkflowSpace(WorkflowSpaceId, out workflowSpace))
            {

                WorkflowSpaceDashboardExtension wsdx = workflowSpace.Extensions.Find<WorkflowSpaceDashboardExtension>();

                if (wsdx != null)
                {
                    var selectedDashboard = wsdx.Dashboards.FirstOrDefault(r => r.Id == DashboardId);

                    if ((selectedDashboard != null) )
                    {
                        return selectedDashboard;
                    }
                }
            }

            return null;
        }


        #region ICallbackEventHandler Members

        /// <summary>
        /// ASP.NET calls this after RaiseCallbackEvent within the same callback, so it returns
        /// whatever that call stored: a JSON array of Text/Value objects.
        /// </summary>
        string ICallbackEventHandler.GetCallbackResult()
        {
           
            return dimensionData;
        }

        /// <summary>
        /// The argument is a semicolon-separated list of key=value pairs, for example
        /// dimensionId=&lt;guid&gt;;pageSize=10;pageNum=3;filter=Ab. When there is no dashboard, no
        /// valid dimensionId or no matching data-source dimension, dimensionData is left unchanged.
        /// </summary>
        void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
        {
            if (this.Report != null)
            {
                var parts = eventArgument.Split(';');

                Guid dimensionId;
                NameValueCollection parameters = new NameValueCollection();

                foreach (string part in parts)
                {
                    // Pieces without '=' are skipped, and a value containing '=' keeps only the
                    // text before the second '='. A repeated key adds a second value, which the
                    // collection's indexer returns joined with commas.
                    var p = part.Split('=');

                    if (p.Length >= 2)
                    {
                        parameters.Add(p[0], p[1]);
                    }
                }

                if (Utility.GuidUtil.TryParse(parameters["dimensionId"], out dimensionId))
                {
                    var selectedDimension = this.Report.Dimensions.OfType<DataSourceDimension>().FirstOrDefault(d => d.Id == dimensionId);

                    if (selectedDimension != null)
                    {

                        var dataSource = new EntityDataSource() { QueryName = selectedDimension.QueryName };
                        var dts = new EntityDataSourceView(dataSource, "dd", HttpContext.Current);
                        dts.QueryName = selectedDimension.QueryName;
                        // The view gets its data context from OnDataSourceViewContextCreating,
                        // which builds it from the dashboard's data model.
                        dts.ContextCreating += OnDataSourceViewContextCreating;

                        var args = new DataSourceSelectArguments();
                        // Paging applies only when both pageSize and pageNum parse to positive
                        // numbers; otherwise TryParse leaves 0 and all rows are selected. With
                        // pageSize 10 and pageNum 3, the page starts at row 20 and holds 10 rows.
                        int pageSize = 0;
                        int.TryParse(parameters["pageSize"], out pageSize);

                        int pageNum = 0;
                        int.TryParse(parameters["pageNum"], out pageNum);

                        if (pageSize > 0 && pageNum > 0)
                        {
                            args.MaximumRows = pageSize;
                            args.StartRowIndex = (pageSize * (pageNum - 1));
                        }

                        // Builds a StartsWith expression on the dimension's text field, doubling
                        // every double quote in the filter value before placing it inside the
                        // quoted literal.
                        if (!string.IsNullOrEmpty(parameters["filter"]))
                        {
                            dts.Where = string.Format("{0}.StartsWith(\"{1}\")", selectedDimension.DataTextField, parameters["filter"].Replace("\"", "\"\""));
                        }

                        var results = dts.Select(args);

                        var dimensions = new List<DimensionData>();

                        // Each row becomes a Text/Value pair read from the dimension's text and
                        // value fields and converted with ToString.
                        foreach (IDataRow row in results)
                        {
                            dimensions.Add(
                               new DimensionData()    
                               {
                                   Text = row[selectedDimension.DataTextField].ToString(),
                                   Value = row[selectedDimension.DataValueField].ToString()
                               });
                        }

                        var serializer = new JavaScriptSerializer();

                        dimensionData = serializer.Serialize(dimensions.ToArray());
                    }
                }
            }

        }

        /// <summary>
        /// Item shape of the callback reply; JavaScriptSerializer writes its public Text and Value
        /// properties.
        /// </summary>
        [DataContract]
        class DimensionData
        {
            [DataMember]
            public string Text { get; set; }

            [DataMember]
            public string Value { get; set; }
        }

        /// <summary>
        /// Creates a new DataContextManager over the dashboard's data model each time the view
        /// needs a context; Report is non-null here because RaiseCallbackEvent has already checked
        /// it.
        /// </summary>
        protected void OnDataSourceViewContextCreating(object sender, EntityDataSourceContextEventArgs e)
        {
            DataContextManager dcm = new DataContextManager(this.Report.DataModel, Runtime.WorkflowRuntime.Engine);
            e.DataContext = dcm.GetDataContext();
        }

        #endregion

        protected override System.Web.UI.WebControls.Panel ContainerPanel
        {
            get { return dimensionsPanel; }
        }

        protected override string WidgetFullName
        {
            get { return "$ft.SEQFT.Dimensions"; }
        }
    }
}
