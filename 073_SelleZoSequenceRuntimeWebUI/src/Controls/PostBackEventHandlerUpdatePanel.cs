/*
 * An update panel that forwards the postback events it receives to the nearest ancestor
 * implementing IPostBackEventHandler. Postbacks aimed at the panel therefore reach the containing
 * control, and they are dropped when no such ancestor exists.
 */
using System.Web.UI;


namespace SelleZo.Sequence.Runtime.Web.UI.Controls
{
    public class PostBackEventHandlerUpdatePanel : UpdatePanel, IPostBackEventHandler
    {
        public void RaisePostBackEvent(string eventArgument)
        {
            IPostBackEventHandler target = FindParent();
            if (target != null)
            {
                target.RaisePostBackEvent(eventArgument);
            }
        }

        /// <summary>
        /// Walks up from the direct parent and returns the first ancestor that implements the
        /// interface, or null at the top of the tree.
        /// </summary>
        private IPostBackEventHandler FindParent()
        {
            var p = this.Parent;

            if (p is IPostBackEventHandler) return p as IPostBackEventHandler;

            while (p != null)
            {
                if (p.Parent is IPostBackEventHandler) return p.Parent as IPostBackEventHandler;

                p = p.Parent;
            }
            return null;
        }
    }
}
