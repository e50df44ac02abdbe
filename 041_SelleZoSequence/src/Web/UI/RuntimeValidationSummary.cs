/*
 * Extends the standard validation summary so that, once its normal markup is written, the messages
 * of failed page validators can also appear in a browser alert when ShowMessageBox is set. Render
 * collects the messages through GetErrorMessages, joins them with the optional header in the
 * layout chosen by DisplayMode, and passes the text to ShowMessage. ShowMessage registers a
 * startup script through the page's ScriptManager if there is one, and through the page's
 * ClientScript otherwise.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Globalization;
using System.Web.UI.WebControls;
using System.Web;

namespace SelleZo.Sequence.Web.UI
{
    /// <summary>
    /// Validation summary control to be used on runtime pages
    /// </summary>
    [Themeable(true)]
	public class RuntimeValidationSummary : ValidationSummary
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="RuntimeValidationSummary"/> class.
        /// </summary>
        public RuntimeValidationSummary()
        { }

        /// <summary>
        /// Sends server control content to a provided <see cref="T:System.Web.UI.HtmlTextWriter"/> object, which writes the content to be rendered on the client.
        /// </summary>
        /// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"/> object that receives the server control content.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // The base summary is rendered first, so the usual inline markup is written whatever
            // happens with the message box.
            base.Render(writer);

            if (ShowMessageBox)
            {
                if (!Enabled)
                    return;

                // anyErrors can be true while the array is null, when every failing validator has
                // an empty message; the alert then carries only the header, if one is set.
                bool anyErrors;
                string[] errorMessages = GetErrorMessages(out anyErrors);
                if (!anyErrors)
                    return;

                StringBuilder sb = new StringBuilder();

                if (!string.IsNullOrEmpty(HeaderText))
                {
                    sb.Append(HeaderText);
                    sb.Append("\r\n");
                }

                if (errorMessages != null && errorMessages.Length > 0)
                {
                    int length = errorMessages.Length;

                    // Example with header "Fix:" and messages "A" and "B": BulletList (the default
                    // branch) gives "Fix:\r\n- A\r\n- B\r\n", List gives "Fix:\r\nA\r\nB\r\n", and
                    // SingleParagraph gives "Fix:\r\nA B ".
                    for (int i = 0; i < errorMessages.Length; i++)
                    {
                        switch (DisplayMode)
                        {
                            case ValidationSummaryDisplayMode.List:
                                sb.Append(errorMessages[i]);
                                if (i < length)
                                    sb.Append("\r\n");
                                break;
                            case ValidationSummaryDisplayMode.SingleParagraph:
                                sb.Append(errorMessages[i]);
                                sb.Append(" ");
                                break;
                            default:
                                sb.Append("- ");

                                sb.Append(errorMessages[i]);
                                if (i < length)
                                    sb.Append("\r\n");
                                break;
                        }
                    }
                }

                // With no header and no messages the builder stays empty and no script is
                // registered.
                if (sb.ToString().Length > 0)
                {
                    this.ShowMessage(sb.ToString());
                }
            }
        }

        /// <summary>
        /// Works in two passes over the validators of this ValidationGroup: the first sets
        /// hasErrors for any failing validator and counts those with a message, the second fills an
        /// array of exactly that size.
        /// </summary>
        private string[] GetErrorMessages(out bool hasErrors)
        {
            string[] result = null;
            hasErrors = false;

            int errorCount = 0;
            ValidatorCollection validators = this.Page.GetValidators(this.ValidationGroup);

            for (int i = 0; i < validators.Count; i++)
            {
                IValidator validator = validators[i];

                if (!validator.IsValid)
                {
                    hasErrors = true;

                    if (validator.ErrorMessage.Length != 0)
                    {
                        errorCount++;
                    }
                }
            }
            // Returns null rather than an empty array when no failing validator has a message.
            if (errorCount != 0)
            {
                result = new string[errorCount];

                int errorIndex = 0;

                for (int i = 0; i < validators.Count; i++)
                {
                    IValidator validator = validators[i];

                    if (!(validator.IsValid) && !string.IsNullOrEmpty(validator.ErrorMessage))
                    {
                        result[errorIndex] = string.Copy(validator.ErrorMessage);
                        errorIndex++;
                    }
                }
            }

            return result;
        }

        private void ShowMessage(string message)
        {
            string finalMessage = message ?? string.Empty;

            // Text longer than 1024 characters is cut to 1020 characters plus the four characters
            // "\n...", so the result is exactly 1024.
            if (finalMessage.Length > 1024)
            {
                finalMessage = finalMessage.Substring(0, 1020) + "\n...";
            }

            // The script key is a hash of the untruncated message, so the same text gives the same
            // key and its alert is registered once per request.
            ScriptManager sm = ScriptManager.GetCurrent(this.Page);

            if (sm != null)
            {
                // JavaScriptStringEncode with true adds the surrounding quotes, and the 100 ms
                // timeout lets the page finish loading before the alert opens.
                ScriptManager.RegisterStartupScript(this, this.GetType(),
                                                    message.GetHashCode().ToString(CultureInfo.InvariantCulture),
                                                    String.Format("window.setTimeout(function() {{ alert({0}); }}, 100);", HttpUtility.JavaScriptStringEncode(finalMessage, true)),
                                                    true);
            }
            else
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(),
                                                             message.GetHashCode().ToString(CultureInfo.InvariantCulture),
                                                             String.Format("window.setTimeout(function() {{ alert({0}); }}, 100);", HttpUtility.JavaScriptStringEncode(finalMessage, true)),
                                                             true);
            }
        }
	}
}
