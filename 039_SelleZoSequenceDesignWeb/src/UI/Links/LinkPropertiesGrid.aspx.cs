/*
 * Turns the Guid in the "linkId" query-string value into the workflow link that the base page
 * shows in its properties grid, and supplies no element at all when that value parses to
 * Guid.Empty.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Links
{
    public partial class LinkPropertiesGrid : WorkflowPageBase<Link>
    {
        public const string LinkIdKey = "linkId";

        protected System.Guid LinkId
        {
            get
            {
                var id = System.Guid.Empty;
                GuidUtil.TryParse(Request.QueryString[LinkIdKey], out id);
                return id;
            }
        }

        protected override Link GetWorkflowElement(IWorkflowDesignService service)
        {
            // LinkId parses the query string again on every read, so this test and the lookup
            // below each parse it separately.
            if (LinkId != System.Guid.Empty)
                return Workflow.GetLink(LinkId);

            return null;
        }
    }
}
