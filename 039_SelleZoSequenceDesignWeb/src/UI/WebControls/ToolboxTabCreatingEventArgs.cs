/*
 * Cancelable event data carrying the ToolboxTab about to be created; the one-argument constructor
 * starts with Cancel false, and the other lets the caller set it.
 */
using System.ComponentModel;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    public class ToolboxTabCreatingEventArgs : CancelEventArgs
    {
        private ToolboxTab tab;

        public ToolboxTabCreatingEventArgs(ToolboxTab tab)
            : base(false)
        {
            this.tab = tab;
        }

        public ToolboxTabCreatingEventArgs(ToolboxTab tab, bool cancel):
            base(cancel)
        {
            this.tab = tab;
        }

        public ToolboxTab Tab
        {
            get { return this.tab; }
        }
    }
}
