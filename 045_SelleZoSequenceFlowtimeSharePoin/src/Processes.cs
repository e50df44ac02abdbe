/*
 * Shows a processes grid as a web part. It adds a shared link page for process instances, a
 * per-user category filter flag and a per-user category ID. These values are copied onto the
 * ProcessesGridControl after the inherited grid settings, and ProcessesEditor edits them.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;

using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Flowtime.SharePoint.Editors;

namespace SelleZo.Sequence.Flowtime.SharePoint
{

    [ToolboxItemAttribute(false)]
    public class Processes : GridWebPart<ProcessesGridControl>
    {
        /// <summary>
        /// Defaults to "/Process.aspx" and is shared by all users of the part.
        /// </summary>
        private string processInstancesPage = "/Process.aspx";
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public string ProcessInstancesPage
        {
            get { return this.processInstancesPage; }
            set { this.processInstancesPage = value; }
        }

        bool showCategoriesFilter = true;
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public bool ShowCategoriesFilter
        {
            get { return this.showCategoriesFilter; }
            set { this.showCategoriesFilter = value; }
        }


        /// <summary>
        /// Guid.Empty is the starting value and is passed to the control unchanged.
        /// </summary>
        Guid categoryId = Guid.Empty;
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public Guid CategoryId
        {
            get { return this.categoryId; }
            set { this.categoryId = value; }
        }

        private bool displayVariables = false;
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public override bool DisplayVariables
        {
            get { return this.displayVariables; }
            set { base.DisplayVariables = value; }
        }



        /// <summary>
        /// Loads the processes grid from the version-specific templates folder. The result is null
        /// if the loaded control is not a ProcessesGridControl.
        /// </summary>
        public override ProcessesGridControl GetControl()
        {
            return this.Page.LoadControl(ControlTemplatesUrl + "ProcessesGridControl.ascx") as ProcessesGridControl;
        }

        /// <summary>
        /// The category ID is passed to the control's Category property after all grid-level
        /// settings have been applied by the base chain.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Control != null)
            {
                Control.Category = this.CategoryId;
                Control.ShowCategoriesFilter = this.ShowCategoriesFilter;
                Control.ProcessInstancesPage = this.ProcessInstancesPage;
            }
        }

        protected override List<EditorPart> GetEditors()
        {
            return new List<EditorPart>()
            {
                new ProcessesEditor()
            };
        }
    }
}
