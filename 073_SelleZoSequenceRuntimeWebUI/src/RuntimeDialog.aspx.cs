/*
 * Dialog page whose doctype and compatibility meta strings are kept in two literals; since
 * ViewName is not overridden, the explorer view comes from the view query value.
 */
using SelleZo.Sequence.Client.Web;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Runtime.Web.UI
{
    public partial class RuntimeDialog : RuntimeDialogBasePage
    {
        protected override string IEUserAgentCompatibility {
            get { return IECompatModeLiteral.Text; }
            set { IECompatModeLiteral.Text = value; }
        }

        protected override string DocumentType {
            get { return DocumentTypeLiteral.Text; }
            set { DocumentTypeLiteral.Text = value; }
        }
    }
}
