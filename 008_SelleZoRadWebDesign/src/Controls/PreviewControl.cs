using System.Drawing;
using System.Globalization;
using System.IO;
using HtmlTextWriter = System.Web.UI.HtmlTextWriter;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// The preview pane of the layout wizards: a caption (LabelText) over a browser that shows the
    /// HTML a control renders, styled with PreviewCustomCss.
    /// </summary>
    public class PreviewControl : UserControl
    {
        private readonly Label label;
        private readonly WebBrowser browser;

        public PreviewControl()
        {
            label = new Label();
            browser = new WebBrowser();
            SuspendLayout();
            label.Dock = DockStyle.Top;
            label.Height = 18;
            browser.Dock = DockStyle.Fill;
            browser.ScriptErrorsSuppressed = true;
            browser.AllowNavigation = false;
            Controls.Add(browser);
            Controls.Add(label);
            ResumeLayout(false);
        }

        public string LabelText
        {
            get { return label.Text; }
            set { label.Text = value; }
        }

        /// <summary>Styles added to the previewed page.</summary>
        public string PreviewCustomCss { get; set; }

        /// <summary>The HTML the control renders, in a page with <see cref="PreviewCustomCss"/>.</summary>
        public string GetPreviewHtml(System.Web.UI.Control control)
        {
            StringWriter writer = new StringWriter(CultureInfo.InvariantCulture);
            using (HtmlTextWriter htmlWriter = new HtmlTextWriter(writer))
            {
                control.RenderControl(htmlWriter);
            }
            return "<html><head><style type=\"text/css\">" + (PreviewCustomCss ?? string.Empty)
                + "</style></head><body>" + writer + "</body></html>";
        }

        /// <summary>Shows the HTML the control renders.</summary>
        public void ShowPreview(System.Web.UI.Control control)
        {
            browser.DocumentText = GetPreviewHtml(control);
        }
    }
}
