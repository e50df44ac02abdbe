/*
 * User control that shows and saves the workflow designer's display settings: check boxes for the
 * flags, plus a grid of toolbox categories with visibility check boxes. On first render, and
 * whenever the page reports a new mode through OnDisplayModeChanged, SetOptions fills the controls
 * from the stored options or from the Basic or Advanced preset. Its grid rebind calls
 * CategoriesGrid_ItemDataBound for each row, which reads the displayMode field. SaveSettings
 * writes the check box values through the designer option service, saves them, and returns a
 * script object literal telling the caller what to refresh.
 */
#region Using Directives

using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Controls;
using SelleZo.Sequence.Design.Web.UI.Shell;
using SelleZo.Sequence.Diagrams.Web;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Web;

using Label = SelleZo.Sequence.Forms.Web.UI.Controls.Label;
using CheckBox = SelleZo.Sequence.Forms.Web.UI.Controls.CheckBox;
using TreeNode = System.Web.UI.WebControls.TreeNode;
#endregion

namespace SelleZo.Sequence.AppStudio.DesignerOption
{
    #region WorkflowDesignerSettings

    public class WorkflowDesignerSettings : SequenceUserControl
    {
        /// <summary>
        /// Mode shown in the grid; as a plain field it is 0 on each request until OnPreRender
        /// (first load) or OnDisplayModeChanged sets it.
        /// </summary>
        private byte displayMode;
        protected System.Web.UI.WebControls.Panel SettingsContainer;
        protected System.Web.UI.WebControls.CheckBox ShowAdvancedPropertyGridCheckBox;
        protected System.Web.UI.WebControls.CheckBox DisplayCommentsCheckBox;
        protected System.Web.UI.WebControls.CheckBox DisplayActivityDescriptionsCheckBox;
        protected System.Web.UI.WebControls.CheckBox DisplaySwimlanesCheckBox;
        protected System.Web.UI.WebControls.CheckBox DisplayLabelsCheckBox;
        protected System.Web.UI.WebControls.CheckBox ShowGridLinesCheckBox;
        protected System.Web.UI.WebControls.Panel CategorySettingsContainer;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.Grid CategoriesGrid;

        #region properties

        public bool Enabled
        {
            get
            {
                return SettingsContainer.Enabled;
            }
            set
            {
                SettingsContainer.Enabled = value;
            }
        }

        #endregion

        #region methods

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Runs only on first load; on postbacks the check boxes keep their posted values
            // instead of being reset from the stored options.
            if (!this.IsPostBack)
            {
                // The designer's options must be WorkflowDesignerOptions; the as cast gives null
                // for any other type, and the next line would then throw.
                WorkflowDesignerOptions displayOptions = this.GetService<IDesignerOptionServiceWrapper>().GetWorkflowDesigner().DesignerOptions as WorkflowDesignerOptions;
                // Set before SetOptions because the grid rebind inside it reads this field to pick
                // the toolbox id.
                this.displayMode = displayOptions.DisplayMode;

                this.SetOptions(displayOptions);
            }
        }

