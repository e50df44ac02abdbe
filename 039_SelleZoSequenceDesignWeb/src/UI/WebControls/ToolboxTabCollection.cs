/*
 * Control collection that accepts only ToolboxTab instances, checking them in both Add and AddAt,
 * and returns its entries typed as ToolboxTab.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    public class ToolboxTabCollection : ControlCollection
    {
        public ToolboxTabCollection(Control owner)
            : base(owner)
        {

        }

        public ToolboxTab this[int i]
        {
            // The cast holds for every entry added through the overridden Add or AddAt.
            get { return (ToolboxTab)base[i]; }
        }

        public override void Add(Control tab)
        {
            // A null argument also fails this test and raises ArgumentException rather than
            // ArgumentNullException.
            if (!(tab is ToolboxTab))
            {
                throw new System.ArgumentException("Controls added to a ToolboxTabCollection must be of type ToolboxTab.");
            }
            else
            {
                base.Add(tab);
            }
        }

        public override void AddAt(int index, Control tab)
        {
            if (!(tab is ToolboxTab))
            {
                throw new System.ArgumentException("Controls added to a ToolboxTabCollection must be of type ToolboxTab.");
            }
            else
            {
                base.AddAt(index, tab);
            }
        }
    }
}
