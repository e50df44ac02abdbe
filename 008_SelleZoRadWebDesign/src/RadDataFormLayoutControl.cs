/*
 * Provides the Layout page of the RadDataForm wizard, with a combo of auto layouts, two rendering
 * check boxes and a live preview. Initialize fills the combo from the designer's AutoLayouts and
 * then reads skin, wrapper and render mode from the edited form. Changing the selection, a check
 * box or the wizard tab builds a new RadDataForm and shows it in the preview. Save writes the
 * wrapper flag, the chosen layout and the render mode back to the edited component, using paging,
 * selection, edit and insert options from the settings shared through the parent wizard form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public partial class RadDataFormLayoutControl : RadDataFormWizardControl
    {
        public RadDataFormLayoutControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Read from the edited component in InitializeSettingsFromComponent and reused for both
        /// the preview form and any preview pager.
        /// </summary>
        protected string Skin { get; set; }
        protected bool RenderWrapper { get; set; }


        #region RadWizardControl overriden methods

        /// <summary>
        /// Called from base Initialize; setting the check boxes can raise their CheckedChanged
        /// handlers and so refresh the preview.
        /// </summary>
        protected override void InitializeSettingsFromComponent()
        {
            this.Skin = RadDataFormComponent.Skin;
            this.checkBoxRenderWrapper.Checked = RadDataFormComponent.RenderWrapper;
            this.checkBoxLightweightRendering.Checked = RadDataFormComponent.RenderMode == RenderMode.Lightweight;
        }

        public override void Initialize()
        {
            // Layouts are added before base.Initialize runs, so the combo is already filled when
            // the component settings are read.
            foreach (RadDataFormDesignLayout layout in (this.Form.Designer as RadDataFormDesigner).AutoLayouts)
            {
                this.layoutsList.Items.Add(layout);
            }

            base.Initialize();
            this.previewControl1.PreviewCustomCss = ".RadDataForm,.RadDataForm tr,.RadDataForm th{{font-size:10px!important;}}";
        }

        public override void Save()
        {
            // The component is updated in this order: wrapper flag, then selected layout, then
            // render mode. With no layout selected, the layout step returns early and the
            // component's templates stay as they were.
            RadDataFormComponent.RenderWrapper = this.checkBoxRenderWrapper.Checked;
            this.ApplySelectedLayout(this.RadDataFormComponent);

            RadDataFormComponent.RenderMode = this.checkBoxLightweightRendering.Checked ? RenderMode.Lightweight : RenderMode.Classic;

            this.UpdateSchemePreview();
        }

        #endregion

        #region Private methods

        private void UpdateSchemePreview()
        {
            this.previewControl1.ShowPreview(GetPreviewDataForm());
        }

        /// <summary>
        /// Builds a separate RadDataForm for the preview, so browsing layouts never changes the
        /// edited component; the component's ItemPlaceholderID is copied before the layout is
        /// applied.
        /// </summary>
        private RadDataForm GetPreviewDataForm()
        {
            RadDataForm dataForm = new RadDataForm();

            UpdateComponentsValues(dataForm);

            dataForm.ItemPlaceholderID = (RadDataFormComponent).ItemPlaceholderID;

            ApplySelectedLayout(dataForm);

            return dataForm;
        }

        private void UpdateComponentsValues(RadDataForm DataForm)
        {
            DataForm.Skin = Skin;
            DataForm.RenderWrapper = this.checkBoxRenderWrapper.Checked;

            RadDataFormWizardFormSettings settings = this.WizardFormSettings;
        }

        private void ApplySelectedLayout(RadDataForm DataForm)
        {
            // SelectedItem is null when nothing is chosen, and then neither the preview nor the
            // saved component gets a layout.
            RadDataFormDesignLayout selectedLayout = this.layoutsList.SelectedItem as RadDataFormDesignLayout;

            if (selectedLayout == null)
            {
                return;
            }

            // These are taken from other component settings, which could be modified in that very control when layout is being applied
            bool enableDeleting = false;
            bool enableUpdating = false;
            RadDataFormInsertItemPosition insertPosition = RadDataFormInsertItemPosition.None;
            bool enableSelect = false;
            RadDataPager pager = null;

            // WizardFormSettings is null when this page isn't hosted in a RadDataFormWizardForm,
            // and then the defaults above apply: no selection, deleting, updating or insert
            // position, and no pager.
            if (this.WizardFormSettings != null)
            {
                RadDataFormWizardFormSettings settings = this.WizardFormSettings;

                enableDeleting = settings.EnableDeletes;
                enableUpdating = settings.EnableUpdates;
                insertPosition = settings.InsertPosition;
                enableSelect = settings.EnableSelection;

                // A pager is created only when both conditions hold; for example, EnablePaging
                // true with mode None gives no pager.
                if (settings.EnablePaging && settings.SelectedPagerMode != PagerMode.None)
                {
                    RadDataPagerModes pagerModes = new RadDataPagerModes(settings.SelectedPagerMode);

                    pager = pagerModes.CreateDataPager(this.Component.Site);
                    pager.Skin = Skin;
                }
            }

            selectedLayout.ApplyLayout(DataForm, pager, Skin, enableSelect, enableDeleting, enableUpdating, insertPosition, false, this.checkBoxLightweightRendering.Checked);
        }


        private void ShowSkinPanels()
        {
            this.layoutsList.Enabled = false;
        }

        private void ShowLayoutPanels()
        {
            this.layoutsList.Enabled = true;
        }

        #endregion

        #region Control events

        private void layoutsList_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateSchemePreview();
        }

        private void lnkAdvancedSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.UpdateSchemePreview();
        }

        #endregion

        #region WizardForm overriden methods

        /// <summary>
        /// Settings are refreshed before the preview is rebuilt, so the layout sees options changed
        /// on other pages.
        /// </summary>
        protected override void WizardFormSelectedTabChanged(object sender, EventArgs e)
        {
            this.RefreshWizardFormSettings();

            base.WizardFormSelectedTabChanged(sender, e);

            // It is possible that the data the page is using has changed
            this.UpdateSchemePreview();
        }

        private void checkBoxRenderWrapper_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateSchemePreview();
        }

        private void checkBoxLightweightRendering_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateSchemePreview();
        }

        #endregion
    }
}
