using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.Forms.Core
{
    /// <summary>
    /// Defines the options that can be used when the form template dialog box opens.
    /// </summary>
    public class FormTemplateOpenWindowOptions : OpenWindowOptions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FormTemplateOpenWindowOptions" /> class.
        /// </summary>
        /// <param name="owner">The owner of the window.</param>
        public FormTemplateOpenWindowOptions(System.Web.UI.Control owner) : base(owner)
        {
            // Opens the design studio page centered, without browser chrome, resizable and not
            // modal.
            Url = "~/Web/UI/UXStudio/Default.aspx";
            this.Center = true;
            this.ShowToolBar = false;
            this.ShowLocation = false;
            this.ShowDirectories = false;
            this.ShowStatusBar = false;
            this.ShowMenuBar = false;
            this.Scrollable = true;
            this.Resizable = true;
            this.CopyHistory = false;
            this.UsingModalOpener = false;
            // Evaluated in the browser: the window is 100 pixels narrower and shorter than the
            // available screen.
            this.WidthScript = "(screen.availWidth - 100) + " + JsUtil.EncloseJsValueString("px");
            this.HeightScript = "(screen.availHeight- 100) + " + JsUtil.EncloseJsValueString("px");
        }
    }
}
