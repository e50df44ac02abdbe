/*
 * A link-button tab whose Selected flag is kept in view state with a default of false, so it
 * survives postbacks.
 */
namespace SelleZo.Sequence.Design.Web.UI.WebControls {
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web.UI;

    public class TabStripItem : LinkButton {

        public bool Selected {
            get {
                return this.ViewState.Get<bool>("Selected", false);
            }
            set {
                this.ViewState.Set<bool>("Selected", value);
            }
        }
    }
}
