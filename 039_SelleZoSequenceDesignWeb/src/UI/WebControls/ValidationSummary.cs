/*
 * Extends the standard validation summary so that, when ShowMessageBox is on, the collected error
 * text is also shown after normal rendering. Render gathers messages from the invalid validators
 * in this control's ValidationGroup through GetErrorMessages, formats them by DisplayMode, and
 * hands the text to an IUIService when the page provides one through IServiceProviderEx. Otherwise
 * it writes a script that shows the text in a browser alert once the window has loaded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    [Themeable(true)]
    public class ValidationSummary : System.Web.UI.WebControls.ValidationSummary
    {
        public ValidationSummary()
        {

        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);

            if (ShowMessageBox)
            {
                // A disabled summary and a group with no invalid validators both end rendering
                // without a message.
                if (!base.Enabled)
                {
                    return;
                }
                bool hasErrors;
                string[] errorMessages = this.GetErrorMessages(out hasErrors);
                if (!hasErrors)
                {
                    return;
                }
                StringBuilder stringBuilder = new StringBuilder();
                // The header leads the text on its own line, even when no validator supplied a
                // message.
                if (!string.IsNullOrEmpty(base.HeaderText))
                {
                    stringBuilder.Append(base.HeaderText);
                    stringBuilder.Append("\r\n");
                }
                if (errorMessages != null && errorMessages.Length > 0)
                {
                    int length = errorMessages.Length;
                    for (int i = 0; i < errorMessages.Length; i++)
                    {
                        switch (base.DisplayMode)
                        {
                            // Example with header "Errors:" and messages "A" and "B": List gives
                            // "Errors:\r\nA\r\nB\r\n", SingleParagraph gives "Errors:\r\nA B ",
                            // and the default bullet form gives "Errors:\r\n- A\r\n- B\r\n".
                            case System.Web.UI.WebControls.ValidationSummaryDisplayMode.List:
                                {
                                    stringBuilder.Append(errorMessages[i]);
                                    if (i >= length)
                                    {
                                        continue;
                                    }
                                    stringBuilder.Append("\r\n");
                                    continue;
                                }
                            case System.Web.UI.WebControls.ValidationSummaryDisplayMode.SingleParagraph:
                                {
                                    stringBuilder.Append(errorMessages[i]);
                                    stringBuilder.Append(" ");
                                    continue;
                                }
                            default:
                                {
                                    stringBuilder.Append("- ");
                                    stringBuilder.Append(errorMessages[i]);
                                    if (i < length)
                                    {
                                        stringBuilder.Append("\r\n");
                                    }
                                    continue;
                                }
                        }
                    }
                }
                // Nothing is shown when there is neither a header nor a message, such as invalid
                // validators with empty messages and no header.
                if (stringBuilder.ToString().Length > 0)
                {
                    IUIService ui = null;
                    // A page that does not implement IServiceProviderEx, or that returns no
                    // IUIService, takes the script path.
                    Runtime.IServiceProviderEx designerHost = this.Page as Runtime.IServiceProviderEx;
                    if (designerHost != null)
                        ui = designerHost.GetService<IUIService>();
                    if (ui != null)
                        ui.ShowError(stringBuilder.ToString());
                    else
                    {
                        writer.WriteLineNoTabs("<script type=\"text/javascript\">");
                        writer.WriteLineNoTabs("<!--//");
                        // The earlier onload handler is saved and called first inside the new one,
                        // so handlers already on the page still run before the alert.
                        writer.WriteLine("var __sqValidatorSavedWindowOnload = window.onload;");
                        writer.WriteLine("window.onload = function()");
                        writer.WriteLine("{");
                        writer.WriteLine("if (__sqValidatorSavedWindowOnload != null) { __sqValidatorSavedWindowOnload(); }");
                        writer.Write("alert(");
                        // The text, which can hold line breaks, goes through
                        // JsUtil.EncloseJsValueString before it becomes the alert argument.
                        writer.Write(SelleZo.Sequence.Web.Utility.JsUtil.EncloseJsValueString(stringBuilder.ToString()));
                        writer.Write(");");
                        writer.Write("}");
                        writer.WriteLineNoTabs("//-->");
                        writer.WriteLineNoTabs("</script>");
                    }
                }
            }
        }

        private string[] GetErrorMessages(out bool hasErrors)
        {
            // Stays null when no invalid validator has a message, and Render then lists nothing.
            string[] errorMessages = null;
            hasErrors = false;
            int messageCount = 0;
            // Two passes over the validators: the first sets hasErrors for any invalid one and
            // counts those with a message, and the second copies those messages in page order into
            // an array of exactly that size. Example: three invalid validators, one with an empty
            // message, give hasErrors true and a two-element array.
            ValidatorCollection validators = base.Page.GetValidators(this.ValidationGroup);
            for (int i = 0; i < validators.Count; i++)
            {
                IValidator item = validators[i];
                if (!item.IsValid)
                {
                    hasErrors = true;
                    if (item.ErrorMessage.Length != 0)
                    {
                        messageCount++;
                    }
                }
            }
            if (messageCount != 0)
            {
                errorMessages = new string[messageCount];
                int messageIndex = 0;
                for (int j = 0; j < validators.Count; j++)
                {
                    IValidator validator = validators[j];
                    if (!validator.IsValid)
                    {
                        if (!string.IsNullOrEmpty(validator.ErrorMessage))
                        {
                            errorMessages[messageIndex] = string.Copy(validator.ErrorMessage);
                            messageIndex++;
                        }
                    }
                }
            }
            return errorMessages;
        }
    }
}
