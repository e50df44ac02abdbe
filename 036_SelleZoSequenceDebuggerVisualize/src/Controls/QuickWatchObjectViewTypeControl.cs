using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.DebuggerVisualizers;

namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI.Controls
{
    /// <summary>
    /// Renders QuickWatch type name.
    /// This class does not use viewstate because in the page table the control is created new every post back.
    /// </summary>
    public class QuickWatchObjectViewTypeControl : Label
    {
        private object dataItem;

        public QuickWatchObjectViewTypeControl()
        {

        }

        public override void DataBind()
        {
            this.dataItem = this.Page.GetDataItem();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            DebuggeeObjectView view = dataItem as DebuggeeObjectView;

            if (view == null)
            {
                // Text is encoded here instead of in Label because Label writes Text raw; the
                // placeholder entity is left unencoded on purpose.
                Text = "&#160;";
            }
            else
            {
                string s = view.Type;
                Text = HttpUtility.HtmlEncode(s);
                // The tooltip carries the raw type name and is encoded when the attribute is
                // written.
                ToolTip = s;
            }

            base.Render(writer);
        }
    }
}
