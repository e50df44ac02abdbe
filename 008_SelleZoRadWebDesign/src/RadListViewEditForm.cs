/*
 * A modal property builder that lets the user pick a layout, skin, options, pager mode and
 * validation settings for a RadListView, shows a live preview, and writes the choices back when
 * closed with OK. EditComponent stores the designer and component, fills the layout and pager mode
 * lists and shows the dialog. The first Activated event loads the current skin and paging and
 * selects the first layout. After that, every option change builds a fresh list view, renders it
 * through its own designer and writes the html into the embedded browser. On OK, FormClosing
 * applies the same steps to the real list view and sets its data keys.
 */
#region

using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Security.Permissions;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using System.Windows.Forms.Design;

#endregion

namespace SelleZo.Rad.Web.Design
{
    [Obsolete("This class is part of old RadListView design time")]
    public class RadListViewEditForm : FlatItemEditor
    {
        

        #region Fields

        /// <summary>
        /// Represents the logic which determines whether the action is the first or not.
        /// </summary>
        private bool _firstActivate = false;

        /// <summary>
        /// Holds the pending preview between WriteToPreviewDocument and the Navigated handler,
        /// which writes it once the blank page has loaded.
        /// </summary>
        private SelleZo.Rad.Web.UI.RadListView _previewListView;
        private string _html;
        
        /// <summary>
        /// Item style returned by the advanced layout form and handed to stylable layouts in
        /// ApplySelectedStyle; it stays null until that form returns true.
        /// </summary>
        private RadListViewFloatedTileItemStyle _floatedTileItemStyle;
        /// <summary>
        /// Backing field for ValidationSettings, created on first read.
        /// </summary>
        private ListViewValidationFormResult _validationSettings;

        /// <summary>
        /// Container disposed in Dispose together with the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ListBox layoutsListBox;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.ComboBox pagerStyleDropDown;
        private System.Windows.Forms.CheckBox pagingCheckBox;
        private System.Windows.Forms.CheckBox insertingCheckBox;
        private System.Windows.Forms.CheckBox deletingCheckBox;
        private System.Windows.Forms.CheckBox editingCheckBox;
        private System.Windows.Forms.TextBox SkinsTextBox;
        private System.Windows.Forms.Button SkinButton;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.CheckBox selectionCheckBox;
        private System.Windows.Forms.LinkLabel lnkAdvancedSettings;
        private System.Windows.Forms.LinkLabel lnkValidationSettings;

        #endregion

        #region ListView Properties

