/*
 * Page class holding the form and the preview control declared in its markup.
 */
using System.Web.UI.HtmlControls;

namespace SelleZo.Sequence.DataStreams.Design.Views
{
    public class DashboardPreview : DataStreamBasePage
    {
        protected HtmlForm DashboardForm;
        protected DashboardPreviewControl DashboardPreviewControl;
    }
}
