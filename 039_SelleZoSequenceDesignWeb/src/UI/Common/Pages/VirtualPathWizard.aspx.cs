/*
 * Shows a file browser wizard for choosing a virtual path and returns the choice to the opener. On
 * first load, the browser's start path, base URL and excluded path come from the request values.
 * When a file is picked, its path is converted to a JavaScript string value, set as
 * window.returnValue, and the dialog closes. Only logged-in users have access.
 */
using System;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Common.Pages
{

    /// <summary>
    /// View manager for Virtual Path wizard
    /// </summary>
    public partial class VirtualPathWizard : SequencePage
    {
        protected WebControls.WizardForm WizardForm;
        protected WebControls.WizardTemplatedPage WizardTemplatedPage;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Set only on the first load, so postbacks inside the browser keep the path the user
            // has navigated to.
            if (!IsPostBack)
            {
                UserControls.OpenFile openFile = WizardForm.ActivePage.FindControl<UserControls.OpenFile>("openFile");
                openFile.InitialPath = Request["defaultUrl"];
                openFile.BaseUrl = Request["baseUrl"];
                // Holds a single excluded path. If excludeUrl is absent, the array holds one null
                // entry.
                openFile.ExcludePaths = new string[] { Request["excludeUrl"] };
            }
        }

        protected void openFile_FileSelected(object sender, UserControls.FileSelectedEventArgs e)
        {
            // The path goes through JsUtil before it is placed inside the double-quoted
            // returnValue assignment.
            ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "close", string.Format("window.returnValue = \"{0}\"; top.closeDialog(window);",
                Sequence.Web.Utility.JsUtil.StringToJsValueString(e.VirtualPath)), true);
        }

        /// <summary>
        /// Determines whether the specified user has access to this page.
        /// </summary>
        /// <returns><c>true</c> if the specified user has access to this page; otherwise, <c>false</c>.</returns>
        protected override bool IsAccessAllowed()
        {
            return IsLoggedIn();
        }

    }
}