        /// <summary>
        /// On first read this is copied from the real list view's validation settings, and later
        /// reads return that same object. Edits from the validation form therefore build up here,
        /// and UpdateComponentsValues copies them to each target. ListView needs ListViewDesigner,
        /// so the first read must come after EditComponent.
        /// </summary>
        private ListViewValidationFormResult ValidationSettings
        {
            get { return _validationSettings ?? (_validationSettings = new ListViewValidationFormResult(ListView.ValidationSettings)); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The flag is set after InitializeComponent so that the first Activated event runs the
        /// one-time setup. Until that setup clears it, UpdateSchemePreview renders nothing.
        /// </summary>
        public RadListViewEditForm()
        {
            InitializeComponent();
            _firstActivate = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the designated component of the form to be edited.
        /// </summary>
        protected SelleZo.Rad.Web.UI.RadListView ComponentToEdit { get; set; }

        /// <summary>
        /// Supplies the component, its site, the auto layouts and the data source view that this
        /// form reads.
        /// </summary>
        protected RadListViewDesigner ListViewDesigner { get; set; }

        #endregion

        #region Private Implementation

        /// <summary>
        /// Returns RadListView component.
        /// </summary>
        private SelleZo.Rad.Web.UI.RadListView ListView
        {
            get
            {
                // The "as" cast gives null when the designer's component is not a RadListView.
                return (ListViewDesigner.Component as SelleZo.Rad.Web.UI.RadListView);
            }
        }

        /// <summary>
        /// Gets or sets the value of skin textbox.
        /// </summary>
        public string Skin
        {
            // Also used as the skin of a created pager and passed to the selected layout.
            get { return SkinsTextBox.Text; }
            set
            {
                SkinsTextBox.Text = value;
            }
        }

        #endregion

        #region Member Functions

        /// <summary>
        /// Edits the specified RadListView component in this dialog.
        /// </summary>
        public bool EditComponent(SelleZo.Rad.Web.UI.RadListView listViewComponent, RadListViewDesigner listViewDesigner)
        {
            // Both must be set before PopulateLayoutBox reads AutoLayouts and before the Activated
            // event reads ListView.
            ListViewDesigner = listViewDesigner;
            ComponentToEdit = listViewComponent;

            // Initialize layouts list box
            PopulateLayoutBox();

            // Initialize pagerMode list box items
            PopulatePagerModeBox();
            
            // Blocks until the form closes; by then, on OK, FormClosing has already written the
            // choices to the list view.
            DialogResult res = ShowDialog();

            return (res == DialogResult.OK);
        }

        /// <summary>
        /// Populates the Pager Modes list box with modes.
        /// </summary>
        public void PopulatePagerModeBox()
        {
            // With DisplayMember set, the combo box shows and matches ModeName, so FindStringExact
            // in the Activated handler finds "None" by name. Index holds the position in
            // Enum.GetNames order, and items are appended without clearing, so a second call lists
            // every mode twice.
            this.pagerStyleDropDown.ValueMember = "Index";
            this.pagerStyleDropDown.DisplayMember = "ModeName";

            for (int i = 0; i < Enum.GetNames(typeof(PagerMode)).Length; i++)
            {
                string name = Enum.GetNames(typeof(PagerMode))[i];
                this.pagerStyleDropDown.Items.Add(new PagerModeBoxItem { Index = i, ModeName = name });
            }
        }

        /// <summary>
        /// Shared by the preview copy and, on OK, the real list view, so the preview and the final
        /// result get the same skin, paging and validation settings.
        /// </summary>
        private void UpdateComponentsValues(SelleZo.Rad.Web.UI.RadListView listView)
        {
            listView.Skin = SkinsTextBox.Text;
            listView.AllowPaging = pagingCheckBox.Checked;
            ValidationSettings.PopulateSettings(listView.ValidationSettings);
        }

        /// <summary>
        /// Updates the RadListView preview which is a flat html image with the changes from the different forms.
        /// </summary>
        private void UpdateSchemePreview()
        {
            // While the first activation is pending, the control changes made by the Activated
            // handler raise events that would land here; the guard turns them into no-ops so only
            // one render happens.
            if (!_firstActivate)
            {
                // Create a copy of the original control
                SelleZo.Rad.Web.UI.RadListView copiedListView = GetPreviewListView();

                // because we will use Designer.GetDesignTimeHtml() of the component, we need Site, it has Site already so no need to create new Site
                // Steps to follow: 1) create CLONE; 2) take DESIGNER; 3) copy SITE; 3) call RenderControl and it will internally check for Site not NULL
                IDesigner cloneDesigner = TypeDescriptor.CreateDesigner(copiedListView, typeof(IDesigner));
                // The clone borrows the real control's site; this is done before Initialize so the
                // designer sees a sited component.
                copiedListView.Site = ListView.Site; 
                cloneDesigner.Initialize(copiedListView);
                // The cast assumes TypeDescriptor returned a RadListViewDesigner for the clone.
                string html = ((RadListViewDesigner)cloneDesigner).GetDesignTimeHtml();

                // Write the new preview in the web browser.
                WriteToPreviewDocument(copiedListView, html);
            }
        }

        /// <summary>
        /// Prepares the list view script resources for broser preview
        /// </summary>
        protected void PrepareListViewPreviewer(SelleZo.Rad.Web.UI.RadListView previewListView)
        {
        }

        /// <summary>
        /// Writes html into the preview document and kicks of the preview.
        /// </summary>
        private void WriteToPreviewDocument(SelleZo.Rad.Web.UI.RadListView previewListView, string html)
        {
            // The handler is attached before navigating so it fires for about:blank, and it
            // detaches itself after writing. A new call overwrites the pending control and html.
            webBrowser1.Navigated += webBrowser1_Navigated;
            _previewListView = previewListView;
            _html = html;
            webBrowser1.Navigate("about:blank");
        }

        /// <summary>
        /// Writes a skeleton page whose head carries the design-time stylesheet for the preview
        /// control, then puts the rendered html into the "content" div. If nothing is pending, it
        /// returns at once.
        /// </summary>
        private void webBrowser1_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (_previewListView == null || _html == null) return;
            string referencesCss = SkinRegistrar.GetDesignTimeStyleSheet(_previewListView);
            string doc = string.Format(
                CultureInfo.InvariantCulture,
                "<html><head id=\"h\">{0}</head><body><form onsubmit=\"return;\"><div id=\"content\" style=\"overflow:auto\"></div></form></body></html>",
                referencesCss);

            webBrowser1.Document.Write(doc);


            HtmlElement content = webBrowser1.Document.GetElementById("content");

            // When the div is not found, the page keeps an empty body.
            if (content != null)
                content.InnerHtml = _html;

            webBrowser1.Navigated -= webBrowser1_Navigated;

        }

        /// <summary>
        /// Returns a new RadListView control based on the properties from the different forms.
        /// </summary>
        private SelleZo.Rad.Web.UI.RadListView GetPreviewListView()
        {
            // Create a copy of the original control
            SelleZo.Rad.Web.UI.RadListView copiedListView = new SelleZo.Rad.Web.UI.RadListView();

            // Populate new list view with properties from the different forms . 
            UpdateComponentsValues(copiedListView);

            // Set the list view item holders
            copiedListView.ItemPlaceholderID = ListView.ItemPlaceholderID;

            // Apply the selected style
            ApplySelectedStyle(copiedListView);

            return copiedListView;
        }

        /// <summary>
        /// Applies the selected style to the specified list view.
        /// </summary>
        private void ApplySelectedStyle(SelleZo.Rad.Web.UI.RadListView listView)
        {
            // Null when no layout is selected; the layout steps below are then skipped.
            RadListViewDesignLayout selectedLayout = (layoutsListBox.SelectedItem as RadListViewDesignLayout);

            // An option counts only while its checkbox is enabled. A checked but disabled "Enable
            // Deleting" gives allowDeleting = false.
            bool allowDeleting = (deletingCheckBox.Enabled) ? deletingCheckBox.Checked : false;
            bool allowEditing = (editingCheckBox.Enabled) ? editingCheckBox.Checked : false;
            bool allowInserting = (insertingCheckBox.Enabled) ? insertingCheckBox.Checked : false;
            bool allowSelection = (selectionCheckBox.Enabled) ? selectionCheckBox.Checked : false;
            SelleZo.Rad.Web.UI.RadDataPager dataPager = null;

            // Index 4 is excluded from pager creation, as is a null selection or unchecked paging;
            // the index maps to a PagerMode by its position in Enum.GetNames order.
            if (pagingCheckBox.Checked && (pagerStyleDropDown.SelectedItem != null) &&
                ((pagerStyleDropDown.SelectedItem as PagerModeBoxItem).Index != 4))
            {
                // The stored Index is turned into text and parsed as a number: Index 2 becomes
                // "2", which Enum.Parse reads as the PagerMode whose value is 2.
                RadDataPagerModes mode = new RadDataPagerModes((PagerMode)Enum.Parse(typeof(PagerMode), ((PagerModeBoxItem)this.pagerStyleDropDown.SelectedItem).Index.ToString()));

                // The pager is created against the edited component's site, not the preview
                // clone's, and takes the form's current skin.
                dataPager = mode.CreateDataPager(ListViewDesigner.Component.Site);
                dataPager.Skin = this.Skin;
            }

            // Only layouts implementing the stylable interface get the advanced item style, which
            // may still be null.
            if (selectedLayout != null && selectedLayout is IRadListViewStylableLayout)
            {
                ((IRadListViewStylableLayout)selectedLayout).ItemStyle = _floatedTileItemStyle;
            }

            // The layout puts its templates, the command buttons of the checked options and the
            // pager on the list view; an insert item goes first, as the list view opens it.
            if (selectedLayout != null)
            {
                selectedLayout.ApplyLayout(listView, dataPager, this.Skin, allowSelection, allowDeleting, allowEditing,
                    allowInserting ? SelleZo.Rad.Web.UI.RadListViewInsertItemPosition.FirstItem : SelleZo.Rad.Web.UI.RadListViewInsertItemPosition.None, false);
            }
        }

        /// <summary>
        /// Populates the layout box with the various layouts.
        /// </summary>
        private void PopulateLayoutBox()
        {
            // Get layouts

            foreach (RadListViewDesignLayout layout in ListViewDesigner.AutoLayouts)
            {
                // The layout objects themselves are the list items; ApplySelectedStyle casts
                // SelectedItem back to RadListViewDesignLayout.
                layoutsListBox.Items.Add(layout);
            }
        }

        #endregion

        #region Events

        private void RadListViewEditForm_Load(object sender, EventArgs e)
        {
            // Sets the checkbox and the dropdown's enabled state from ComponentToEdit's paging
            // before the first activation reloads them from ListView.
            pagerStyleDropDown.Enabled = pagingCheckBox.Checked = ComponentToEdit.AllowPaging;
        }

        /// <summary>
        /// Handler responsible for creating the event which shows the form of choosen skins.
        /// </summary>
        private void SkinButton_Click(object sender, EventArgs e)
        {
            // Create a new form from RadListViewSkinChooserForm.cs
            RadListViewSkinChooserForm skinForm = new RadListViewSkinChooserForm();
            // The chooser edits the same component. On OK the skin goes straight onto
            // ComponentToEdit, whatever this dialog's result later is. Setting the text box also
            // raises TextChanged, which refreshes the preview as well.
            if (skinForm.EditComponent(this.ComponentToEdit, ListViewDesigner))
            {
               this.SkinsTextBox.Text = skinForm.Skin;
                this.ComponentToEdit.Skin = this.SkinsTextBox.Text;
                this.UpdateSchemePreview();
            }
        }

        /// <summary>
        /// Only toggles the dropdown; it does not refresh the preview.
        /// </summary>
        private void pagingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            pagerStyleDropDown.Enabled = pagingCheckBox.Checked;
        }

        private void RadListViewEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only an OK close writes anything. If the list view already has content and the user
            // answers No, the close is cancelled and the dialog stays open. Otherwise the values,
            // then the layout, then the data keys are applied in that order.
            if ((this.DialogResult == DialogResult.OK))
            {
                if (!IsListViewEmpty() && DialogResult.No == ShowMessage("Do you want to regenerate the list view layout?", MessageBoxButtons.YesNo))
                {
                    e.Cancel = true;
                    return;
                }

                this.UpdateComponentsValues(this.ListView);
                
                this.ApplySelectedStyle(this.ListView);

                SetDataKeyNames();
            }
        }

