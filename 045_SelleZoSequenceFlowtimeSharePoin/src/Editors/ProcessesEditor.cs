/*
 * Edits a Processes web part. CreateChildControls adds a category drop-down bound to the workflow
 * categories view service, a show-categories checkbox and a text box for a process instances page.
 * The properties read and write those controls after EnsureChildControls. SyncChanges fills them
 * from the web part and ApplyChanges writes them back, while grid columns come through the
 * ProcessesService GetColumns address.
 */
namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    using SelleZo.Sequence.Flowtime.Controls;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Views;
    using System;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    public class ProcessesEditor : GridEditor<ProcessesGridControl>
    {
        private CheckBox showCategoriesChk;

        private DropDownList categoriesDropDownList;

        private TextBox processInstancesPageTextBox;

        #region Properties

        protected bool ShowCategories
        {
            get
            {
                EnsureChildControls();

                return showCategoriesChk.Checked;
            }

            set
            {
                EnsureChildControls();

                showCategoriesChk.Checked = value;
            }
        }

        protected override string Service
        {
            get
            {
                return ServicePath + "ProcessesService.svc/GetColumns";
            }
        }

        /// <summary>
        /// The All entry carries Guid.Empty, so selecting it reads back as Guid.Empty. The setter
        /// needs a bound category Id or Guid.Empty, since DropDownList.SelectedValue throws
        /// ArgumentOutOfRangeException for a value it does not list.
        /// </summary>
        protected Guid CategoryId
        {
            get
            {
                EnsureChildControls();

                Guid categoryId;

                GuidUtil.TryParse(categoriesDropDownList.SelectedValue, out categoryId);

                return categoryId;
            }

            set
            {
                EnsureChildControls();

                categoriesDropDownList.SelectedValue = value.ToString();
            }
        }

        protected string ProcessInstancesPage
        {
            get
            {
                EnsureChildControls();

                return processInstancesPageTextBox.Text;
            }

            set
            {
                EnsureChildControls();

                processInstancesPageTextBox.Text = value;
            }
        }

        #endregion

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            CreateDropDownListEditorPart(
                "categoriesDropDownList", 
                RsManager.GetString("ChooseCategory"),
                true,
                out categoriesDropDownList);

            IWorkflowCategoriesViewService categoriesViewService = Engine.GetService<IWorkflowCategoriesViewService>();

            // These name the members of each item returned by GetAllCategories that become the
            // text and the value of a list entry.
            categoriesDropDownList.DataTextField = "CategoryName";
            categoriesDropDownList.DataValueField = "CategoryId";

            categoriesDropDownList.DataSource = categoriesViewService.GetAllCategories();
            categoriesDropDownList.DataBind();

            // Inserted after DataBind because binding replaces the Items collection unless
            // AppendDataBoundItems is set. Index 0 keeps All as the first and default entry.
            categoriesDropDownList.Items.Insert(0, new ListItem(RsManager.GetString("All"), Guid.Empty.ToString()));

            CreateBooleanEditorPart(
                "showCategories",
                RsManager.GetString("ShowCategoriesFilter"),
                out showCategoriesChk);

            CreateTextEditorPart(
                "processInstancesPage",
                RsManager.GetString("ProcessInstancesPage"),
                out processInstancesPageTextBox);
        }

        public override bool ApplyChanges()
        {
            // The base result is not consulted here. The return value depends only on whether
            // WebPartToEdit is a Processes, and the base runs even when it is not.
            base.ApplyChanges();

            Processes processes = WebPartToEdit as Processes;

            if (processes != null)
            {
                processes.ShowCategoriesFilter = ShowCategories;
                processes.CategoryId = CategoryId;

                processes.ProcessInstancesPage = ProcessInstancesPage;

                return true;
            }

            return false;
        }

        public override void SyncChanges()
        {
            base.SyncChanges();

            Processes processes = WebPartToEdit as Processes;

            if (processes != null)
            {
                ShowCategories = processes.ShowCategoriesFilter;
                CategoryId = processes.CategoryId;

                ProcessInstancesPage = processes.ProcessInstancesPage;
            }
        }
    }
}
