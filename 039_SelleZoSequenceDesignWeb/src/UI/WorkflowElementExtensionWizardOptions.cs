/*
 * Builds dialog options that open the extension wizard page for one named extension. The
 * constructor copies the current request's query parameters, except those whose names start with
 * "dte" in any case, and adds the extension name. It sets an 800 by 600 window with no scrollbars
 * or status bar, and the dialog cancels the postback.
 */
using System;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI
{
    public class WorkflowElementExtensionWizardOptions : ShowModalDialogOptions
    {
        public WorkflowElementExtensionWizardOptions(Control owner, string extensionName)
            : base(owner)
        {
            Url = "~/Web/UI/WorkflowElementExtensionWizard.aspx";

            NameValueCollection queryString = owner.Page.Request.QueryString;
            foreach (string key in queryString.AllKeys)
                if (!key.StartsWith("dte", StringComparison.OrdinalIgnoreCase))
                    QueryString.Add(key, queryString[key]);

            // WorkflowElementExtensionWizard.GetComponent reads this parameter.
            QueryString.Add("extension", extensionName);

            Width = Unit.Pixel(800);
            Height = Unit.Pixel(600);
            Scrollable = false;
            ShowStatusBar = false;
            ShowStatusBar = false;

            CancelPostBack = true;
        }
    }
}