        /// <summary>
        /// Collects the names of fields flagged as primary keys, in schema order. Fields Id (key)
        /// and Name give ["Id"]. A missing view or schema, no fields, or no key fields leaves
        /// DataKeyNames unchanged.
        /// </summary>
        private void SetDataKeyNames()
        {
            // Set the data key names to the primary keys of the Data Source.
            // No exception should be thrown when Data Source is not set yet.
            DesignerDataSourceView view = ListViewDesigner.DesignerView;
            if (view != null)
            {
                IDataSourceViewSchema schema = view.Schema;
                if (schema != null)
                {
                    IDataSourceFieldSchema[] fields = schema.GetFields();

                    if ((fields != null) && (fields.Length > 0))
                    {
                        // Add field names to the internal array list.
                        ArrayList fieldNames = new ArrayList();
                        foreach (IDataSourceFieldSchema fieldSchema in fields)
                        {
                            if (fieldSchema.PrimaryKey)
                                fieldNames.Add(fieldSchema.Name);
                        }

                        // Copy field names to the string array.
                        int count = fieldNames.Count;
                        if (count > 0)
                        {
                            string[] keyNames = new string[count];
                            fieldNames.CopyTo(keyNames, 0);

                            // Set the data key names of the list view.
                            ListView.DataKeyNames = keyNames;
                        }
                    }
                }
            }
        }