        /// <summary>
        /// A null displayMode saves nothing and leaves every refresh flag false, but still reports
        /// the current check box values.
        /// </summary>
        public string SaveSettings(byte? displayMode)
        {
            DesignerOptionServiceBase designerOptionService = this.GetService<IDesignerOptionServiceWrapper>().GetWorkflowDesigner();
            WorkflowDesignerOptions options = designerOptionService.DesignerOptions as WorkflowDesignerOptions;

            // Old values are read before any write so the refresh flags below can compare them
            // against the new check box values.
            bool oldUseAdvancedUserInterface = options.UseAdvancedUserInterface;
            string oldToolboxId = options.ToolboxId;
            bool oldDisplayComments = options.DisplayComments;
            bool oldDisplayActivityDescription = options.DisplayActivityDescription;
            bool oldDisplaySwimlanes = options.DisplaySwimlanes;
            bool oldDisplayLabels = options.DisplayLabels;

            bool refreshDiagram = false;
            bool refreshProperties = false;
            bool refreshToolbox = false;

            if (displayMode != null)
            {
                designerOptionService.SetOptionValue("DisplayMode", displayMode.Value);
                // 0 and 1, the Basic and Advanced preset modes, map to their fixed toolbox ids;
                // any other mode maps to the custom id.
                string toolBoxId = displayMode == WorkflowDesignerOptions.Basic.DisplayMode ? WorkflowDesignerOptions.BasicToolboxId :
                                   displayMode == WorkflowDesignerOptions.Advanced.DisplayMode ? WorkflowDesignerOptions.AdvancedToolboxId :
                                   WorkflowDesignerOptions.CustomToolboxId;
                designerOptionService.SetOptionValue("UseAdvancedUserInterface", ShowAdvancedPropertyGridCheckBox.Checked);
                designerOptionService.SetOptionValue("ToolboxId", toolBoxId);
                designerOptionService.SetOptionValue("DisplayComments", DisplayCommentsCheckBox.Checked);
                designerOptionService.SetOptionValue("DisplayActivityDescription", DisplayActivityDescriptionsCheckBox.Checked);
                designerOptionService.SetOptionValue("DisplaySwimlanes", DisplaySwimlanesCheckBox.Checked);
                designerOptionService.SetOptionValue("DisplayLabels", DisplayLabelsCheckBox.Checked);
                designerOptionService.SetOptionValue("ShowGridLines", ShowGridLinesCheckBox.Checked);

                // In C#, ^ binds tighter than |, so each old value is compared with its check box
                // and any difference sets the flag. For example, old DisplayComments true with the
                // box unchecked gives true ^ false = true, so the diagram refreshes.
                refreshDiagram = oldDisplayComments ^ DisplayCommentsCheckBox.Checked | oldDisplayActivityDescription ^ DisplayActivityDescriptionsCheckBox.Checked | oldDisplaySwimlanes ^ DisplaySwimlanesCheckBox.Checked | oldDisplayLabels ^ DisplayLabelsCheckBox.Checked;
                refreshProperties = oldUseAdvancedUserInterface ^ ShowAdvancedPropertyGridCheckBox.Checked;
                // Switching between modes that use different toolbox ids, such as Basic to Custom,
                // refreshes the toolbox; the custom category check below is OR-ed into this flag.
                refreshToolbox = oldToolboxId != toolBoxId;
                // Category visibility is only editable in custom mode, matching the grid, which
                // enables its check boxes only when the mode is Custom.
                if (displayMode == DesignerDisplayMode.Custom)
                {
                    refreshToolbox |= this.SaveCategoriesState(options);
                }

                // Save is called once, after every value has been set.
                designerOptionService.Save();
            }

            // Doubled braces emit literal braces and booleans are lowercased, giving text such as
            // { RefreshDiagram: true, UseAdvancedUserInterface: false, ... } for the calling
            // script.
            return String.Format("{{ RefreshDiagram: {0}, UseAdvancedUserInterface: {1}, DisplayComments: {2}, DisplayActivityDescription: {3}, DisplaySwimlanes: {4}, DisplayLabels: {5}, RefreshProperties: {6}, RefreshToolbox: {7}, ShowGridLines: {8} }}",
                                    refreshDiagram.ToString().ToLower(),
                                    ShowAdvancedPropertyGridCheckBox.Checked.ToString().ToLower(),
                                    DisplayCommentsCheckBox.Checked.ToString().ToLower(),
                                    DisplayActivityDescriptionsCheckBox.Checked.ToString().ToLower(),
                                    DisplaySwimlanesCheckBox.Checked.ToString().ToLower(),
                                    DisplayLabelsCheckBox.Checked.ToString().ToLower(),
                                    refreshProperties.ToString().ToLower(),
                                    refreshToolbox.ToString().ToLower(),
                                    ShowGridLinesCheckBox.Checked.ToString().ToLower());
        }

