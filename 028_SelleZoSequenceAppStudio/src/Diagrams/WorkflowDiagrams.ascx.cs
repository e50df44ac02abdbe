/*
 * Prepares the client side of the workflow diagrams UI at pre-render. It links the stylesheet,
 * includes the diagram script and emits a block defining workflowId, diagramName, diagramId and
 * isReadOnly. Workflow is null without a workflowId, yet pre-render dereferences it, so the page
 * must supply a valid one.
 */
namespace SelleZo.Sequence.AppStudio.Diagrams
{
    using System;
    using System.Web;
	using System.Web.UI.HtmlControls;
	using SelleZo.Sequence.Design.Web.UI;
	using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Web.Utility;
	using SelleZo.Sequence.Runtime;

    public partial class WorkflowDiagrams : SequenceUserControl
    {
		private bool Initialized
		{
			// Kept for the current request only, so the stylesheet and scripts are added once per
			// response, including on each postback.
			get { return this.initialized; }
			set { this.initialized = value; }
		}

		private bool initialized;

		private Guid WorkflowId
		{
			get
			{
				Guid workflowId;
				return GuidUtil.TryParse(Request.QueryString["workflowId"], out workflowId) ? workflowId : Guid.Empty;
			}
		}

		private Workflow Workflow
		{
			get
			{
				if (WorkflowId == Guid.Empty)
				{
					return null;
				}

				// Loaded anew on each access; OnPreRender reads it twice.
				return this.GetService<IWorkflowDefinitionService>().GetWorkflow(WorkflowId);
			}
		}

		public bool IsReadOnly { get; internal set; }

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (!this.Initialized)
			{
				var link = new HtmlLink();
				link.Href = UrlUtility.GetFingerprint("~/Web/UI/AppStudio/Resources/Styles/workflowdiagram.css");
				link.Attributes["rel"] = "stylesheet";
				link.Attributes["type"] = "text/css";

				this.Page.Header.Controls.Add(link);
				this.Page.ClientScript.RegisterClientScriptInclude(typeof(System.Web.UI.Page), "workflowdiagramjs", VirtualPathUtility.ToAbsolute("~/Web/UI/AppStudio/Resources/js/WorkflowDiagrams.min.js") + "?v=20150625");

				// The name is JavaScript-encoded because it sits inside single quotes, and the
				// boolean is lower-cased so True becomes the literal true.
				this.Page.ClientScript.RegisterClientScriptBlock(
					this.GetType(),
					"variables",
					string.Format(
@"var workflowId = '{0}';
var diagramName = '{1}';
var diagramId = '{2}';
var isReadOnly = {3};",
						this.WorkflowId,
						HttpUtility.JavaScriptStringEncode(this.Workflow.Name),
						this.Workflow.Diagram.Id,
                        this.IsReadOnly.ToString().ToLowerInvariant()),
					true);

				this.Initialized = true;
			}
		}
    }
}
