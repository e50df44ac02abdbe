/*
 * Dialog page that always shows WorkflowSharingView, whatever view the query string names, and
 * keeps the doctype and compatibility meta strings in two literals.
 */
using SelleZo.Sequence.Client.Web;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Runtime.Web.UI
{
    public partial class WorkflowSharing : RuntimeDialogBasePage
    {
        protected override string IEUserAgentCompatibility
        {
            get { return IECompatModeLiteral.Text; }
            set { IECompatModeLiteral.Text = value; }
        }

        protected override string DocumentType
        {
            get { return DocumentTypeLiteral.Text; }
            set { DocumentTypeLiteral.Text = value; }
        }

        protected override string ViewName => "WorkflowSharingView";
    }
}
