/*
 * Edits the value ranges of one KPI on the dashboard supplied by the IDashboardState service. It
 * shows the KPI's name, lets the user pick a numeric data column, and lists the ranges in a grid
 * whose rows are all kept in edit mode. The KPI is remembered only by its Id in view state and is
 * looked up again on every access. Edits in a row's controls become named grid commands through
 * FireCommandEvent; OnKpiRangesGridItemCommand applies each one to CurrentKpi.Ranges and rebinds
 * the grid. Custom column editors build the From and To numeric boxes with required validators.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Analytics.Design
{
    public class KpiRangeEditorForm : SequenceUserControl
    {
        #region Protected / Public / Internal Members

        #region Controls

        protected Label KpiNameLabel;
        protected Label DataFieldLabel;
        protected RadComboBox NumericDataColumnsComboBox;
        protected RadGrid KpiRangesGrid;

        #endregion

        #region Properties

        /// <summary>
        /// Looks up the IDashboardState service on first use and keeps it in dashboardState; the
        /// Dashboard itself is read through that service on every call.
        /// </summary>
        private Dashboard Dashboard
        {
            get
            {
                if (dashboardState == null)
                    dashboardState = GetService<IDashboardState>();
                return dashboardState.Dashboard;
            }
        }

        /// <summary>
        /// Backed by a field that SaveViewState writes, so it survives postbacks. Initialize sets
        /// it to false and the next OnPreRender sets it back to true.
        /// </summary>
        private bool Initialized
        {
            get { return initialized; }
            set { initialized = value; }
        }

        /// <summary>
        /// No KPI object is stored, only its Id, so this returns null when parentKpiId is
        /// Guid.Empty or when no dashboard KPI has that Id. SingleOrDefault throws if two KPIs
        /// share the Id.
        /// </summary>
        internal Kpi CurrentKpi
        {
            get
            {
                return
                    Dashboard.Kpis.SingleOrDefault(
                        k => k.Id == this.parentKpiId);
            }

            set
            {
                if (value != null)
                {
                    // The Id has to be stored before Initialize runs, because Initialize reads the
                    // KPI back through this getter.
                    this.parentKpiId = value.Id;
                    Initialize();
                }
                else
                {
                    // Child state is cleared while the old Id is still set, so controls from the
                    // previous KPI carry no values into the next selection.
                    Invalidate();
                    this.parentKpiId = Guid.Empty;
                }
            }
        }


        #endregion

        #region Overriden methods

        /// <summary>
        /// A new control instance is built on every request, so the name-change subscription is
        /// made again on each load, and only when a KPI is selected.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if(CurrentKpi != null)
                CurrentKpi.PropertyChanged += OnCurrentKpiPropertyChanged;
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!Initialized)
                Initialized = true;

            if (CurrentKpi != null)
            {

                // Allow user to edit column only if there are no ranges
                if (CurrentKpi.Ranges.Count == 0)
                {
                    NumericDataColumnsComboBox.Enabled = true;

                    // If user has not yet selected any column, make
                    // sure user understands what he should do at this point
                    if (NumericDataColumnsComboBox.SelectedIndex == -1)
                        KpiRangesGrid.MasterTableView.NoMasterRecordsText =
                            "Select Data Field to start adding Ranges";
                    else
                        KpiRangesGrid.MasterTableView.NoMasterRecordsText =
                            "Start adding Ranges to the KPI";
                }
                else
                {
                    NumericDataColumnsComboBox.Enabled = false;
                }

                // The fixed key "adjustKpiRangesGrid" registers the script once per request. The
                // argument is '#' followed by the grid's ClientID.
                ScriptManager.RegisterStartupScript(
                    KpiRangesGrid, KpiRangesGrid.GetType(), "adjustKpiRangesGrid",
                    string.Format("AdjustToBodyHeight('#{0}');", KpiRangesGrid.ClientID),
                    true);
            }
        }

        /// <summary>
        /// Expects the three-slot array written by SaveViewState: [0] is the base state, [1] is
        /// parentKpiId and [2] is initialized. A null slot leaves that value as it is.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
                var state = (object[])savedState;
                if (state[0] != null)
                    base.LoadViewState(state[0]);
                if (state[1] != null)
                    this.parentKpiId = (Guid)state[1];
                if (state[2] != null)
                    this.initialized = (bool)state[2];
            }
        }

        protected override object SaveViewState()
        {
            object result = base.SaveViewState();
            // The slot order must match LoadViewState. parentKpiId is written even when it is
            // Guid.Empty.
            return new[] { result, this.parentKpiId, this.initialized };
        }

        #endregion

        #endregion

        #region Private Members

        private IDashboardState dashboardState;
        private bool initialized;
        private Guid parentKpiId;

        /// <summary>
        /// Rebinds every control for the KPI just set. It fills the name label, lists only the
        /// numeric columns of the dashboard's data view, preselects the KPI's column and rebinds
        /// the grid, which raises NeedDataSource.
        /// </summary>
        private void Initialize()
        {
            Initialized = false;
            
            KpiNameLabel.Text = CurrentKpi.Name;

            // Selection is cleared before rebinding so the previous KPI's column is not left
            // selected.
            NumericDataColumnsComboBox.ClearSelection();
            NumericDataColumnsComboBox.DataSource = Dashboard.DataView.Columns.Where(dc => dc.IsNumeric);
            NumericDataColumnsComboBox.DataBind();

            // Combo item values must be the column Guid as a string, the same form that
            // OnNumericDataColumnsComboBoxSelectedIndexChanged parses from e.Value.
            if (CurrentKpi.DataColumn != null)
                NumericDataColumnsComboBox.SelectedValue =
                    CurrentKpi.DataColumn.ToId.ToString();

            KpiRangesGrid.Rebind();
        }

        private void Invalidate()
        {
            this.initialized = false;
            ClearChildState();
        }

        /// <summary>
        /// Only a change to Name updates the form; changes to any other KPI property are ignored
        /// here.
        /// </summary>
        private void OnCurrentKpiPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "Name")
                KpiNameLabel.Text = CurrentKpi.Name;
        }

        /// <summary>
        /// Attached in OnKpiRangesGridItemCreated. It forwards the box's nullable double Value as
        /// the command argument; NamingContainer is the grid row that owns the box.
        /// </summary>
        private void OnFromTextBoxTextChanged(object sender, EventArgs e)
        {
            var textBox = (RadNumericTextBox)sender;
            var item = textBox.NamingContainer as GridDataItem;
            if (item != null)
                item.FireCommandEvent("FromChanged", textBox.Value);
        }

        private void OnToTextBoxTextChanged(object sender, EventArgs e)
        {
            var textBox = (RadNumericTextBox)sender;
            var item = textBox.NamingContainer as GridDataItem;
            if (item != null)
                item.FireCommandEvent("ToChanged", textBox.Value);
        }
        #endregion

        #region UI Events

        protected void OnNameTextBoxTextChanged(object sender, EventArgs e)
        {
            var textBox = (TextBox)sender;
            var item = textBox.NamingContainer as GridDataItem;
            if (item != null)
                item.FireCommandEvent("NameChanged", textBox.Text);
        }

        /// <summary>
        /// ItemCreated also runs when rows are rebuilt from view state on a postback, so the
        /// TextChanged handlers are attached in time for the change events to fire.
        /// </summary>
        protected void OnKpiRangesGridItemCreated(object sender, GridItemEventArgs e)
        {
            if (CurrentKpi != null)
            {
                if (e.Item is GridPagerItem)
                {
                    // The Add link in the pager is enabled only after the KPI has a data column.
                    e.Item.FindControl<LinkButton>("AddNewRangeLinkButton").Enabled = CurrentKpi.DataColumn != null;
                }
                else
                {
                    var dataItem = e.Item as GridDataItem;
                    if (dataItem != null && dataItem.IsInEditMode)
                    {
                        var nameTextBox = dataItem.FindControl<TextBox>("KpiRangeNameTextBox");
                        if (nameTextBox != null)
                            nameTextBox.TextChanged += OnNameTextBoxTextChanged;

                        var toNumericTextBox = dataItem.FindControl<RadNumericTextBox>("ToNumericTextBox");
                        if (toNumericTextBox != null)
                            toNumericTextBox.TextChanged += OnToTextBoxTextChanged;

                        var fromNumericTextBox = dataItem.FindControl<RadNumericTextBox>("FromNumericTextBox");
                        if (fromNumericTextBox != null)
                            fromNumericTextBox.TextChanged += OnFromTextBoxTextChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Copies each range's color, name and description into the editors of its row. Rows reach
        /// this handler in edit mode because OnKpiRangesGridPreRender sets Edit before rebinding.
        /// </summary>
        protected void OnKpiRangesGridItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item  is GridEditableItem && e.Item.IsInEditMode)
            {
                var item = e.Item as GridEditableItem;
                var kpiRange = (KpiRange)e.Item.DataItem;
                var kpi = (Kpi)kpiRange.Parent;
                var dataColumn = kpi.DataColumn.DataColumn;


                // Color
                item["ColorColumn"].FindControl<RadColorPicker>("ColorPicker").SelectedColor
                    = kpiRange.Color;

                // name
                item["NameColumn"].FindControl<TextBox>("KpiRangeNameTextBox").Text =
                    kpiRange.Name;

                // description
                item["DescriptionColumn"].FindControl<TextBox>("DescriptionTextBox").Text =
                    kpiRange.Description;


                // Delete image button
                if(e.Item.ItemIndex + 1 == CurrentKpi.Ranges.Count)
                {
                    // Only the last row gets a usable delete button, because its ItemIndex + 1
                    // equals Ranges.Count (index 2 of 3 ranges), so ranges are removed from the
                    // end only.
                    var deleteImageButton = item["DeleteColumn"].FindControl<ImageButton>("DeleteRangeImageButton");
                    deleteImageButton.Enabled = true;
                    deleteImageButton.Visible = true;
                }
            }
        }

        /// <summary>
        /// Binds the KPI's Ranges list itself; with no KPI selected no data source is set.
        /// </summary>
        protected void OnKpiRangesGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            if (CurrentKpi != null)
                KpiRangesGrid.DataSource = CurrentKpi.Ranges;
        }

        protected void OnNumericDataColumnsComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // new Guid throws FormatException if the combo value is not a Guid string.
            CurrentKpi.DataColumn = new DataColumnReference(new Guid(e.Value));
        }

        /// <summary>
        /// Puts every editable row into edit mode and rebinds, so all ranges are always shown as
        /// editors.
        /// </summary>
        protected void OnKpiRangesGridPreRender(object sender, EventArgs e)
        {
            foreach (GridItem item in KpiRangesGrid.MasterTableView.Items)
            {
                if (item is GridEditableItem)
                    ((GridEditableItem) item).Edit = true;
            }
            KpiRangesGrid.Rebind();
        }

        protected void OnKpiRangesGridDeleteCommand(object sender, GridCommandEventArgs e)
        {
            // Relies on the row's ItemIndex being the range's position in Ranges.
            var currentKpiRange = CurrentKpi.Ranges[e.Item.ItemIndex];
            CurrentKpi.Ranges.Remove(currentKpiRange);
        }

        /// <summary>
        /// Dispatches on CommandName, and every command, unknown ones included, ends with a Rebind
        /// so the grid shows the changed ranges.
        /// </summary>
        protected void OnKpiRangesGridItemCommand(object sender, GridCommandEventArgs e)
        {
            if (e.CommandName == "AddNewRange")
            {
                var kpiRange = new KpiRange();
                var levelNumber = 0;

                if (CurrentKpi.Ranges.Count > 0)
                {
                    // Picks the ranges whose name starts with "level" in any case; the rest of
                    // each name is parsed as the level number.
                    var levels = from r in CurrentKpi.Ranges
                                 where r.Name.ToLower().StartsWith("level")
                                 select r;

                    // if any 'level #' found, calculate next level' order number
                    if (levels.Any())
                    {
                        levelNumber = levels.Select(r =>
                        {
                            int n;

                            // int.TryParse allows leading white space, so "Level 2" gives 2 and
                            // "Levels" gives 0. For "Level1", "level3" and "Levels" the maximum is
                            // 3 and the new range is named "Level4"; with no such names the new
                            // range is "Level1".
                            if (!int.TryParse(r.Name.ToLower().Substring("level".Length), out n))
                                n = 0;

                            return n;
                        }).Max();
                    }
                }

                // Initialize the new  range with default values
                kpiRange.Name = string.Format("Level{0}", ++levelNumber);
                // Defaults for a new range: black, description equal to the name, and the span 0
                // to 1000.
                kpiRange.Color = Color.Black;
                kpiRange.Description = kpiRange.Name;
                kpiRange.From = 0;

                kpiRange.To = 1000;

                CurrentKpi.Ranges.Add(kpiRange);
            }
            else if (e.CommandName == "NameChanged")
            {
                // Validate runs every validator on the page, including the name's
                // special-character check; the new name is stored only if all of them pass.
                this.Page.Validate();
                if (this.Page.IsValid)
                    CurrentKpi.Ranges[e.Item.ItemIndex].Name = (string) e.CommandArgument;
            }
            else if (e.CommandName == "DescriptionChanged")
            {
                // The DescriptionChanged command carries no argument, so the text is read back
                // from the row's TextBox.
                var textBox = ((GridEditableItem)e.Item)["DescriptionColumn"].FindControl<TextBox>("DescriptionTextBox");
                CurrentKpi.Ranges[e.Item.ItemIndex].Description = textBox.Text;
            }
            else if (e.CommandName == "FromChanged")
            {
                // Convert.ToInt32 rounds the double to the nearest integer with ties going to even
                // (7.5 gives 8, 6.5 gives 6), and a null value gives 0.
                CurrentKpi.Ranges[e.Item.ItemIndex].From = Convert.ToInt32(e.CommandArgument);
                 
            }
            else if (e.CommandName == "ToChanged")
            {
                CurrentKpi.Ranges[e.Item.ItemIndex].To = Convert.ToInt32(e.CommandArgument);
            }
            else if (e.CommandName == "ColorChanged")
            {
                var picker = ((GridEditableItem)e.Item)["ColorColumn"].FindControl<RadColorPicker>("ColorPicker");
                CurrentKpi.Ranges[e.Item.ItemIndex].Color = picker.SelectedColor;
            }

            KpiRangesGrid.Rebind();
        }

        /// <summary>
        /// Forwards the change as a DescriptionChanged command with a null argument; the command
        /// handler reads the text itself.
        /// </summary>
        protected void OnDescriptionTextBoxTextChanged(object sender, EventArgs e)
        {
            var item = ((Control)sender).NamingContainer as GridDataItem;
            if (item != null)
                item.FireCommandEvent("DescriptionChanged", null);
        }

        /// <summary>
        /// Editor for the To column: a post-back numeric box paired with a required-field
        /// validator, with limits set when the row is bound.
        /// </summary>
        private class KpiRangeToTextBoxColumnEditor : GridTextColumnEditor
        {
            private RadNumericTextBox toTextBox;
            private RequiredFieldValidator toRequiredValidator;
            private KpiRangeEditorForm rangeForm;

            public override string Text
            {
                get { return toTextBox.Text; }
                set { toTextBox.Text = value; }
            }

            /// <summary>
            /// True once the box has been created by AddControlsToContainer or found by
            /// LoadControlsFromContainer.
            /// </summary>
            public override bool IsInitialized
            {
                get { return toTextBox != null; }
            }

            DataColumn DataColumn
            {
                get
                {
                    return ((Kpi)((KpiRange)this.ContainerItem.DataItem).Parent).DataColumn.DataColumn;
                }
            }

            private KpiRange Range
            {
                get { return (KpiRange)this.ContainerItem.DataItem; }
            }

            public KpiRangeToTextBoxColumnEditor(KpiRangeEditorForm form)
            {
                rangeForm = form;
            }

            protected override void LoadControlsFromContainer()
            {
                // Try to load the textbox and the validators that were created by the AddControlsToContainer.
                // They should have persisted in the ViewState and should be created in each postback
                this.toTextBox = this.ContainerControl.FindControl<RadNumericTextBox>("ToNumericTextBox");
                // Since the validators are not referenced in the class this is enough
            }

            /// <summary>
            /// The ID "ToNumericTextBox" must match the lookups in LoadControlsFromContainer and
            /// OnKpiRangesGridItemCreated, or the box is not found again on postback.
            /// </summary>
            protected override void AddControlsToContainer()
            {
                this.toTextBox = new RadNumericTextBox();
                this.toTextBox.ID = "ToNumericTextBox";
                this.toTextBox.Skin = "AppWindow";
                this.toTextBox.EnableEmbeddedSkins = false;
                this.toTextBox.AutoPostBack = true;
                this.toTextBox.DataBinding += OnToTextBoxDataBinding;
                this.ContainerControl.Controls.Add(this.toTextBox);

                this.toRequiredValidator = new RequiredFieldValidator();
                this.toRequiredValidator.ID = "ToRequiredFieldValidator";
                this.toRequiredValidator.ControlToValidate = this.toTextBox.ID;
                // Display None keeps the validator's message out of the row; it can only appear
                // elsewhere on the page.
                this.toRequiredValidator.Display = ValidatorDisplay.None;
                this.toRequiredValidator.ErrorMessage = "To is required";
                this.toRequiredValidator.SetFocusOnError = true;
                this.ContainerControl.Controls.Add(this.toRequiredValidator);
            }

            /// <summary>
            /// The minimum is the range's From value, so To cannot be set below it. Integral
            /// columns show 0 decimal digits.
            /// </summary>
            private void OnToTextBoxDataBinding(object sender, EventArgs e)
            {
                toTextBox.Value = Range.To;
                toTextBox.MinValue = Range.From;

                if (DataColumn.IsIntegralTypeColumn())
                    toTextBox.NumberFormat.DecimalDigits = 0;
            }
        }

        /// <summary>
        /// Editor for the From column, built the same way as the To editor except that only the
        /// first row can be edited.
        /// </summary>
        private class KpiRangeFromTextBoxColumnEditor : GridTextColumnEditor
        {
            private RadNumericTextBox fromTextBox;
            private RequiredFieldValidator fromRequiredValidator;
            private KpiRangeEditorForm rangeForm;

            DataColumn DataColumn
            {
                get
                {
                    return ((Kpi)((KpiRange)this.ContainerItem.DataItem).Parent).DataColumn.DataColumn;
                }
            }

            private KpiRange Range
            {
                get { return (KpiRange)this.ContainerItem.DataItem; }
            }
            public override bool IsInitialized
            {
                get { return fromTextBox != null; }
            }

            public override string Text
            {
                get { return fromTextBox.Text; }
                set { fromTextBox.Text = value; }
            }

            public KpiRangeFromTextBoxColumnEditor(KpiRangeEditorForm rangeForm)
            {
                this.rangeForm = rangeForm;
            }

            protected override void LoadControlsFromContainer()
            {
                // Try to load the textbox and the validators that were created by the AddControlsToContainer.
                // They should have persisted in the ViewState and should be created in each postback
                this.fromTextBox = this.ContainerControl.FindControl<RadNumericTextBox>("FromNumericTextBox");
                // Since the validators are not referenced in the class this is enough
            }

            protected override void AddControlsToContainer()
            {
                this.fromTextBox = new RadNumericTextBox();
                this.fromTextBox.ID = "FromNumericTextBox";
                this.fromTextBox.Skin = "AppWindow";
                this.fromTextBox.EnableEmbeddedSkins = false;
                this.fromTextBox.AutoPostBack = true;
                this.fromTextBox.CausesValidation = true;
                this.fromTextBox.DataBinding += OnFromTextBoxDataBinding;
                // Row 0 gets an enabled, writable From box; every later row gets a disabled,
                // read-only one.
                this.fromTextBox.Enabled = ContainerItem.ItemIndex == 0;
                this.fromTextBox.ReadOnly = ContainerItem.ItemIndex > 0;
                this.ContainerControl.Controls.Add(this.fromTextBox);

                this.fromRequiredValidator = new RequiredFieldValidator();
                this.fromRequiredValidator.ID = "FromRequiredFieldValidator";
                this.fromRequiredValidator.ControlToValidate = this.fromTextBox.ID;
                this.fromRequiredValidator.Display = ValidatorDisplay.None;
                this.fromRequiredValidator.ErrorMessage = "From value is required";
                this.fromRequiredValidator.SetFocusOnError = true;
                this.ContainerControl.Controls.Add(this.fromRequiredValidator);
            }

            private void OnFromTextBoxDataBinding(object sender, EventArgs e)
            {
                // The range's To value is the maximum, so From cannot be set above it.
                fromTextBox.MaxValue = Range.To;
        
                if (DataColumn.IsIntegralTypeColumn())
                    fromTextBox.NumberFormat.DecimalDigits = 0;
            }
        }

        protected void OnSpecialCharacterNameValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            // A name must start with one or more letters or underscores (word characters that are
            // not digits), followed by word characters and spaces. "Level 2" passes; "2nd",
            // "High-risk" and an empty string fail.
            var regex = new Regex(@"^[^\d\W]+[\w\s]*$");
            args.IsValid = regex.IsMatch(args.Value);

            if (!args.IsValid)
                ((IUIService)this.Page).ShowError(((CustomValidator) source).ErrorMessage);
        }
        #endregion

        /// <summary>
        /// Gives the bound columns whose DataField is "From" or "To" the custom editors; every
        /// other column keeps the grid's default editor.
        /// </summary>
        protected void OnKpiRangesGridCreateColumnEditor(object sender, GridCreateColumnEditorEventArgs e)
        {
            var column = e.Column as GridBoundColumn;
           if (column != null)
           {
               if (column.DataField == "From")
               {
                   e.ColumnEditor = new KpiRangeFromTextBoxColumnEditor(this);
               }
               else if (column.DataField == "To")
               {
                   e.ColumnEditor = new KpiRangeToTextBoxColumnEditor(this);
               }
           }

        }


        protected void OnColorPickerColorChanged(object sender, EventArgs e)
        {
            // Forwards the change as a ColorChanged command; the command handler reads the color
            // from the row's picker.
            var item = ((Control) sender).NamingContainer as GridDataItem;
            if (item != null)
                item.FireCommandEvent("ColorChanged", null);
        }
    }
}
