/*
 * Renders a debuggee string as HTML-encoded text in a literal on the wizard's active page, opened
 * in an 800 by 600 resizable dialog. The text is filled in during Render itself, just before the
 * base render writes the output.
 */
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI.Common
{
    public partial class TextWebDebuggerVisualizer : SequencePage, IWebDebuggerVisualizer
    {
        protected override void Render(HtmlTextWriter writer)
        {
            Literal textLiteral = WizardForm.ActivePage.FindControl<Literal>("TextLiteral");

            // Any failure while reading the debuggee leaves the literal unchanged, and the page
            // still renders.
            try
            {
                var host = new WebVisualizerHost(Context, this);
                string debuggee = host.DebuggeeObject as string;
                // A null, non-string or empty debuggee leaves the literal as declared.
                if (!String.IsNullOrEmpty(debuggee))
                {
                    textLiteral.Text = HttpUtility.HtmlEncode(debuggee);
                }
            }
            catch
            {
            }

            base.Render(writer);
        }

        #region IWebDebuggerVisualizer Members

        WebDebuggerVisualizerDialogOptions IWebDebuggerVisualizer.GetModalDialogOptions(object debugeeObject)
        {
            return new TextWebDebuggerVisualizerDialogOptions();
        }

        #endregion
    }

    internal sealed class TextWebDebuggerVisualizerDialogOptions : WebDebuggerVisualizerDialogOptions
    {
        public TextWebDebuggerVisualizerDialogOptions()
        {
            Url = "~/Debugger/Visualizers/Common/TextWebDebuggerVisualizer.aspx";
            Width = Unit.Pixel(800);
            Height = Unit.Pixel(600);
            Scrollable = false;
            ShowStatusBar = false;
            ShowStatusBar = false;
            Resizable = true;
        }
    }
}
