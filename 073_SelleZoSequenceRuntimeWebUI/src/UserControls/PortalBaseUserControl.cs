/*
 * Gives derived user controls text-direction helpers by reading the current globalization
 * direction and mapping it to paired "left"/"right" alignment words, where UnAlign is always the
 * side opposite Align.
 */
using SelleZo.Sequence.Globalization;
using System.Web.UI;

namespace SelleZo.Sequence.Runtime.Web.UI.UserControls
{
    /// <summary>
    /// Represents a generic base user control for Portal web user controls.
    /// </summary>
    public abstract class PortalBaseUserControl : System.Web.UI.UserControl
    {
        /// <summary>
        /// Read from GlobalizationInfo.Current on each access rather than stored, so both alignment
        /// properties follow the current context.
        /// </summary>
        protected bool LeftToRight
        {
            get
            {
                return GlobalizationInfo.Current.IsLeftToRight;
            }
        }

        /// <summary>
        /// A right-to-left context yields "right" here.
        /// </summary>
        protected string Align
        {
            get
            {
                if (!this.LeftToRight)
                {
                    return "right";
                }
                else
                {
                    return "left";
                }
            }
        }

        /// <summary>
        /// A right-to-left context yields "left" here.
        /// </summary>
        protected string UnAlign
        {
            get
            {
                if (this.LeftToRight)
                {
                    return "right";
                }
                else
                {
                    return "left";
                }
            }
        }
    }
}
