/*
 * Runs the wizard page where the user picks a RadListView layout and skin, shows a preview of the
 * result and writes the choice onto the edited component on Save. Initialize fills the skin list
 * and the layout combo, lets the base class copy the component's current Skin, sets preview CSS
 * and then selects the first layout, which raises the combo handler and renders the first preview.
 * Preview and Save share the same two steps: UpdateComponentsValues copies skin, paging and insert
 * position, then ApplySelectedStyle applies the chosen layout with buttons and pager taken from
 * the wizard's shared settings. The skin button switches between the skin panel and the layout and
 * preview panels, and layoutsList.Enabled records which mode is showing.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public partial class RadListViewLayoutControl : RadListViewWizardControl
    {
        /// <summary>
        /// Created lazily by FloatedTileItemStyle. The one instance is handed to the advanced
        /// settings control and assigned to stylable layouts, so edits made there reach both the
        /// preview and the saved component.
        /// </summary>
        private RadListViewFloatedTileItemStyle _floatedTileItemStyle;

        /// <summary>
        /// True only while the panel-switching methods run, so any SelectedSkinChanged raised
        /// during the switch is ignored instead of re-entering ShowLayoutPanels.
        /// </summary>
        private bool _visibilityChangeInProgress;

        public RadListViewLayoutControl()
        {
            InitializeComponent();

            // Reading the property here creates the shared style object, so the advanced control
            // and ApplySelectedStyle work on the same instance.
            radListViewAdvancedLayoutControl1.FloatedTileItemStyle = FloatedTileItemStyle;
        }

        protected string Skin { get; set; }

        protected RadListViewFloatedTileItemStyle FloatedTileItemStyle
        {
            get
            {
                return _floatedTileItemStyle ?? (_floatedTileItemStyle = new RadListViewFloatedTileItemStyle());
            }
        }

        protected override void InitializeSettingsFromComponent()
        {
            // Called from base Initialize, so Skin starts from the component's current skin and
            // the first preview uses it.
            Skin = RadListViewComponent.Skin;
        }

        public override void Initialize()
        {
            skinControl.LoadSkins();
            // Must run before SelectedIndex is set to 0 below; with an empty combo, index 0 would
            // be out of range.
            PopulateLayoutBox();
            base.Initialize();
            previewControl1.PreviewCustomCss = ".RadListView,.RadListView tr,.RadListView th{{font-size:10px!important;}}";
            // Setting the index raises SelectedIndexChanged, which builds the first preview after
            // the CSS above is in place.
            layoutsList.SelectedIndex = 0;
        }

        public override void Save()
        {
            var listView = RadListViewComponent;
            // Same order as the preview: plain values first, then the layout, so the saved
            // component matches what was previewed.
            UpdateComponentsValues(listView);
            ApplySelectedStyle(listView);
        }

        private void PopulateLayoutBox()
        {
            // Assumes Form.Designer is a RadListViewDesigner; the layouts shown come from its
            // AutoLayouts in that order.
            foreach (var l in (Form.Designer as RadListViewDesigner).AutoLayouts)
            {
                layoutsList.Items.Add(l);
            }
        }

        private void UpdateSchemePreview()
        {
            previewControl1.ShowPreview(GetPreviewListView());
        }

        private RadListView GetPreviewListView()
        {
            // A throwaway list view; ItemPlaceholderID is copied from the real component so the
            // layout targets the same placeholder as the saved result.
            var preview = new RadListView();
            UpdateComponentsValues(preview);
            preview.ItemPlaceholderID = RadListViewComponent.ItemPlaceholderID;
            ApplySelectedStyle(preview);
            return preview;
        }

        private void UpdateComponentsValues(RadListView listView)
        {
            listView.Skin = Skin;
            // When the page is not hosted in a RadListViewWizardForm, only the skin is copied and
            // paging and insert position keep their current values.
            if (WizardFormSettings != null)
            {
                listView.AllowPaging = WizardFormSettings.EnablePaging;

                listView.InsertItemPosition = WizardFormSettings.InsertPosition;
            }
        }

        private void ApplySelectedStyle(RadListView listView)
        {
            var selectedLayout = layoutsList.SelectedItem as RadListViewDesignLayout;
            // With nothing selected the list view is left without a new layout.
            if (selectedLayout == null)
                return;

            bool showDeleteButton = false;
            bool showEditButton = false;
            var insertItemPosition = RadListViewInsertItemPosition.None;
            bool showSelectCommandButton = false;
            RadDataPager dataPager = null;
            if (WizardFormSettings != null)
            {
                showDeleteButton = WizardFormSettings.EnableDeletes;
                showEditButton = WizardFormSettings.EnableUpdates;
                insertItemPosition = WizardFormSettings.InsertPosition;
                showSelectCommandButton = WizardFormSettings.EnableSelection;

                // A pager is created only when paging is on and a mode other than None is chosen;
                // otherwise null goes to ApplyLayout.
                if (WizardFormSettings.EnablePaging && WizardFormSettings.SelectedPagerMode != PagerMode.None)
                {
                    var modes = new RadDataPagerModes(WizardFormSettings.SelectedPagerMode);
                    dataPager = modes.CreateDataPager(Component.Site);
                    dataPager.Skin = Skin;
                }
            }

            // Only layouts that accept an item style receive the shared floated-tile style.
            if (selectedLayout is IRadListViewStylableLayout)
            {
                ((IRadListViewStylableLayout)selectedLayout).ItemStyle =
                    FloatedTileItemStyle;
            }

            selectedLayout.ApplyLayout(
                listView,
                dataPager,
                Skin,
                showSelectCommandButton,
                showDeleteButton,
                showEditButton,
                insertItemPosition,
                false);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // layoutsList is disabled only while the skin panel is showing, so its Enabled state
            // decides which way the button toggles.
            if (layoutsList.Enabled) ShowSkinPanels();
            else ShowLayoutPanels();
        }

        private void ShowSkinPanels()
        {
            // All three panels sit at (0,0), so the advanced panel is hidden first to keep it from
            // covering the skin list.
            advancedSettingsPanel.Visible = false;
            _visibilityChangeInProgress = true;

            skinPanel.Visible = true;
            previewPanel.Visible = false;
            layoutsList.Enabled = false;
            lnkAdvancedSettings.Enabled = false;
            _visibilityChangeInProgress = false;
        }

        private void ShowLayoutPanels()
        {
            _visibilityChangeInProgress = true;
            skinPanel.Visible = false;
            previewPanel.Visible = true;
            layoutsList.Enabled = true;
            lnkAdvancedSettings.Enabled = true;
            _visibilityChangeInProgress = false;
        }

        private void skinControl_SelectedSkinChanged(object sender, EventArgs e)
        {
            // Picking a skin returns to the preview and re-renders it with the new skin.
            if (_visibilityChangeInProgress) return;

            ShowLayoutPanels();

            Skin = skinControl.Skin;
            UpdateSchemePreview();
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The advanced link appears only for the floated tiles layout, and any layout change
            // closes the advanced panel.
            lnkAdvancedSettings.Visible = layoutsList.SelectedItem is RadListViewDesignFloatedTilesLayout;
            advancedSettingsPanel.Visible = false;
            UpdateSchemePreview();
        }

        private void lnkAdvancedSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            advancedSettingsPanel.Visible = !advancedSettingsPanel.Visible;
            UpdateSchemePreview();
        }

        protected override void WizardFormSelectedTabChanged(object sender, System.EventArgs e)
        {
            // Shared settings are refreshed before the base handler runs, so settings changed on
            // other tabs reach this page.
            RefreshWizardFormSettings();
            base.WizardFormSelectedTabChanged(sender, e);
        }
    }
}
