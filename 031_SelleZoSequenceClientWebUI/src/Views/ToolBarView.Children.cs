using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Client.Views;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
    public partial class ToolBarView : System.Web.UI.Control, System.Web.UI.INamingContainer, IToolBarUIView
    {
        /// <summary>
        /// The window managers of the two Rad versions that hold the dialog windows of the
        /// tool bar's open-dialog items; PreRender shows only the one of the page's version.
        /// </summary>
        private RadWindowManager windowManager;
        private RadWindowManager windowManager8;

        /// <summary>
        /// The tool bar is built from the model it has when the children are created, so
        /// DataContext must be set before.
        /// </summary>
        protected override void CreateChildControls()
        {
            Controls.Clear();

            toolBar = new ToolBarViewToolBar(model, this);
            toolBar.ID = "tb";
            Controls.Add(toolBar);

            windowManager = new RadWindowManager();
            windowManager.ID = "wm";
            Controls.Add(windowManager);

            windowManager8 = new RadWindowManager();
            windowManager8.ID = "wm8";
            Controls.Add(windowManager8);
        }
    }
}
