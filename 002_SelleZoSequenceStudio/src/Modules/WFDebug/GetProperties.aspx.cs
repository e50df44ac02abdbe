/*
 * Shows the debugging properties of one workflow element in a property grid: the workflow instance
 * itself, a link, a container diagram element or an activity. OnPreInit reads all identifiers from
 * the request before the base page's own pre-init runs, so WorkflowId and WorkflowInstanceId are
 * set before Workflow and WorkflowInstance are used. When the grid raises RetrieveSelectedObject,
 * the handler branches on objectType. It reads the DebuggingTypeDescriptionProviderAttribute of
 * the element's runtime type, creates the provider that attribute names through reflection, and
 * gives the grid the descriptor the provider returns. Errors during async postbacks reach the
 * client as the exception message.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using WebUtility = System.Web.HttpUtility;

using Diag = SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Designer.ConfigurationManagement;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Design.Web.UI;


namespace SelleZo.Sequence.Studio.Modules.WFDebug
{
    public class GetProperties : BasePages.WorkflowInstancePage
    {
        /// <summary>
        /// Selects the branch in debuggingPropertyGrid_RetrieveSelectedObject; Guid.Empty means the
        /// workflow instance itself.
        /// </summary>
        protected Guid objectType = Guid.Empty;
        private Guid activityId = Guid.Empty;
        private long activityInstanceId;
        private Guid linkId = Guid.Empty;
        private long messageInstanceId;
        private Guid diagramId = Guid.Empty;
        protected int redirectMode = 1;
        protected short MessageType = 1;
        protected int IsQueue;
        protected int ActType;

        protected HtmlForm Form1;
        protected ScriptManager pageScriptManager;
        protected HtmlGenericControl Properties;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.PropertyGrid debuggingPropertyGrid;

        #region Web Form Designer generated code
        /// <summary>
        /// InitPage runs before base.OnPreInit so the base page's WorkflowId and WorkflowInstanceId
        /// are assigned before its own pre-init logic runs.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {

            InitPage();
            base.OnPreInit(e);
        }

        private void InitPage()
        {
            // Optional identifiers fall back through Util.NVL to Guid.Empty or 0, and the later
            // branches treat those values as not given. workflowId and objectType have no
            // fallback: the Guid constructor throws when either is missing or malformed. A missing
            // workflowInstanceId becomes 0 through Convert.ToInt64.
            activityId = Util.NVL((Object)(Request["activityId"]), Guid.Empty);
            activityInstanceId = Util.NVL(Request["activityInstanceId"], (Int64)0);
            WorkflowInstanceId = Convert.ToInt64(Request["workflowInstanceId"]);
            WorkflowId = new Guid(Request["workflowId"]);
            objectType = new Guid(Request["objectType"]);
            messageInstanceId = Util.NVL(Request["messageInstanceId"], (Int64)0);
            linkId = Util.NVL((Object)(Request["linkId"]), Guid.Empty);
            diagramId = Util.NVL((Object)(Request["diagramId"]), Guid.Empty);
        }

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {

        }


        #endregion

        #region Async Control Refresh

        protected void OnAsyncPostBackError(object sender, AsyncPostBackErrorEventArgs e)
        {
            // Replaces the default error text sent to the client with the exception's own message.
            pageScriptManager.AsyncPostBackErrorMessage = e.Exception.Message;
        }

        protected void debuggingPropertyGrid_RetrieveSelectedObject(object sender, EventArgs e)
        {
            if (objectType == Guid.Empty)
            {
                // workflow instance
                var workflowTypeService = Workflow.GetType();
                // The provider type is never referenced directly. The attribute on the runtime
                // type, inherited ones included because of the true argument, names the type;
                // Type.GetType resolves that name; and Activator builds the provider with its
                // parameterless constructor. The cast then requires the provider to derive from
                // the expected provider class.
                DebuggingTypeDescriptionProviderAttribute attribute = (DebuggingTypeDescriptionProviderAttribute)workflowTypeService.GetCustomAttributes(typeof(DebuggingTypeDescriptionProviderAttribute), true).FirstOrDefault();
                Type providerType = System.Type.GetType(attribute.TypeName);
                Diag.ComponentModel.WorkflowDebuggingTypeDescriptionProvider provider = (Diag.ComponentModel.WorkflowDebuggingTypeDescriptionProvider)Activator.CreateInstance(providerType);
                debuggingPropertyGrid.SelectedObject = provider.GetTypeDescriptor(WorkflowInstance);
            }
            else if (objectType == new Guid("00000000-0000-0000-0000-000000000201"))
            {
                // link
                if (linkId != Guid.Empty)
                {
                    // The workflow definition is searched first, and WorkflowElementHelper is used
                    // only when the link is not found there.
                    Link link = Workflow.GetLink(linkId) ?? WorkflowElementHelper.GetLink(linkId);

                    var elementType = link.GetType();
                    DebuggingTypeDescriptionProviderAttribute attribute = (DebuggingTypeDescriptionProviderAttribute)elementType.GetCustomAttributes(typeof(DebuggingTypeDescriptionProviderAttribute), true).FirstOrDefault();
                    Type providerType = System.Type.GetType(attribute.TypeName);
                    Diag.ComponentModel.LinkDebuggingTypeDescriptionProvider provider = (Diag.ComponentModel.LinkDebuggingTypeDescriptionProvider)Activator.CreateInstance(providerType);
                    debuggingPropertyGrid.SelectedObject = provider.GetTypeDescriptor(link);
                }
            }
            else if (objectType == new Guid("00000000-0000-0000-0000-000000000601"))
            {
                // diagram
                if (diagramId != Guid.Empty && activityId != Guid.Empty)
                {
                    WorkflowDiagram diagram = Workflow.GetChildDiagram(diagramId);

                    // Only the container element whose Id equals activityId is used;
                    // SingleOrDefault throws if more than one element matches.
                    SelleZo.Sequence.Diagrams.ContainerWorkflowDiagramElement containerElement = diagram.Elements.OfType<SelleZo.Sequence.Diagrams.ContainerWorkflowDiagramElement>().SingleOrDefault(c => c.Id == activityId);

                    var elementType = containerElement.GetType();
                    DebuggingTypeDescriptionProviderAttribute attribute = (DebuggingTypeDescriptionProviderAttribute)elementType.GetCustomAttributes(typeof(DebuggingTypeDescriptionProviderAttribute), true).FirstOrDefault();
                    Type providerType = System.Type.GetType(attribute.TypeName);
                    Diag.ComponentModel.ContainerWorkflowDiagramElementDebuggingTypeDescriptionProvider provider = (Diag.ComponentModel.ContainerWorkflowDiagramElementDebuggingTypeDescriptionProvider)Activator.CreateInstance(providerType);
                    debuggingPropertyGrid.SelectedObject = provider.GetTypeDescriptor(containerElement);
                }
            }
            else
            {
                // acticity
                if (activityId != Guid.Empty)
                {
                    // find activity
                    Activity act = Workflow.GetActivity(activityId) ?? WorkflowElementHelper.GetActivity(activityId);

                    ActivityInstance activityInstance = null;

                    var activityType = act.GetType();
                    DebuggingTypeDescriptionProviderAttribute attribute = (DebuggingTypeDescriptionProviderAttribute)activityType.GetCustomAttributes(typeof(DebuggingTypeDescriptionProviderAttribute), true).FirstOrDefault();
                    Type providerType = System.Type.GetType(attribute.TypeName);
                    Diag.ComponentModel.ActivityDebuggingTypeDescriptionProvider provider = (Diag.ComponentModel.ActivityDebuggingTypeDescriptionProvider)Activator.CreateInstance(providerType);

                    // An activityInstanceId of 0 means no instance was requested, so the
                    // descriptor is built with a null instance. Otherwise the instance is looked
                    // up among the workflow instance's own activity instances first and then
                    // through WorkflowElementHelper.
                    if (activityInstanceId != 0)
                    {
                        activityInstance = WorkflowInstance.ActivityInstances.FirstOrDefault(ai => ai.Id == activityInstanceId) ?? WorkflowElementHelper.GetActivityInstance(activityInstanceId);
                    }

                    debuggingPropertyGrid.SelectedObject = provider.GetTypeDescriptor(WorkflowInstance, activityInstance, act);
                }
            }
        }

        #endregion
    }
}
