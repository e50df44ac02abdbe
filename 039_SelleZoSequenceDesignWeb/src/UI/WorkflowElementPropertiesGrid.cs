/*
 * Properties panel that shows the current workflow element in a property grid and writes edits
 * back through an edit context. The grid asks for its object through RetrieveSelectedObject, which
 * returns the designer host's element. The first value change requests an edit context from the
 * host and moves the grid onto that context's root element. Each completed change submits the
 * context and, for Name, Description or Text, registers script that tells the parent window's
 * diagram the new value. Async postback errors reach the client through a ScriptManager handler
 * attached at LoadComplete, and the context is disposed with the control.
 */
using System;
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.ComponentModel.Subscription;

namespace SelleZo.Sequence.Design.Web.UI
{
    public class WorkflowElementPropertiesGrid : WorkflowElementDesignerView<WorkflowElement>
    {
        /// <summary>
        /// Null until the first property edit. One context then serves later edits in this request,
        /// and Dispose releases it.
        /// </summary>
        private WorkflowEditContext ctx;
        protected ScriptManager PageScriptManager;
        protected PropertyGrid PropertyGridControl;

        public WorkflowElementPropertiesGrid()
        {
        }

        public PropertyGridSort PropertySort
        {
            get
            {
                // EnsureChildControls runs CreateChildControls first, so the grid's handlers are
                // wired before its sort is read or set.
                EnsureChildControls();
                return PropertyGridControl.PropertySort;
            }
            set
            {
                EnsureChildControls();
                PropertyGridControl.PropertySort = value;
            }
        }

        public override void Dispose()
        {
            if (ctx != null)
                ctx.Dispose();
            base.Dispose();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            PropertyGridControl.RetrieveSelectedObject += new EventHandler(OnRetrieveSelectedObject);
            PropertyGridControl.PropertyValueChanging += new EventHandler<PropertyValueChangingEventArgs>(OnPropertyValueChanging);
            PropertyGridControl.PropertyValueChanged += new EventHandler<PropertyValueChangedEventArgs>(OnPropertyValueChanged);
            // The ScriptManager hookup is deferred to LoadComplete, and that handler detaches
            // itself so it runs only once.
            Page.LoadComplete += new EventHandler(OnPageLoadComplete);
        }

        private void OnPageLoadComplete(object sender, EventArgs e)
        {
            // Removing with a new delegate works because delegate equality compares target and
            // method.
            Page.LoadComplete -= new EventHandler(OnPageLoadComplete);

            // verify asynchronous postback error handler
            ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
            // A page without a ScriptManager fails at load rather than losing async error
            // reporting.
            if (scriptManager == null)
                throw new InvalidOperationException("ScriptManager is required.");
            scriptManager.AsyncPostBackError += new EventHandler<AsyncPostBackErrorEventArgs>(OnAsyncPostBackError);
        }

        protected void OnRetrieveSelectedObject(object sender, EventArgs e)
        {
            IWorkflowElementDesignerHost host = GetService<IWorkflowElementDesignerHost>();
            PropertyGridControl.SelectedObject = host.WorkflowElement;
        }

        protected void OnAsyncPostBackError(object sender, AsyncPostBackErrorEventArgs e)
        {
            // A validation error is cleared from the context so it is not handled as an unhandled
            // error. For every error, the message is still sent to the client and the grid is
            // refreshed.
            if (e.Exception is SelleZo.Sequence.ComponentModel.ValidationException)
                HttpContext.Current.ClearError();
            ScriptManager.GetCurrent(Page).AsyncPostBackErrorMessage = e.Exception.Message;
            PropertyGridControl.OnRefreshGrid();
        }

        /// <summary>
        /// Reloads two frames of the parent window; the script's catch ignores failures such as a
        /// missing frame.
        /// </summary>
        private void OnRefreshView(object sender, EventArgs e)
        {
            ScriptManager.RegisterClientScriptBlock(
                Page,
                typeof(Page),
                "RefreshView",
                @"
try
{
    window.parent.frames['DiagramWindow'].location.reload();
    window.parent.frames['ActivitiesTabSolutionTab'].location.reload();
}
catch(e) { }
",
                true);
        }

        private void OnPropertyValueChanging(object sender, PropertyValueChangingEventArgs e)
        {
            if (ctx == null)
            {
                IWorkflowElementDesignerHost service = GetService<IWorkflowElementDesignerHost>();
                ctx = service.RequestEditContext();
                // From now on, edits apply to the object the context tracks, and the changed
                // handler submits them.
                PropertyGridControl.SetSelectedObject(ctx.RootWorkflowElement, false);
            }
        }

        private void OnPropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (ctx != null)
            {
                // Runs only once a context exists, so a change raised without a preceding changing
                // event submits nothing.
                ctx.SubmitChanges();

                object value = e.Property.GetValue(((PropertyGrid)sender).SelectedObject);
                // The first present parameter among activityId, commentId, swimlaneId and
                // workflowId identifies the element to the diagram.
                string elementId = Request.QueryString["activityId"] ?? Request.QueryString["commentId"] ?? Request.QueryString["swimlaneId"] ?? Request.QueryString["workflowId"];

                if (e.Property.Name == "Name" || e.Property.Name == "Description" || e.Property.Name == "Text")
                {
                    string js = String.Format("window.parent.DiagramWindow.OnPropertyValueChanged('{0}', '{1}', '{2}');", e.Property.Name, HttpUtility.JavaScriptStringEncode(Convert.ToString(value)), HttpUtility.JavaScriptStringEncode(elementId));
                    ScriptManager.RegisterClientScriptBlock(Page, typeof(Page), "PropertyValueChanged", js, true);
                }
            }
        }

    }
}