        protected DialogResult ShowMessage(string message, MessageBoxButtons buttons)
        {
            // Uses the host's IUIService from the list view's site, with an empty caption.
            IUIService uiService = (IUIService)ListView.Site.GetService(typeof(IUIService));
            return uiService.ShowMessage(message, String.Empty, buttons);
        }

        /// <summary>
        /// Activated fires each time the form gains focus; the flag limits this block to the first
        /// time. It loads the skin and paging from ListView, preselects the "None" pager mode if
        /// listed and selects the first layout, which needs at least one layout in the list. It
        /// then clears the flag and renders the preview once.
        /// </summary>
        private void RadListViewEditForm_Activated(object sender, EventArgs e)
        {
            if (_firstActivate)
            {
                // Initialize form controls. 
                SkinsTextBox.Text = ListView.Skin;
                pagingCheckBox.Checked = ListView.AllowPaging;

                int modeIndex = pagerStyleDropDown.FindStringExact(PagerMode.None.ToString());
                if (modeIndex > -1)
                {
                    pagerStyleDropDown.SelectedIndex = modeIndex;
                }

                // Select first item in the layout list
                layoutsListBox.SelectedIndex = 0;

                _firstActivate = false;

                // Update scheme.
                UpdateSchemePreview();
            }
        }

