/*
 * Edits the category of a StartNewProcess web part with one drop-down. CreateChildControls binds
 * the drop-down to all workflow categories from the engine and prepends an All entry. CategoryId
 * parses the selection into a Guid, and SyncChanges and ApplyChanges move that Guid between the
 * drop-down and the web part.
 */
namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Views;
    using System;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    public class StartNewProcessEditor : Editor
    {
        private DropDownList categoriesDropDownList;

        #region Properties

        /// <summary>
        /// Selecting All reads back as Guid.Empty. The setter needs that value or a bound category
        /// Id, since DropDownList.SelectedValue throws ArgumentOutOfRangeException for a value it
        /// does not list.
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

            categoriesDropDownList.DataTextField = "CategoryName";
            categoriesDropDownList.DataValueField = "CategoryId";

            categoriesDropDownList.DataSource = categoriesViewService.GetAllCategories();
            categoriesDropDownList.DataBind();

            // Inserted after DataBind, which would otherwise replace it. Index 0 makes All the
            // default choice.
            categoriesDropDownList.Items.Insert(0, new ListItem(RsManager.GetString("All"), Guid.Empty.ToString()));
        }

        /// <summary>
        /// No base call is made. The method returns false and writes nothing when WebPartToEdit is
        /// not a StartNewProcess.
        /// </summary>
        public override bool ApplyChanges()
        {
            StartNewProcess startNewProcess = WebPartToEdit as StartNewProcess;

            if (startNewProcess != null)
            {
                startNewProcess.CategoryId = CategoryId;

                return true;
            }

            return false;
        }

        public override void SyncChanges()
        {
            StartNewProcess startNewProcess = WebPartToEdit as StartNewProcess;

            if (startNewProcess != null)
            {
                CategoryId = startNewProcess.CategoryId;
            }
        }
    }
}