        /// <summary>
        /// Copies the grid's visibility check boxes into the stored categories and reports whether
        /// anything changed. Checked is read with .Value, so each row's box must hold a value.
        /// </summary>
        private bool SaveCategoriesState(WorkflowDesignerOptions options)
        {
            bool refreshToolbox = false;

            foreach (var gridItem in CategoriesGrid.MasterTableView.Items)
            {
                var dataItem = gridItem as GridDataItem;

                if (dataItem != null)
                {
                    // Rows are matched to stored states by the label's text, which
                    // CategoriesGrid_ItemDataBound set to the category name.
                    Label lblName = dataItem.FindControl<Label>("lblName");
                    CheckBox chkVisible = dataItem.FindControl<CheckBox>("chkVisible");

                    var state = options.Categories[lblName.Text];
                    if (state == null)
                    {
                        // An unstored category is added only when unchecked, because checked
                        // matches the custom default, whose second flag is already true.
                        if (chkVisible.Checked.Value == false)
                        {
                            state = new ToolboxCategoryState(lblName.Text, chkVisible.Checked.Value, false);
                            options.Categories.Add(state);
                            refreshToolbox = true;
                        }
                    }
                    else
                    {
                        // A stored state is updated only on a real change, so an unchanged grid
                        // returns false.
                        if (state.Visible != chkVisible.Checked.Value)
                        {
                            state.Visible = chkVisible.Checked.Value;
                            refreshToolbox = true;
                        }
                    }
                }
            }

            return refreshToolbox;
        }
        /// <summary>
        /// Fills the controls for a mode without saving anything: Basic and Advanced show the
        /// shared preset values, and any other mode shows the stored options. The field is set
        /// before SetOptions so the grid rebind uses the new mode.
        /// </summary>
        public void OnDisplayModeChanged(byte displayMode)
        {
            WorkflowDesignerOptions options;
            switch (displayMode)
            {
                case DesignerDisplayMode.Basic:
                    options = WorkflowDesignerOptions.Basic;
                    break;
                case DesignerDisplayMode.Advanced:
                    options = WorkflowDesignerOptions.Advanced;
                    break;
                default:
                    options = this.GetService<IDesignerOptionServiceWrapper>().GetWorkflowDesigner().DesignerOptions as WorkflowDesignerOptions;
                    break;
            }

            this.displayMode = displayMode;
            this.SetOptions(options);
        }

        private void SetOptions(WorkflowDesignerOptions displayOptions)
        {
            ShowAdvancedPropertyGridCheckBox.Checked = displayOptions.UseAdvancedUserInterface;
            DisplayActivityDescriptionsCheckBox.Checked = displayOptions.DisplayActivityDescription;
            DisplayCommentsCheckBox.Checked = displayOptions.DisplayComments;
            DisplaySwimlanesCheckBox.Checked = displayOptions.DisplaySwimlanes;
            DisplayLabelsCheckBox.Checked = displayOptions.DisplayLabels;
            ShowGridLinesCheckBox.Checked = displayOptions.ShowGridLines;

            // The grid always lists the category names of the toolbox registered under the custom
            // id, whatever the mode; visibility for each mode is decided per row in
            // CategoriesGrid_ItemDataBound.
            ToolboxService toolboxService = ToolboxService.GetRegisteredToolboxService(WorkflowDesignerOptions.CustomToolboxId);
            CategoriesGrid.DataSource = toolboxService.CategoryNames;
            CategoriesGrid.Rebind();

        }

        protected void CategoriesGrid_ItemDataBound(object sender, GridItemEventArgs e)
        {
            // Only data rows carry a category name as their data item; header and other row types
            // are skipped.
            if (e.Item.ItemType == GridItemType.AlternatingItem || e.Item.ItemType == GridItemType.Item)
            {
                string categoryName = (string)e.Item.DataItem;
                Label lblName = (Label)e.Item.FindControl("lblName");
                CheckBox chkVisible = (CheckBox)e.Item.FindControl("chkVisible");

                WorkflowDesignerOptions options = this.GetService<IDesignerOptionServiceWrapper>().GetWorkflowDesigner().DesignerOptions as WorkflowDesignerOptions;
                string toolBoxId = displayMode == WorkflowDesignerOptions.Basic.DisplayMode ? WorkflowDesignerOptions.BasicToolboxId :
                                   displayMode == WorkflowDesignerOptions.Advanced.DisplayMode ? WorkflowDesignerOptions.AdvancedToolboxId :
                                   WorkflowDesignerOptions.CustomToolboxId;

                // This is either the stored state or the toolbox default, as adjusted by
                // WorkflowDesignerOptions.GetCategoryState for the chosen toolbox. For example, in
                // mode 0 with nothing stored, "Human" comes out checked from the basic default.
                var state = options.GetCategoryState(categoryName, toolBoxId);

                lblName.Text = categoryName;
                chkVisible.Checked = state.Visible;

                chkVisible.Enabled = this.displayMode == DesignerDisplayMode.Custom;
            }
        }
        #endregion
    }

    #endregion
}
