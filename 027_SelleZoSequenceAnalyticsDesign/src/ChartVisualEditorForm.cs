/*
 * Edits a chart visual on a dashboard: chart type and sub type, category and series groups, top N,
 * data labels, color palette, legend position, applied filters and drill down. Initialize copies
 * the ChartVisual into the controls, and each event handler writes its change straight back to the
 * same ChartVisual. On later requests OnLoad rebuilds the category and series rows and listens to
 * the dashboard filters, and OnPreRender hands the form to
 * ChartVisualEditor.ApplyChartTypeConstraints through the IChartVisualEditorForm members. Each
 * category row is a ChartVisualCategoryField that bubbles "FieldChanged", "FormatChanged" and
 * "Delete" commands up to the form's repeater handler, which updates CategoryGroups by row index
 * and rebinds.
 */
using SelleZo.Sequence.Analytics;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Extensions;
using SelleZo.Rad.Web.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Analytics.Visualization;
using SelleZo.Sequence.Extensions.Design;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Analytics.Design
{
    /// <summary>
    /// ChartVisualEditor receives this form as an IChartVisualEditorForm, so it can read counts and
    /// toggle controls without knowing the page layout; INamingContainer keeps the IDs of the
    /// repeated child controls unique.
    /// </summary>
    public class ChartVisualEditorForm : SpecificTypeVisualEditorFormBase, IChartVisualEditorForm, INamingContainer
    {
        /// <summary>
        /// Each sub type link button is added to this panel as an async trigger while its repeater
        /// item is pre-rendered.
        /// </summary>
        protected UpdatePanel ChartTypeUpdatePanel;
        protected Repeater ChartTypesRepeater;
        protected VisualNameEditorForm VisualNameEditor;
        protected Label CategoryFieldsLabel;
        protected Repeater CategoryFieldsRepeater;
        protected LinkButton AddCategoryLinkButton;
        protected System.Web.UI.WebControls.Image Image1;
        protected Label YAxisFieldLabel;
        protected Repeater SeriesFieldsRepeater;
        protected System.Web.UI.WebControls.CheckBox ShowDataLabelsCheckBox;
        protected System.Web.UI.WebControls.CheckBox ShowTopNCheckBox;
        protected RadNumericTextBox TopNNumericTextBox;
        protected RadComboBox LegendPositionComboBox;
        protected RadComboBox ColorPaletteComboBox;
        protected RadComboBox FilterToApplyComboBox;
        protected Label DrillDownLabel;
        protected RadTextBox DrillDownRadTextBox;
        protected Label ChartSubTypeLabel;
        protected Repeater ChartSubTypeRepeater;

        /// <summary>
        /// A direct cast, so a Visual of another type throws, while a null Visual passes through as
        /// null, which OnPreRender and OnFiltersCollectionChanged check for.
        /// </summary>
        private ChartVisual ChartVisual
        {
            get
            {
                return (ChartVisual)this.Visual;
            }
        }

        /// <summary>
        /// Position of the highlighted option in ChartVisualEditor.ChartSubTypes for the current
        /// chart type, kept in view state so the highlight survives postbacks.
        /// </summary>
        private int SubTypeIndex
        {
            get
            {
                return ViewState.Get<int>("SubTypeIndex");
            }
            set
            {
                ViewState.Set<int>("SubTypeIndex", value);
            }
        }

        /// <summary>
        /// Initialized becomes true once a chart visual is present. The constraints run on every
        /// render after that, so they see any changes the postback handlers made earlier in the
        /// request.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            if (!this.Initialized && this.ChartVisual != null)
            {
                this.Initialized = true;
            }
            if (this.Initialized)
            {
                ChartVisualEditor.ApplyChartTypeConstraints(this);
            }
        }

        /// <summary>
        /// Runs only after the first initialization. It rebuilds the category and series rows from
        /// the current lists before postback events are handled, so the ItemIndex seen by the item
        /// command handlers matches positions in CategoryGroups and SeriesGroups.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (Initialized)
            {
                // Renaming a filter or adding or removing one rebinds the filter combo box through
                // OnFilterPropertyChanged and OnFiltersCollectionChanged.
                foreach (Filter item in this.Dashboard.Filters)
                {
                    item.PropertyChanged += OnFilterPropertyChanged;
                }
                this.Dashboard.Filters.CollectionChanged += OnFiltersCollectionChanged;

                BindCategories();
                BindSeries();
            }
        }

        /// <summary>
        /// Fills every control from the current ChartVisual.
        /// </summary>
        protected override void Initialize()
        {
            //Clear View State to not persist any child states, as we do want the state to reset each time the Wizard Panel is shown.
            ClearChildViewState();

            // BindChartSubTypes reads ChartVisual.ChartType, so the sub type list always matches
            // the type stored on the visual.
            BindSeries();
            BindCategories();
            BindFilters();
            BindLegendPosition();
            BindChartSubTypes();

            // Bind chart types list
            this.VisualNameEditor.VisualName = this.Visual.Name;
            // Each chart type name becomes a button whose CommandArgument is parsed back to a
            // ChartType when the user clicks it.
            this.ChartTypesRepeater.DataSource = ChartVisualEditor.ChartTypes;
            this.ChartTypesRepeater.DataBind();

            // configure top n options
            this.TopNNumericTextBox.Value = 5;

            // The text box is preset to 5, so turning top N on for a visual without TopN starts at
            // 5. The checkbox state is only loaded when ChartVisualEditor has left the checkbox
            // enabled.
            if (this.ShowTopNCheckBox.Enabled)
            {
                if (this.ChartVisual.TopN != null)
                {
                    this.ShowTopNCheckBox.Checked = true;
                    this.TopNNumericTextBox.Enabled = true;
                    this.TopNNumericTextBox.Value = this.ChartVisual.TopN;
                }
                else
                {
                    this.ShowTopNCheckBox.Checked = false;
                    this.TopNNumericTextBox.Enabled = false;
                }
            }

            // Items are cleared before binding so that running Initialize again does not append a
            // second set of palettes.
            this.ColorPaletteComboBox.Items.Clear();
            this.ColorPaletteComboBox.DataSource = ChartVisualEditor.Palettes;
            this.ColorPaletteComboBox.DataBind();

            // An empty palette shows the first palette in the list. ChartVisual.Palette stays
            // empty until the user picks one, because only the SelectedIndexChanged handler writes
            // it.
            if (!string.IsNullOrEmpty(this.ChartVisual.Palette))
            {
                this.ColorPaletteComboBox.SelectedValue = this.ChartVisual.Palette;
            }
            else
            {
                this.ColorPaletteComboBox.SelectedIndex = 0;
            }

            this.ShowDataLabelsCheckBox.Checked = this.ChartVisual.ShowDataLables;

            // Finds the sub type option whose drawing style, sub type, 3D, markers and clustered
            // flags all equal the current visualization. SingleOrDefault gives null when none
            // match and throws when more than one does.
            ChartSubTypeOptions subType = ChartVisualEditor.ChartSubTypes[this.ChartVisual.ChartType].SingleOrDefault(
                   s => s.DrawingStyle == ChartVisual.Visualization.DrawingStyle
                       && s.SubType == ChartVisual.Visualization.SubType
                       && s.Is3D == ChartVisual.Visualization.ThreeD
                       && s.Markers == ChartVisual.Visualization.ChartMarkers
                       && s.IsClustered == ChartVisual.Visualization.Clustered);

            // IndexOf gives -1 for a null option, and then no sub type item is highlighted.
            SubTypeIndex = ChartVisualEditor.ChartSubTypes[this.ChartVisual.ChartType].IndexOf(subType);

            //configure drill down options
            this.DrillDownRadTextBox.Text = this.Visual.DrillDown;
        }

        /// <summary>
        /// Data items are plain chart type names. The CommandArgument must equal a ChartType member
        /// name, because OnChangeChartTypeButtonCommand and OnChartTypesRepeaterItemPreRender parse
        /// it with Enum.Parse.
        /// </summary>
        protected void OnChartTypesRepeaterItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            string chartTypeName = (string)e.Item.DataItem;

            var chartTypePanel = e.Item.FindControl<Panel>("ChartTypePanel");
            var chartTypeLinkButton = e.Item.FindControl<LinkButton>("ChartTypeLinkButton");
            var chartTypeNameLabel = e.Item.FindControl<Label>("ChartTypeNameLabel");

            // Uses the lowercased name as the CSS class. OnChartTypesRepeaterItemPreRender later
            // resets the class to the name as written.
            chartTypePanel.CssClass = chartTypeName.ToLower();
            chartTypeNameLabel.Text = chartTypeName;

            chartTypeLinkButton.CommandName = "ChangeChartType";
            chartTypeLinkButton.CommandArgument = chartTypeName;
        }

        /// <summary>
        /// The enabled and selected state of each chart type is worked out in a per-item PreRender,
        /// after postback handlers may have changed ChartType.
        /// </summary>
        protected void OnChartTypesRepeaterItemCreated(object sender, RepeaterItemEventArgs e)
        {
            e.Item.PreRender += OnChartTypesRepeaterItemPreRender;
        }

        /// <summary>
        /// Checking the box copies the current number into TopN. Unchecking sets TopN to null,
        /// which Initialize treats as top N being off.
        /// </summary>
        protected void OnShowTopNCheckBoxCheckedChanged(Object sender, EventArgs e)
        {
            if (ShowTopNCheckBox.Checked)
            {
                TopNNumericTextBox.Enabled = true;
                this.ChartVisual.TopN = Convert.ToInt32(TopNNumericTextBox.Value);
            }
            else
            {
                TopNNumericTextBox.Enabled = false;
                this.ChartVisual.TopN = null;
            }
        }

        /// <summary>
        /// A new category points at the first column of the data view, so at least one column must
        /// exist. Its LabelExpression of "-1" tells ChartVisualCategoryField.DataBind to select the
        /// first format entry.
        /// </summary>
        protected void OnAddCategoryLinkButtonClick(object sender, EventArgs e)
        {
            var categoryField = new ChartCategoryField
            {
                Name = string.Empty,
                DataColumnReference = new DataColumnReference(this.Dashboard.DataView.Columns[0].Id),
                DataExpression = string.Empty,
                LabelExpression = "-1",
            };

            this.ChartVisual.CategoryGroups.Add(categoryField);

            // Rebinding creates the row for the new category straight away.
            BindCategories();
        }

        /// <summary>
        /// Writes the checkbox state to ShowDataLables on the visual.
        /// </summary>
        protected void OnShowDataLabelsCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            this.ChartVisual.ShowDataLables = ShowDataLabelsCheckBox.Checked;
        }

        protected void OnCategoryFormatComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
        }

        /// <summary>
        /// While top N is unchecked, edits stay only in the text box. They reach TopN when the
        /// checkbox is checked, because OnShowTopNCheckBoxCheckedChanged reads the box then.
        /// </summary>
        protected void OnTopNNumericTextBoxTextChanged(object sender, EventArgs e)
        {
            if (ShowTopNCheckBox.Checked)
            {
                this.ChartVisual.TopN = Convert.ToInt32(TopNNumericTextBox.Value);
            }
        }

        /// <summary>
        /// e.Value is the palette name, because OnColorPaletteComboBoxItemDataBound sets each
        /// item's Value to its name.
        /// </summary>
        protected void OnColorPaletteComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            this.ChartVisual.Palette = e.Value;
        }

        /// <summary>
        /// Receives the commands that ChartVisualCategoryField raises with RaiseBubbleEvent.
        /// e.Item.ItemIndex is the position of the row's category in CategoryGroups.
        /// </summary>
        protected void OnCategoryFieldsRepeaterItemCommand(object source, RepeaterCommandEventArgs e)
        {
            bool forceBind = false;

            if (e.CommandName == "Delete")
            {
                forceBind = true;
                // Looks up the element at the row's index and removes that object from
                // CategoryGroups.
                var item = this.ChartVisual.CategoryGroups.ElementAt(e.Item.ItemIndex);
                this.ChartVisual.CategoryGroups.Remove(item);
            }
            else if (e.CommandName == "FieldChanged")
            {
                forceBind = true;
                // The argument is the field combo box's SelectedValue string, which is wrapped as
                // the new column reference.
                this.ChartVisual.CategoryGroups[e.Item.ItemIndex].DataColumnReference = new DataColumnReference((string)e.CommandArgument);

                //each time the selected field is changed, the current format is set to the default values
                //this way already saved format expression are not mixed with the new field name
                //(test case, change field name from date to numeric) valid for all types
                this.ChartVisual.CategoryGroups[e.Item.ItemIndex].LabelExpression = string.Empty;
            }
            else if (e.CommandName == "FormatChanged")
            {
                forceBind = true;
                // The argument is the chosen format name, one of the strings from
                // VisualFieldFormats.
                this.ChartVisual.CategoryGroups[e.Item.ItemIndex].LabelExpression = (string)e.CommandArgument;
            }

            // Rebinding after any change rebuilds the rows, so row indexes stay aligned with
            // CategoryGroups after a delete and the format list follows a new field.
            if (forceBind)
            {
                BindCategories();
            }
        }

        /// <summary>
        /// Handles the same kind of bubbled commands for series rows, keyed by the row's position
        /// in SeriesGroups.
        /// </summary>
        protected void OnSeriesFieldsRepeaterItemCommand(object source, RepeaterCommandEventArgs e)
        {
            bool forceBind = false;

            if (e.CommandName == "Delete")
            {
                var item = this.ChartVisual.SeriesGroups.ElementAt(e.Item.ItemIndex);
                this.ChartVisual.SeriesGroups.Remove(item);

                forceBind = true;
            }
            else if (e.CommandName == "FieldChanged")
            {
                forceBind = true;

                // A null argument clears the series column. Any other argument must be a boxed
                // Guid, or the cast throws.
                if(e.CommandArgument == null)
                {
                    this.ChartVisual.SeriesGroups[e.Item.ItemIndex].DataColumnReference = null;
                }
                else
                {
                    this.ChartVisual.SeriesGroups[e.Item.ItemIndex].DataColumnReference
                    = new DataColumnReference((Guid)e.CommandArgument);
                }
            }
            else if (e.CommandName == "AggregateChanged")
            {
                forceBind = true;
                // The argument must be a string, which is stored as the aggregate.
                this.ChartVisual.SeriesGroups[e.Item.ItemIndex].Aggregate = (string)e.CommandArgument;
            }

            if (forceBind)
            {
                BindSeries();
            }
        }

        /// <summary>
        /// Switching chart type resets the sub type to index 0 and rebuilds the visualization from
        /// that option. Every chart type therefore needs at least one entry in
        /// ChartVisualEditor.ChartSubTypes.
        /// </summary>
        protected void OnChangeChartTypeButtonCommand(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "ChangeChartType")
            {
                ChartType newChartType = (ChartType)Enum.Parse(typeof(ChartType), (string)e.CommandArgument);

                //new ChartType chosen, so we need to rebind SubTypes
                this.ChartVisual.ChartType = newChartType;
                // The sub type list must be rebound before the index and options are read, because
                // it belongs to the new chart type.
                BindChartSubTypes();
                SubTypeIndex = 0;

                // Set ChartVisualization using 1st type options for any ChartType
                ChartSubTypeOptions subTypeOptions = ChartVisualEditor.ChartSubTypes[this.ChartVisual.ChartType][SubTypeIndex];

                // Create new ChartVisualization
                this.ChartVisual.Visualization = new ChartVisualizaion()
                {
                    ChartMarkers = subTypeOptions.Markers,
                    ThreeD = subTypeOptions.Is3D,
                    SubType = subTypeOptions.SubType,
                    DrawingStyle = subTypeOptions.DrawingStyle,
                    Clustered = subTypeOptions.IsClustered
                };
            }
        }

        /// <summary>
        /// Each item's Value holds a filter id as a Guid string. Checking adds a reference to that
        /// filter. Unchecking removes the single reference with that id, and Single throws if there
        /// are none or several.
        /// </summary>
        protected void OnFilterToApplyComboBoxItemChecked(object sender, RadComboBoxItemEventArgs e)
        {

            var filterId = new Guid(e.Item.Value);

            if (e.Item.Checked)
            {
                this.ChartVisual.Filters.Add(new FilterReference(filterId));
            }
            else
            {
                FilterReference item = this.ChartVisual.Filters.Single(f => f.ToId == filterId);

                this.ChartVisual.Filters.Remove(item);
            }
        }

        /// <summary>
        /// Marks the filters the visual already references as checked; items without a Filter data
        /// item are left unchanged.
        /// </summary>
        protected void OnFilterToApplyComboBoxItemDataBound(object sender, RadComboBoxItemEventArgs e)
        {
            var filter = e.Item.DataItem as Filter;

            if (filter != null)
            {
                e.Item.Checked = this.ChartVisual.Filters.Any(f => f.ToId == filter.Id);
            }
        }

        /// <summary>
        /// The item text comes from the enum converter's standard values in BindLegendPosition, so
        /// converting it back yields the matching LegendPositions member.
        /// </summary>
        protected void OnLegendPositionComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            this.ChartVisual.LegendPosition
                = (ChartVisual.LegendPositions)TypeDescriptor.GetConverter(typeof(ChartVisual.LegendPositions)).ConvertFrom(null, null, e.Text);
        }

        /// <summary>
        /// The palette name serves as the item value and text, as an extra CSS class on the swatch
        /// panel, and as the label text.
        /// </summary>
        protected void OnColorPaletteComboBoxItemDataBound(object sender, RadComboBoxItemEventArgs e)
        {
            var paletteName = (string)e.Item.DataItem;

            e.Item.Value = paletteName;
            e.Item.Text = paletteName;

            var literal = e.Item.FindControl<Panel>("ColorPaletteImage");
            literal.CssClass += " " + paletteName;

            var label = e.Item.FindControl<Literal>("ColorPaletteNameLiteral");
            label.Text = paletteName;
        }

        /// <summary>
        /// Each option carries its own background offsets for the sub type image. The
        /// CommandArgument is the item index as text.
        /// </summary>
        protected void OnChartSubTypeRepeaterItemDataBound(Object sender, RepeaterItemEventArgs e)
        {
            var subType = e.Item.DataItem as ChartSubTypeOptions;
            var chartSubTypeLinkButton = e.Item.FindControl<LinkButton>("ChartSubTypeLinkButton");
            var panel = e.Item.FindControl<Panel>("ChartSubTypeImage");

            panel.Style.Add("background-position-x", subType.BackgroundPositionX);
            panel.Style.Add("background-position-y", subType.BackgroundPositionY);

            chartSubTypeLinkButton.CommandArgument = e.Item.ItemIndex.ToString();
        }

        /// <summary>
        /// Hooks a per-item PreRender that highlights the current sub type and registers the button
        /// as an async trigger.
        /// </summary>
        protected void OnChartSubTypeRepeaterItemCreated(Object sender, RepeaterItemEventArgs e)
        {
            e.Item.PreRender += new EventHandler(OnChartSubTypeRepeaterItemPreRender);
        }

        /// <summary>
        /// The sender's NamingContainer is its RepeaterItem, whose ItemIndex is the option's
        /// position in ChartSubTypes for the current chart type. The visualization is rebuilt from
        /// that option's five fields, as it is when the chart type changes.
        /// </summary>
        protected void OnChartSubTypeLinkButtonCommand(Object sender, CommandEventArgs e)
        {
            if (e.CommandName == "ChangeChartSubType")
            {
                var item = ((Control)sender).NamingContainer as RepeaterItem;

                SubTypeIndex = item.ItemIndex;

                ChartSubTypeOptions subType = ChartVisualEditor.ChartSubTypes[this.ChartVisual.ChartType][item.ItemIndex];

                this.ChartVisual.Visualization = new ChartVisualizaion()
                {
                    ChartMarkers = subType.Markers,
                    ThreeD = subType.Is3D,
                    SubType = subType.SubType,
                    DrawingStyle = subType.DrawingStyle,
                    Clustered = subType.IsClustered
                };
            }
        }


        /// <summary>
        /// The first category row never shows a delete button, so the editor cannot remove the
        /// first category.
        /// </summary>
        protected void OnCategoryFieldsRepeaterItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            var categoryField = e.Item.FindControl<ChartVisualCategoryField>("ChartCategoryField");

            categoryField.ShowDelete = e.Item.ItemIndex > 0;
        }

        /// <summary>
        /// Copies the drill down text to the visual.
        /// </summary>
        protected void OnDrillDownTextBoxTextChanged(object sender, EventArgs e)
        {
            this.Visual.DrillDown = this.DrillDownRadTextBox.Text;
        }

        #region Private Methods

        /// <summary>
        /// Binding the repeater also binds each row control, which reads its group as the item's
        /// DataItem.
        /// </summary>
        private void BindSeries()
        {
            this.SeriesFieldsRepeater.DataSource = this.ChartVisual.SeriesGroups;
            this.SeriesFieldsRepeater.DataBind();
        }

        private void BindCategories()
        {
            this.CategoryFieldsRepeater.DataSource = this.ChartVisual.CategoryGroups;
            this.CategoryFieldsRepeater.DataBind();
        }

        /// <summary>
        /// Clearing first removes stale items when this runs again after a filter is renamed, added
        /// or removed. With no filters the combo box is hidden.
        /// </summary>
        private void BindFilters()
        {
            this.FilterToApplyComboBox.Items.Clear();

            if (Dashboard.Filters.Count > 0)
            {
                this.FilterToApplyComboBox.DataSource = this.Dashboard.Filters;
                this.FilterToApplyComboBox.DataBind();
                this.FilterToApplyComboBox.Visible = true;
            }
            else
            {
                this.FilterToApplyComboBox.Visible = false;
            }
        }

        /// <summary>
        /// The converter's standard values list the LegendPositions members. Selecting by ToString
        /// of the current position picks the item with the same name.
        /// </summary>
        private void BindLegendPosition()
        {
            TypeConverter legendPositionConverter = TypeDescriptor.GetConverter(typeof(ChartVisual.LegendPositions));

            this.LegendPositionComboBox.Items.Clear();
            this.LegendPositionComboBox.DataSource = legendPositionConverter.GetStandardValues(null);
            this.LegendPositionComboBox.DataBind();
            this.LegendPositionComboBox.Enabled = true;
            this.LegendPositionComboBox.SelectedValue = this.ChartVisual.LegendPosition.ToString();
        }

        /// <summary>
        /// Must be rebound whenever ChartType changes, because the list is looked up by the current
        /// chart type.
        /// </summary>
        private void BindChartSubTypes()
        {
            this.ChartSubTypeRepeater.DataSource = ChartVisualEditor.ChartSubTypes[this.ChartVisual.ChartType];
            this.ChartSubTypeRepeater.DataBind();
        }

        /// <summary>
        /// Reads the chart type back from the button's CommandArgument. It resets the CSS class to
        /// that name on each render so the " disabled" and " selected" suffixes do not pile up.
        /// </summary>
        private void OnChartTypesRepeaterItemPreRender(Object sender, EventArgs e)
        {
            var chartTypePanel = ((Control)sender).FindControl<Panel>("ChartTypePanel");
            var chartTypeLinkButton = ((Control)sender).FindControl<LinkButton>("ChartTypeLinkButton");

            ChartType currentChartType = (ChartType)Enum.Parse(
                typeof(ChartType),
                chartTypeLinkButton.CommandArgument);

            chartTypePanel.CssClass = chartTypeLinkButton.CommandArgument;

            // When ChartVisualEditor.CanChangeToChartType returns true for this form and type, the
            // panel is disabled and gets the disabled class. Otherwise it is enabled, and the
            // visual's current type gets the selected class.
            if (ChartVisualEditor.CanChangeToChartType(this, currentChartType))
            {
                chartTypePanel.Enabled = false;
                chartTypePanel.CssClass += " disabled";
            }
            else
            {
                chartTypePanel.Enabled = true;

                if (currentChartType == this.ChartVisual.ChartType)
                {
                    chartTypePanel.CssClass += " selected";
                }
                else
                {
                    chartTypePanel.CssClass.Replace("selected", string.Empty);
                }
            }
        }

        /// <summary>
        /// Highlights the item at SubTypeIndex and removes the "selected" text from every other
        /// item's class.
        /// </summary>
        private void OnChartSubTypeRepeaterItemPreRender(Object sender, EventArgs e)
        {
            var item = (RepeaterItem)sender;
            var chartSubTypeLinkButton = item.FindControl<LinkButton>("ChartSubTypeLinkButton");

            if (item.ItemIndex == SubTypeIndex)
            {
                chartSubTypeLinkButton.CssClass += " selected";
            }
            else
            {
                chartSubTypeLinkButton.CssClass = chartSubTypeLinkButton.CssClass.Replace("selected", string.Empty);
            }

            // Registers each sub type button so that its Click posts back asynchronously through
            // ChartTypeUpdatePanel.
            ChartTypeUpdatePanel.Triggers.Add(new AsyncPostBackTrigger()
            {
                ControlID = chartSubTypeLinkButton.UniqueID,
                EventName = "Click"
            });
        }

        /// <summary>
        /// Rebinds the filter list when filters are added to or removed from the dashboard, but
        /// only while a chart visual is loaded.
        /// </summary>
        private void OnFiltersCollectionChanged(object sender, WorkflowElementCollectionChangeEventArgs e)
        {
            if (this.ChartVisual != null)
            {
                BindFilters();
            }
        }

        /// <summary>
        /// Only a change to a filter's Name rebinds the list; other property changes leave it as it
        /// is.
        /// </summary>
        private void OnFilterPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                BindFilters();
            }
        }
        #endregion

        #region IChartVisualEditorForm Methods

        /// <summary>
        /// These explicit members let ChartVisualEditor read and switch the form's controls and
        /// read counts from the visual.
        /// </summary>
        bool IChartVisualEditorForm.EnableShowTop
        {
            get
            {
                return this.ShowTopNCheckBox.Enabled;
            }
            set
            {
                this.ShowTopNCheckBox.Enabled = value;
            }
        }

        bool IChartVisualEditorForm.EnableTopTextBox
        {
            get
            {
                return this.TopNNumericTextBox.Enabled;
            }
            set
            {
                this.TopNNumericTextBox.Enabled = value;
            }
        }

        bool IChartVisualEditorForm.AllowAddingCategories
        {
            get
            {
                return this.AddCategoryLinkButton.Enabled;
            }
            set
            {
                this.AddCategoryLinkButton.Enabled = value;
            }
        }

        /// <summary>
        /// Always reports false, and the setter ignores its value, so adding series is never
        /// enabled through this member.
        /// </summary>
        bool IChartVisualEditorForm.AllowAddingSeries
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Counts the groups in the model, not the rendered rows.
        /// </summary>
        int IChartVisualEditorForm.SeriesCount
        {
            get
            {
                return this.ChartVisual.SeriesGroups.Count;
            }
        }

        int IChartVisualEditorForm.CategoriesCount
        {
            get
            {
                return this.ChartVisual.CategoryGroups.Count;
            }
        }

        /// <summary>
        /// Reports the checkbox state, which can differ from whether TopN is set.
        /// </summary>
        bool IChartVisualEditorForm.ShowTopSelected
        {
            get
            {
                return this.ShowTopNCheckBox.Checked;
            }
        }

        ChartType IChartVisualEditorForm.ChartType
        {
            get
            {
                return this.ChartVisual.ChartType;
            }
        }

        #endregion
    }

    //User Control for category fields
    public class ChartVisualCategoryField : SequenceUserControl
    {
        /// <summary>
        /// Fetched through GetService the first time Dashboard is read, then cached for the rest of
        /// the request.
        /// </summary>
        private IDashboardState reportModelState;

        /// <summary>
        /// Set at the end of DataBind. The Format setter refuses to run before then, because the
        /// format items exist only after binding.
        /// </summary>
        private bool dataBound;

        protected RadComboBox CategoryFieldComboBox;
        protected RadComboBox CategoryFormatComboBox;
        protected ImageButton DeleteCategoryField;

        protected SelleZo.Sequence.Analytics.Dashboard Dashboard
        {
            get
            {
                if (this.reportModelState == null)
                {
                    this.reportModelState = GetService<IDashboardState>();
                }
                return this.reportModelState.Dashboard;
            }
        }

        /// <summary>
        /// The row's data item from the repeater item, available while the repeater is binding. The
        /// "as" cast gives null when the data item is not a ChartCategoryField.
        /// </summary>
        private ChartCategoryField CategoryField
        {
            get
            {
                return ((IDataItemContainer)this.NamingContainer).DataItem as ChartCategoryField;
            }
        }

        /// <summary>
        /// The getter maps the "-1" value to null. The setter leaves the selection alone for null
        /// or empty input and throws when the value is not among the current format items.
        /// </summary>
        public string Format
        {
            get
            {
                if (this.CategoryFormatComboBox.SelectedValue != "-1")
                {
                    return this.CategoryFormatComboBox.SelectedValue;
                }
                return null;
            }
            set
            {
                if (!this.dataBound)
                {
                    throw new InvalidOperationException("Control is not bound and contains no data");
                }

                //check the current value of the ddl is the same as the expression (DataItem)

                if (!string.IsNullOrEmpty(value))
                {
                    if (this.CategoryFormatComboBox.FindItemByValue(value) == null)
                    {
                        throw new ArgumentException("The provided format does not match the current selected field", "Format");
                    }
                    this.CategoryFormatComboBox.SelectedValue = value;
                }
            }
        }

        public bool ShowDelete
        {
            get
            {
                return this.DeleteCategoryField.Visible;
            }
            set
            {
                this.DeleteCategoryField.Visible = value;
            }
        }

        /// <summary>
        /// Parses the selected value as a Guid, so "-1" or any other non-Guid value reads as null.
        /// The setter writes "-1" for null.
        /// </summary>
        public Guid? SelectedFieldId
        {
            get
            {
                Guid selectedFieldGuid;
                if (GuidUtil.TryParse(this.CategoryFieldComboBox.SelectedValue, out selectedFieldGuid))
                {
                    return selectedFieldGuid;
                }
                return null;
            }
            set
            {
                if (value.HasValue)
                {
                    this.CategoryFieldComboBox.SelectedValue = value.ToString();
                }
                else
                {
                    this.CategoryFieldComboBox.SelectedValue = "-1";
                }
            }
        }

        /// <summary>
        /// Lists only visible columns, sorted by name. It then selects the current column and
        /// offers formats only for date, string and numeric columns. With no column, or a column of
        /// another type, the format box is disabled.
        /// </summary>
        public override void DataBind()
        {
            this.CategoryFieldComboBox.DataSource = Dashboard.DataView.Columns.Where(
                c => c.Visible).OrderBy(dc => dc.Name);
            this.CategoryFieldComboBox.DataBind();

            //Category Field Format
            if (this.CategoryField.DataColumnReference != null)
            {
                // Selects the item for the column id. SelectedFieldId then confirms that the
                // selection parsed as a Guid before formats are loaded.
                this.CategoryFieldComboBox.SelectedValue = CategoryField.DataColumnReference.ToId.ToString();

                //if field is a checkbox do not allow format
                if (this.SelectedFieldId.HasValue &&
                    (CategoryField.DataColumnReference.DataColumn.IsDateType()
                        || CategoryField.DataColumnReference.DataColumn.IsStringType()
                        || CategoryField.DataColumnReference.DataColumn.IsNumeric))
                {
                    this.CategoryFormatComboBox.DataSource = VisualFieldFormats(CategoryField.DataColumnReference.DataColumn);
                    this.CategoryFormatComboBox.DataBind();
                }
                else
                {
                    this.CategoryFormatComboBox.Enabled = false;
                }
            }
            else
            {
                this.CategoryFormatComboBox.Enabled = false;
            }

            // A LabelExpression of "-1" selects the first format entry; any other value is
            // selected by value.
            if (CategoryField.LabelExpression != "-1")
            {
                //if it is an expression, then it has a format for the datafield specific type
                this.CategoryFormatComboBox.SelectedValue = CategoryField.LabelExpression;
            }
            else
            {
                this.CategoryFormatComboBox.SelectedIndex = 0;
            }

            this.dataBound = true;
        }

        /// <summary>
        /// Bubbles to the parent repeater, where OnCategoryFieldsRepeaterItemCommand stores the
        /// chosen format as the row's LabelExpression.
        /// </summary>
        protected void OnCategoryFormatComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            RaiseBubbleEvent(this, new CommandEventArgs("FormatChanged", this.CategoryFormatComboBox.SelectedValue));
        }

        /// <summary>
        /// The selected value is passed as a string, which the form wraps in a new
        /// DataColumnReference.
        /// </summary>
        protected void OnCategoryFieldComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            RaiseBubbleEvent(this, new CommandEventArgs("FieldChanged", this.CategoryFieldComboBox.SelectedValue));
        }

        /// <summary>
        /// Bubbles a "Delete" with no argument; the form removes the category at this row's index.
        /// </summary>
        protected void OnDeleteCategoryFieldClick(object sender, ImageClickEventArgs e)
        {
            this.RaiseBubbleEvent(this, new CommandEventArgs("Delete", null));
        }

        /// <summary>
        /// Numeric is tested first, then date, then string, so a column is given one set of format
        /// names. Any other column type gets an empty list.
        /// </summary>
        private static IList<string> VisualFieldFormats(DataColumn dataColumn)
        {
            var formatList = new List<string>();

            if (dataColumn.IsNumeric)
            {
                formatList.Add("Percent");
                formatList.Add("Currency");
                formatList.Add("Whole Number");
                formatList.Add("Decimal");
            }
            else if (dataColumn.IsDateType())
            {
                formatList.Add("Day");
                formatList.Add("Month");
                formatList.Add("Year");
                formatList.Add("MMM-YY");
                formatList.Add("MM-DD-YYYY");
                formatList.Add("DD-MM-YYYY");
                formatList.Add("DD-MMM-YY");
            }
            else if (dataColumn.IsStringType())
            {
                formatList.Add("Unformatted");
                formatList.Add("Uppercase");
                formatList.Add("Lowercase");
            }

            return formatList;
        }
    }
}
