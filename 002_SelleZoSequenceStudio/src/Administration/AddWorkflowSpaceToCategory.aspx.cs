/*
 * Adds the workflow spaces picked in a selector to a category given in the query string, then
 * closes the dialog hosting the page. OnLoad sets text direction, button captions and a title
 * naming the category, and OnApplyButtonClick reads the selector's chosen ids and adds each one to
 * the category taken from CategoryId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Administration.Common;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Security;
using Resources=SelleZo.Sequence.Studio.Resources;


namespace SelleZo.Sequence.Studio.Administration
{
    public class AddWorkflowSpaceToCategory : AdministrationSecuredPage
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage AddWorkflowToCategoryWizardPage;

        /// <summary>
        /// Looked up by id inside the wizard page on every access rather than held in a field.
        /// </summary>
        private SelleZo.Sequence.Design.Web.UI.Common.UserControls.WorkflowSpaceSelector WorkflowSpaceSelector
        {
            get { return AddWorkflowToCategoryWizardPage.FindControl<SelleZo.Sequence.Design.Web.UI.Common.UserControls.WorkflowSpaceSelector>("WorkflowSpaceSelector"); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Button btnApply = AddWorkflowToCategoryWizardPage.FindControl<Button>("btnApply");
            Button btnCancel = AddWorkflowToCategoryWizardPage.FindControl<Button>("btnCancel");

            // The selector and the form both follow the current user's reading direction, so
            // right-to-left users get a mirrored layout.
            WorkflowSpaceSelector.Ltr = CurrentUser.CurrentUserInfo.Ltr;
            WizardForm.Attributes["dir"] = CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl";
            btnCancel.Text = Resources.RsButtons.Cancel;
            btnApply.Text = Resources.RsButtons.Apply;
            // The category name comes straight from the query string, so it is HTML-encoded before
            // being placed in the title.
            AddWorkflowToCategoryWizardPage.Title = string.Format("{0} {1} {2}", Resources.RsText.SelectWorkflows, AntiXss.HtmlEncode(CategoryName), Resources.RsText.Category);

            var items = DefinitionService.WorkflowSpaces.OrderBy(w => w.Name);
            foreach (var item in items)
            {                
                var listItem = new RadListBoxItem(item.Name, item.Id.ToString());
            }
        }

        protected Guid CategoryId
        {
            get
            {
                Guid result;
                // The query value is parsed rather than cast, so a malformed id produces no parse
                // exception here.
                GuidUtil.TryParse(Request.QueryString["categoryId"], out result);
                return result;
            }
        }

        protected string CategoryName
        {
            get
            {
                var result = Request.QueryString["CategoryName"].ToString();
                return result;
            }
        }

        protected void OnApplyButtonClick(object sender, EventArgs e)
        {
            List<Guid> listItems = WorkflowSpaceSelector.SelectedWorkflowSpaces;

            if (listItems.Count > 0)
            {
                // One service call is made per selected space, each pairing that space with the
                // same category.
                foreach (Guid item in listItems)
                {
                    AdministrationService.AddWorkflowSpaceToCategory(item, CategoryId);
                }
            }

            // The close script is registered whether or not anything was selected, so Apply with
            // an empty selection just closes the dialog.
            ClientScript.RegisterClientScriptBlock(typeof(System.Web.UI.Page), "OnApplyClick", "top.closeDialog(window);", true);
        }
    }
}
