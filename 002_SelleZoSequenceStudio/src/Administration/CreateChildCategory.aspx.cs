/*
 * Adds one child category under the category given by the categoryId query value, named from the
 * wizard page's text box. The click handler reads the parent's level and stores the new category
 * one level deeper under a fresh Guid. It then closes the dialog through client script. On failure
 * it emits an alert script instead, and shows the duplicate message when the error text mentions
 * "unique".
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Studio.Administration;

public class CreateChildCategory : AdministrationSecuredPage
{
    /// <summary>
    /// Holds the parent's level, read in the click handler and incremented for the child.
    /// </summary>
    private byte categoryLevel;

    protected WizardForm WizardForm;
    protected WizardTemplatedPage CategoryNameWizardPage;

    protected Guid CategoryId
    {
        get
        {
            GuidUtil.TryParse(Request.QueryString["categoryId"], out var categoryId);
            return categoryId;
        }
    }

    private string NewCategoryName
    {
        get
        {
            return CategoryNameWizardPage.FindControl<TextBox>("NewCategoryNameTextBox")?.Text;
        }
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);

        var btnCreateChildCategory = CategoryNameWizardPage.FindControl<Button>("btnCreateChildCategory");
        var btnCancel = CategoryNameWizardPage.FindControl<Button>("btnCancel");

        btnCancel.Text = RsButtons.Cancel;
        btnCreateChildCategory.Text = RsButtons.Create;
        CategoryNameWizardPage.Title = RsText.CategoryName;
        // Text direction follows the current user's left-to-right setting.
        WizardForm.Attributes["dir"] = CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl";
    }

    protected void OnCreateChildCategoryClick(object sender, EventArgs e)
    {
        var parCategoryId = CategoryId;
        Guid newCategoryId;
        var sb = new StringBuilder();

        try
        {
            newCategoryId = Guid.NewGuid();

            using (var reader = AdministrationService.GetCategory(CategoryId))
            {
                // If several rows come back, the last one's level wins. If none come back,
                // categoryLevel stays 0 and the child gets level 1.
                while (reader.Read())
                {
                    categoryLevel = reader.Get<byte>("fldLevelId");
                }
            }

            // The pre-increment passes parent level plus one, so a parent at level 2 gives a child
            // at level 3.
            AdministrationService.AddCategory(newCategoryId, NewCategoryName, string.Empty, CategoryId, ++categoryLevel);
            // Reached only when both service calls succeed, and closes the dialog window through
            // top.closeDialog.
            ClientScript.RegisterClientScriptBlock(typeof(Page), "OnCreateClick", "top.closeDialog(window);", true);
        }
        catch (Exception ex)
        {
            sb.Append("<script type=\"text/javascript\">\n<!--\n\t");

            // A case-insensitive match on the exception text picks the message. An error
            // mentioning "unique" shows the already-exists alert and stays on the page. Any other
            // error shows the save-failed alert and goes back one history step.
            if (ex.Message.IndexOf("unique", StringComparison.InvariantCultureIgnoreCase) != -1)
            {
                sb.AppendFormat("alert(\"{0}\");\n\t", RsAlerts.RecordAlreadyExistsInTable);
            }
            else
            {
                sb.AppendFormat("alert(\"{0}\");\n\t", RsAlerts.FailedSaveDataToTable);
                sb.Append("window.history.back(1);\n");
            }

            sb.Append("//-->\n</script>\n");
        }

        // Only the catch block writes to sb, so this registers the alert script only after a
        // failure.
        if (sb.Length > 0)
        {
            ScriptManager.RegisterStartupScript(this, typeof(Page), "addClick", sb.ToString(), false);
        }
    }
}
