/*
 * Hosts the dashboard designer window. OnPreInit creates a fresh observer and dashboard state on
 * each request, OnHostCreated publishes them as services together with the page itself and the
 * validation summary, and the state is saved in a second slot of the page's view state. The nested
 * resolution service finds the dashboard by the "dashboardId" query value inside the workflow
 * space's dashboard extension. A client callback writes an updated entity model into a hidden
 * field, and its change handler copies the model fragment into the dashboard.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Console;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Design.Web.UI.WebControls.Telerik;
using System.Linq;

namespace SelleZo.Sequence.Analytics.Design
{
    public class Default : ComponentWindow<Dashboard>, IDashboardStateStore, IEntityModelClient
    {
        
        private DashboardState dashboardState;
        private DashboardObserver observer;

        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.PlaceHolder WindowPlaceHolder;
        protected System.Web.UI.UpdatePanel EntityDataModelUpdatePanel;
        protected System.Web.UI.WebControls.HiddenField EntityDataModelHidden;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary ValidationSummary;


        private string ClientValueControlId
        {
            get { return EntityDataModelHidden.ClientID; }
        }

        protected override System.Web.UI.Control ViewPlaceHolder
        {
            get { return this.WindowPlaceHolder; }
        }

        public override void OnHostCreated()
        {
            this.Host.AddService(typeof(IDashboardStateStore), this);
            this.Host.AddService(typeof(IEntityModelClient), this);
            // Registered as instances, so they must already exist; OnPreInit creates them.
            this.Host.AddService(typeof(IDashboardState), dashboardState);
            this.Host.AddService(typeof(IDashboardObserver), observer);
            this.Host.AddService(typeof(SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary), this.ValidationSummary);
            
        }

        protected override IComponentResolutionService CreateComponentResolutionService()
        {
            return new DashboardResolutionService(this);
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // The observer is created first because the state's constructor takes it.
            this.observer = new DashboardObserver();
            this.dashboardState = new DashboardState(this.observer);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The client callback is only registered once a dashboard has been stored.
            if (this.dashboardState.Dashboard != null)
            {
                RegisterClientCallback();
            }
            base.OnPreRender(e);
        }

        protected override void TrackViewState()
        {
            base.TrackViewState();
            ((IStateManager)this.dashboardState).TrackViewState();
        }

        protected override void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
                // Two-slot layout matching SaveViewState: slot 0 holds the page's own state and
                // slot 1 the dashboard state.
                object[] arrState = (object[])savedState;
                if (arrState[0] != null)
                {
                    base.LoadViewState(arrState[0]);
                }
                if (arrState[1] != null)
                {
                    ((IStateManager)this.dashboardState).LoadViewState(arrState[1]);
                }
            }
        }

        protected override object SaveViewState()
        {
            object baseState = base.SaveViewState();

            return new object[]
            {
                baseState,
                ((IStateManager)this.dashboardState).SaveViewState()
            };
        }

        protected override void OnError(EventArgs e)
        {
            base.OnError(e);
        }

        protected void OnEntityDataModelHiddenValueChanged(object sender, EventArgs e)
        {
            // Copies only the EntityModelFragment of the deserialized model posted by the client
            // into the current dashboard's data model.
            dashboardState.Dashboard.DataModel.EntityModelFragment = SelleZo.Sequence.Design.Web.UI.Utils.DataModelDeserializer(this.EntityDataModelHidden.Value).EntityModelFragment;
        }


        private void RegisterClientCallback()
        {
            // Defines the function named by ClientUpdateCallback; it writes the value into the
            // hidden field through jQuery and ignores undefined.
            var script = @"function updateDataModelCallback(val) { " +
        @" if(val != undefined) { " +
        @"$('#" + this.EntityDataModelHidden.ClientID + @"').val(val); " +
        @"} }";

            // Uses the ScriptManager when the page has one, so the script also reaches partial
            // postbacks; otherwise falls back to ClientScript.
            if (ScriptManager.GetCurrent(Page) != null)
                ScriptManager.RegisterClientScriptBlock(this.Page, typeof(Page), "EntityUpdateCallback", script, true);
            else
                this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "EntityUpdateCallback", script, true);
        }


        void IDashboardStateStore.StoreDashboard(Dashboard dashboard)
        {
            // Tracking starts right after storing, so the new dashboard is persisted to view
            // state.
            this.dashboardState.Dashboard = dashboard;
            ((IStateManager)this.dashboardState).TrackViewState();
        }

        Control IEntityModelClient.ClientValueInputControl
        {
            get { return EntityDataModelHidden; }
        }

        string IEntityModelClient.ClientUpdateCallback
        {
            get { return "updateDataModelCallback"; }
        }


        private class DashboardResolutionService: IComponentResolutionService
        {
            private readonly Guid dashboardId;
            private readonly ComponentPage<Dashboard> page;

            public DashboardResolutionService(ComponentPage<Dashboard> componentPage)
            {
                // A missing or unparsable query value leaves Guid.Empty, and GetComponent then
                // throws unless exactly one dashboard has that id.
                if (!GuidUtil.TryParse(componentPage.Request.QueryString["dashboardId"], out this.dashboardId))
                {
                    this.dashboardId = Guid.Empty;
                }

                this.page = componentPage;
            }

            public object GetComponent(IComponentDesignerHost host, object parent)
            {
                return ((WorkflowSpace)parent).Extensions.Find<IWorkflowSpaceDashboardExtension>().Dashboards.Single(m => m.Id == dashboardId);

            }
            string IComponentResolutionService.BaseQuery
            {
                get
                {
                    // Carries the resolved id back as a query string, e.g. "dashboardId=" followed
                    // by the Guid's default hyphenated form.
                    return "dashboardId=" + dashboardId;
                }
            }
        }

    }
}