        /// <summary>
        /// True only when there are no data keys, no insert item position and all eight templates
        /// are null; any one of them set counts as content and triggers the regenerate prompt.
        /// </summary>
        private bool IsListViewEmpty()
        {
            return (
                   ListView.DataKeyNames.Length == 0 &&
                   ListView.InsertItemPosition == SelleZo.Rad.Web.UI.RadListViewInsertItemPosition.None &&
                   ListView.AlternatingItemTemplate == null && ListView.EditItemTemplate == null &&
                   ListView.EmptyDataTemplate == null && ListView.InsertItemTemplate == null &&
                   ListView.ItemSeparatorTemplate == null && ListView.ItemTemplate == null &&
                   ListView.LayoutTemplate == null && ListView.SelectedItemTemplate == null
                   );
        }

        private void layoutsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Advanced settings apply only to the floated tiles layout, so the link is enabled
            // just for it.
            lnkAdvancedSettings.Enabled = layoutsListBox.SelectedItem is RadListViewDesignFloatedTilesLayout;
            UpdateSchemePreview();
        }

        private void SkinsTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateSchemePreview();
        }

        private void editingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateSchemePreview();
        }

        private void deletingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateSchemePreview();
        }

        private void insertingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateSchemePreview();
        }

        private void sortingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateSchemePreview();
        }

        private void selectionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateSchemePreview();
        }

        private void pagerStyleDropDown_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_firstActivate)
            {
                UpdateSchemePreview();
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Refreshes the preview before the dialog closes; the real component is written in
            // FormClosing.
            UpdateSchemePreview();
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var advForm = new RadListViewAdvancedLayoutForm();
            // The form gets the current style; only a true result replaces it and refreshes the
            // preview.
            if (advForm.ShowForm(ListViewDesigner, this._floatedTileItemStyle))
            {
                this._floatedTileItemStyle = advForm.FloatedTileItemStyle;
                UpdateSchemePreview();
            }
        }

        private void lnkValidationSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var form = new RadListViewValidationForm();
            // On a true result the form writes into the cached ValidationSettings, which
            // UpdateComponentsValues later copies onto the list view.
            if(form.ShowForm(ListViewDesigner))
            {
                form.FillSettings(this.ValidationSettings);
                UpdateSchemePreview();
            }
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Disposes the designer container, then lets the base form dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires their events. btnApply, btnOK, btnCancel, btnClose and
        /// label1 are not declared here, so they come from the base editor. Apply is hidden and
        /// Close returns Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RadListViewEditForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.layoutsListBox = new System.Windows.Forms.ListBox();
            this.lnkAdvancedSettings = new System.Windows.Forms.LinkLabel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.SkinButton = new System.Windows.Forms.Button();
            this.SkinsTextBox = new System.Windows.Forms.TextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.selectionCheckBox = new System.Windows.Forms.CheckBox();
            this.pagerStyleDropDown = new System.Windows.Forms.ComboBox();
            this.pagingCheckBox = new System.Windows.Forms.CheckBox();
            this.insertingCheckBox = new System.Windows.Forms.CheckBox();
            this.deletingCheckBox = new System.Windows.Forms.CheckBox();
            this.editingCheckBox = new System.Windows.Forms.CheckBox();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.lnkValidationSettings = new System.Windows.Forms.LinkLabel();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(407, 489);
            this.btnApply.Size = new System.Drawing.Size(97, 23);
            this.btnApply.Visible = false;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(588, 489);
            this.btnOK.Size = new System.Drawing.Size(97, 23);
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(691, 489);
            this.btnCancel.Size = new System.Drawing.Size(97, 23);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(764, 8);
            // 
            // label1
            // 
            this.label1.Text = "Telerik RadListView Property Builder";
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(212)))), ((int)(((byte)(195)))));
            this.groupBox1.Controls.Add(this.layoutsListBox);
            this.groupBox1.Controls.Add(this.lnkAdvancedSettings);
            this.groupBox1.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.groupBox1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.groupBox1.Location = new System.Drawing.Point(12, 44);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(206, 156);
            this.groupBox1.TabIndex = 17;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "List View Layout";
            // 
            // layoutsListBox
            // 
            this.layoutsListBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(212)))), ((int)(((byte)(195)))));
            this.layoutsListBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.layoutsListBox.FormattingEnabled = true;
            this.layoutsListBox.ItemHeight = 14;
            this.layoutsListBox.Location = new System.Drawing.Point(7, 19);
            this.layoutsListBox.Name = "layoutsListBox";
            this.layoutsListBox.Size = new System.Drawing.Size(193, 112);
            this.layoutsListBox.TabIndex = 0;
            this.layoutsListBox.SelectedIndexChanged += new System.EventHandler(this.layoutsListBox_SelectedIndexChanged);
            // 
            // lnkAdvancedSettings
            // 
            this.lnkAdvancedSettings.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.lnkAdvancedSettings.AutoSize = true;
            this.lnkAdvancedSettings.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(212)))), ((int)(((byte)(195)))));
            this.lnkAdvancedSettings.CausesValidation = false;
            this.lnkAdvancedSettings.Enabled = false;
            this.lnkAdvancedSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lnkAdvancedSettings.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.lnkAdvancedSettings.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.lnkAdvancedSettings.Location = new System.Drawing.Point(66, 134);
            this.lnkAdvancedSettings.Name = "lnkAdvancedSettings";
            this.lnkAdvancedSettings.Size = new System.Drawing.Size(132, 13);
            this.lnkAdvancedSettings.TabIndex = 21;
            this.lnkAdvancedSettings.TabStop = true;
            this.lnkAdvancedSettings.Text = "Advanced Layout Settings";
            this.lnkAdvancedSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // groupBox2
            // 
            this.groupBox2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(212)))), ((int)(((byte)(195)))));
            this.groupBox2.Controls.Add(this.SkinButton);
            this.groupBox2.Controls.Add(this.SkinsTextBox);
            this.groupBox2.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.groupBox2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.groupBox2.Location = new System.Drawing.Point(12, 206);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(206, 51);
            this.groupBox2.TabIndex = 18;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Skin";
            // 
            // SkinButton
            // 
            this.SkinButton.Location = new System.Drawing.Point(170, 18);
            this.SkinButton.Name = "SkinButton";
            this.SkinButton.Size = new System.Drawing.Size(28, 23);
            this.SkinButton.TabIndex = 1;
            this.SkinButton.Text = "...";
            this.SkinButton.UseVisualStyleBackColor = true;
            this.SkinButton.Click += new System.EventHandler(this.SkinButton_Click);
            // 
            // SkinsTextBox
            // 
            this.SkinsTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.SkinsTextBox.Location = new System.Drawing.Point(15, 19);
            this.SkinsTextBox.Name = "SkinsTextBox";
            this.SkinsTextBox.Size = new System.Drawing.Size(149, 20);
            this.SkinsTextBox.TabIndex = 0;
            this.SkinsTextBox.TextChanged += new System.EventHandler(this.SkinsTextBox_TextChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(212)))), ((int)(((byte)(195)))));
            this.groupBox3.Controls.Add(this.selectionCheckBox);
            this.groupBox3.Controls.Add(this.pagerStyleDropDown);
            this.groupBox3.Controls.Add(this.pagingCheckBox);
            this.groupBox3.Controls.Add(this.insertingCheckBox);
            this.groupBox3.Controls.Add(this.deletingCheckBox);
            this.groupBox3.Controls.Add(this.editingCheckBox);
            this.groupBox3.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.groupBox3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.groupBox3.Location = new System.Drawing.Point(12, 263);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(206, 173);
            this.groupBox3.TabIndex = 19;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Options";
            // 
            // selectionCheckBox
            // 
            this.selectionCheckBox.AutoSize = true;
            this.selectionCheckBox.Location = new System.Drawing.Point(16, 91);
            this.selectionCheckBox.Name = "selectionCheckBox";
            this.selectionCheckBox.Size = new System.Drawing.Size(116, 18);
            this.selectionCheckBox.TabIndex = 6;
            this.selectionCheckBox.Text = "Enable Selection";
            this.selectionCheckBox.UseVisualStyleBackColor = true;
            this.selectionCheckBox.CheckedChanged += new System.EventHandler(this.selectionCheckBox_CheckedChanged);
            // 
            // pagerStyleDropDown
            // 
            this.pagerStyleDropDown.Enabled = false;
            this.pagerStyleDropDown.FormattingEnabled = true;
            this.pagerStyleDropDown.Location = new System.Drawing.Point(16, 139);
            this.pagerStyleDropDown.Name = "pagerStyleDropDown";
            this.pagerStyleDropDown.Size = new System.Drawing.Size(183, 22);
            this.pagerStyleDropDown.TabIndex = 5;
            this.pagerStyleDropDown.SelectedIndexChanged += new System.EventHandler(this.pagerStyleDropDown_SelectedIndexChanged);
            // 
            // pagingCheckBox
            // 
            this.pagingCheckBox.AutoSize = true;
            this.pagingCheckBox.Location = new System.Drawing.Point(16, 115);
            this.pagingCheckBox.Name = "pagingCheckBox";
            this.pagingCheckBox.Size = new System.Drawing.Size(102, 18);
            this.pagingCheckBox.TabIndex = 4;
            this.pagingCheckBox.Text = "Enable Paging";
            this.pagingCheckBox.UseVisualStyleBackColor = true;
            this.pagingCheckBox.CheckedChanged += new System.EventHandler(this.pagingCheckBox_CheckedChanged);
            // 
            // insertingCheckBox
            // 
            this.insertingCheckBox.AutoSize = true;
            this.insertingCheckBox.Location = new System.Drawing.Point(15, 67);
            this.insertingCheckBox.Name = "insertingCheckBox";
            this.insertingCheckBox.Size = new System.Drawing.Size(115, 18);
            this.insertingCheckBox.TabIndex = 2;
            this.insertingCheckBox.Text = "Enable Inserting";
            this.insertingCheckBox.UseVisualStyleBackColor = true;
            this.insertingCheckBox.CheckedChanged += new System.EventHandler(this.insertingCheckBox_CheckedChanged);
            // 
            // deletingCheckBox
            // 
            this.deletingCheckBox.AutoSize = true;
            this.deletingCheckBox.Location = new System.Drawing.Point(15, 43);
            this.deletingCheckBox.Name = "deletingCheckBox";
            this.deletingCheckBox.Size = new System.Drawing.Size(110, 18);
            this.deletingCheckBox.TabIndex = 1;
            this.deletingCheckBox.Text = "Enable Deleting";
            this.deletingCheckBox.UseVisualStyleBackColor = true;
            this.deletingCheckBox.CheckedChanged += new System.EventHandler(this.deletingCheckBox_CheckedChanged);
            // 
            // editingCheckBox
            // 
            this.editingCheckBox.AutoSize = true;
            this.editingCheckBox.Location = new System.Drawing.Point(15, 19);
            this.editingCheckBox.Name = "editingCheckBox";
            this.editingCheckBox.Size = new System.Drawing.Size(102, 18);
            this.editingCheckBox.TabIndex = 0;
            this.editingCheckBox.Text = "Enable Editing";
            this.editingCheckBox.UseVisualStyleBackColor = true;
            this.editingCheckBox.CheckedChanged += new System.EventHandler(this.editingCheckBox_CheckedChanged);
            // 
            // webBrowser1
            // 
            this.webBrowser1.AllowNavigation = false;
            this.webBrowser1.AllowWebBrowserDrop = false;
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser1.Location = new System.Drawing.Point(229, 42);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScrollBarsEnabled = false;
            this.webBrowser1.Size = new System.Drawing.Size(564, 441);
            this.webBrowser1.TabIndex = 20;
            this.webBrowser1.TabStop = false;
            this.webBrowser1.WebBrowserShortcutsEnabled = false;
            // 
            // lnkValidationSettings
            // 
            this.lnkValidationSettings.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.lnkValidationSettings.AutoSize = true;
            this.lnkValidationSettings.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(212)))), ((int)(((byte)(195)))));
            this.lnkValidationSettings.CausesValidation = false;
            this.lnkValidationSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lnkValidationSettings.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.lnkValidationSettings.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.lnkValidationSettings.Location = new System.Drawing.Point(124, 448);
            this.lnkValidationSettings.Name = "lnkValidationSettings";
            this.lnkValidationSettings.Size = new System.Drawing.Size(94, 13);
            this.lnkValidationSettings.TabIndex = 22;
            this.lnkValidationSettings.TabStop = true;
            this.lnkValidationSettings.Text = "Validation Settings";
            this.lnkValidationSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkValidationSettings_LinkClicked);
            // 
            // RadListViewEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(800, 525);
            this.Controls.Add(this.lnkValidationSettings);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.webBrowser1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.Name = "RadListViewEditForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RadListViewEditForm";
            this.Load += new System.EventHandler(this.RadListViewEditForm_Load);
            this.Activated += new System.EventHandler(this.RadListViewEditForm_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RadListViewEditForm_FormClosing);
            this.Controls.SetChildIndex(this.groupBox3, 0);
            this.Controls.SetChildIndex(this.groupBox2, 0);
            this.Controls.SetChildIndex(this.webBrowser1, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.btnClose, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnApply, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.lnkValidationSettings, 0);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Combo box item pairing a pager mode name with its position in Enum.GetNames order.
        /// </summary>
        private class PagerModeBoxItem
        {
            public string ModeName { get; set; }

            public int Index { get; set; }

            public override string ToString()
            {
                return string.Format("ModeName: {0}", ModeName);
            }
        }

        #endregion
    }
}
