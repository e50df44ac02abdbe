using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.DebuggerVisualizers;

namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI.Controls
{
    /// <summary>
    /// Renders QuickWatch member name.
    /// This class does not use viewstate because in the page table the control is created new every post back.
    /// </summary>
    public class QuickWatchObjectViewNameControl : Literal
    {
        private object dataItem;

        public QuickWatchObjectViewNameControl()
        {

        }

        public override void DataBind()
        {
            // The data item is captured at bind time because it is no longer available when the
            // control renders.
            this.dataItem = this.Page.GetDataItem();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            DebuggeeObjectView view = dataItem as DebuggeeObjectView;

            if (view == null)
            {
                // A non-breaking space keeps an empty table cell from collapsing.
                writer.Write("&#160;");
            }
            else
            {
                writer.WriteEncodedText(view.Name);
            }
        }
    }
}
