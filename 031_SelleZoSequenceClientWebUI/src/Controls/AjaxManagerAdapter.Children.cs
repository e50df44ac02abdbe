namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    using SelleZo.Rad.Web.UI;

    public sealed partial class AjaxManagerAdapter : System.Web.UI.Control
    {
        /// <summary>
        /// The AJAX managers of the two Rad versions; PreRender shows only the one of the page's
        /// version.
        /// </summary>
        private RadAjaxManager radAjaxManager;
        private RadAjaxManager radAjaxManager8;

        protected override void CreateChildControls()
        {
            Controls.Clear();

            radAjaxManager = new RadAjaxManager();
            radAjaxManager.ID = "am";
            Controls.Add(radAjaxManager);

            radAjaxManager8 = new RadAjaxManager();
            radAjaxManager8.ID = "am8";
            Controls.Add(radAjaxManager8);
        }
    }
}
