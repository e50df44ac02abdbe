/*
 * Web form control for editing a gauge visual. It binds the series field, the filter and KPI combo
 * boxes and a repeater of gauge shapes, and writes each user choice straight onto the GaugeVisual.
 * OnLoad subscribes to changes in the dashboard's filters, columns and KPIs, so those lists are
 * bound again when they change. The chosen shape's position is kept in ViewState, so it survives
 * postbacks, and is applied as a CSS class when each repeater item pre-renders.
 */
namespace SelleZo.Sequence.Analytics.Design
{
    using System;
    using System.Linq;
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Analytics;
    using SelleZo.Sequence.Design;
    using SelleZo.Sequence.Design.Web.UI;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class GaugeVisualEditorForm : SpecificTypeVisualEditorFormBase, IDataItemContainer, INamingContainer
    {
        protected VisualNameEditorForm VisualNameEditor;
        protected Label SeriesFieldsLabel;
        protected ChartVisualSeriesField SeriesField;
        protected RadComboBox KpiToApplyComboBox;
        protected RadComboBox FilterToApplyComboBox;
        protected Label GaugeTypeLabel;
        protected Repeater GaugeTypesRepeater;

        private GaugeVisual GaugeVisual
        {
            // This is null when the edited visual is not a GaugeVisual, and several handlers check
            // for that before doing anything.
            get { return this.Visual as GaugeVisual; }
        }

        private int SubTypeIndex
        {
            // Defaults to 0 when ViewState holds no value yet.
            get { return this.ViewState.Get<int>("SubTypeIndex", 0); }
            set { this.ViewState.Set<int>("SubTypeIndex", value); }
        }

        #region Lifecycle

        protected override void OnLoad(EventArgs e)
        {
            if (this.GaugeVisual != null)
            {
                // PropertyChanged is attached only to the filters present at this point.
                foreach (var filter in Dashboard.Filters)
                {
                    filter.PropertyChanged += OnFilterPropertyChanged;
                }

                Dashboard.Filters.CollectionChanged += this.OnFiltersCollectionChanged;
                Dashboard.DataView.Columns.CollectionChanged += this.OnColumnsCollectionChanged;
                Dashboard.Kpis.CollectionChanged += OnKPIsCollectionChanged;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // This only marks the form as initialised, and only when a gauge visual is being
            // edited.
            if (!this.Initialized && this.GaugeVisual != null)
            {
                this.Initialized = true;
            }
        }

        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            CommandEventArgs commandArgs = args as CommandEventArgs;
            if (commandArgs != null)
            {
                // Commands bubbled up from child controls update the chart data field. For
                // FieldChanged the argument is a column Guid; for AggregateChanged it is the
                // aggregate text.
                if (commandArgs.CommandName == "FieldChanged")
                {
                    this.GaugeVisual.ChartDataField.DataColumnReference = new DataColumnReference((Guid)commandArgs.CommandArgument);
                }
                else if (commandArgs.CommandName == "AggregateChanged")
                {
                    this.GaugeVisual.ChartDataField.Aggregate = commandArgs.CommandArgument.ToString();
                }
            }
            // Returning true stops every bubbled event at this control, including commands with
            // other names.
            return true;
        }

        #endregion

        #region Initialization

        protected override void Initialize()
        {
            // Child view state is cleared before binding, so that values saved from an earlier
            // visual do not override the fresh bindings.
            base.ClearChildViewState();
            BindSeries();
            BindFilters();
            BindGaugeTypes();
            BindKpis();

            this.VisualNameEditor.VisualName = this.GaugeVisual.Name;
            // If no option matches, SingleOrDefault gives null and IndexOf returns -1. In that
            // case no repeater item is marked as selected.
            GaugeTypeOption guageOption = GaugeVisualEditor.GuageOptions.SingleOrDefault(option => option.FrameShape == this.GaugeVisual.FrameShape);
            this.SubTypeIndex = GaugeVisualEditor.GuageOptions.IndexOf(guageOption);
        }

        protected void OnGaugeTypesRepeaterItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            GaugeTypeOption gaugeTypeOption = e.Item.DataItem as GaugeTypeOption;
            if (gaugeTypeOption != null)
            {
                LinkButton linkButton = e.Item.FindControl<LinkButton>("GaugeTypeLinkButton");
                Panel panel = e.Item.FindControl<Panel>("GaugeTypeImage");

                // The background offsets move the shared picture so that each item shows its own
                // shape.
                linkButton.CommandArgument = e.Item.ItemIndex.ToString();
                panel.Style.Add("background-position-x", gaugeTypeOption.BackgroundPositionX);
                panel.Style.Add("background-position-y", gaugeTypeOption.BackgroundPositionY);
            }
        }

        protected void OnGaugeTypesRepeaterItemCreated(object sender, RepeaterItemEventArgs e)
        {
            // The pre-render hook runs after the postback command handlers. This lets a shape
            // chosen in the same request already show as selected.
            e.Item.PreRender += OnGaugeTypeRepeaterItemPreRender;
        }

        protected void OnGaugeTypeLinkButtonCommand(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "ChangeGaugeType")
            {
                // The index comes from the item that contains the clicked button, and it is also
                // the index into GuageOptions.
                RepeaterItem item = ((Control)sender).NamingContainer as RepeaterItem;
                SubTypeIndex = item.ItemIndex;

                GaugeTypeOption gaugeTypeOption = GaugeVisualEditor.GuageOptions[item.ItemIndex];

                // Six settings are copied onto the visual; the background offsets are not.
                GaugeVisual.FrameShape = gaugeTypeOption.FrameShape;
                GaugeVisual.StartAngle = gaugeTypeOption.StartAngle;
                GaugeVisual.SweepAngle = gaugeTypeOption.SweepAngle;
                GaugeVisual.Radius = gaugeTypeOption.Radius;
                GaugeVisual.PivotX = gaugeTypeOption.PivotX;
                GaugeVisual.PivotY = gaugeTypeOption.PivotY;
            }
        }

        #endregion

        #region Control Events

        protected void SeriesAggregateComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            this.GaugeVisual.ChartDataField.Aggregate = e.Value;
        }

        protected void OnFilterToApplyComboBoxItemDataBound(object sender, RadComboBoxItemEventArgs e)
        {
            var filter = e.Item.DataItem as Filter;
            if (filter != null)
            {
                // An item is checked when the visual already holds a reference to that filter's
                // Id.
                e.Item.Checked = this.GaugeVisual.Filters.Any(f => f.ToId == filter.Id);
            }
        }

        protected void OnKpiToApplyComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // The empty Guid string is the value of the "Select a KPI" placeholder, so choosing it
            // removes the visual's KPI.
            if (e.Value != Guid.Empty.ToString())
            {
                this.GaugeVisual.Kpi = new KpiReference(new Guid(e.Value));
            }
            else
            {
                this.GaugeVisual.Kpi = null;
            }
        }

        protected void OnKpiToApplyComboBoxItemDataBound(object sender, RadComboBoxItemEventArgs e)
        {
            Kpi kpi = e.Item.DataItem as Kpi;
            // When the visual has no KPI, no item is selected here; BindKpis then selects the
            // placeholder instead.
            if (kpi != null && GaugeVisual.Kpi != null)
            {
                e.Item.Selected = this.GaugeVisual.Kpi.ToId == kpi.Id;
            }
        }

        protected void OnFilterToApplyComboBoxItemChecked(object sender, RadComboBoxItemEventArgs e)
        {
            Guid filterId = new Guid(e.Item.Value);

            if (e.Item.Checked)
            {
                // Checking adds a reference. Unchecking removes one, and Single expects exactly
                // one reference with that Id.
                this.GaugeVisual.Filters.Add(new FilterReference(filterId));
            }
            else
            {
                FilterReference filter = this.GaugeVisual.Filters.Single(f => f.ToId == filterId);
                this.GaugeVisual.Filters.Remove(filter);
            }
        }

        #endregion

        #region Events

        private void OnFiltersCollectionChanged(object sender, WorkflowElementCollectionChangeEventArgs e)
        {
            // Filters are bound again when the collection changes, and also when a filter's Name
            // changes, so the combo box shows current names.
            if (this.GaugeVisual != null)
            {
                BindFilters();
            }
        }

        private void OnColumnsCollectionChanged(object sender, WorkflowElementCollectionChangeEventArgs e)
        {
            BindSeries();
        }

        private void OnFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                BindFilters();
            }
        }

        private void OnKPIsCollectionChanged(object sender, WorkflowElementCollectionChangeEventArgs e)
        {
            BindKpis();
        }

        private void OnGaugeTypeRepeaterItemPreRender(object sender, EventArgs e)
        {
            RepeaterItem item = (RepeaterItem)sender;
            LinkButton gaugeTypeLinkButton = item.FindControl<LinkButton>("GaugeTypeLinkButton");

            // Matching items get " selected" added to their class. Other items have every
            // "selected" substring removed from their class.
            if (item.ItemIndex == SubTypeIndex)
            {
                gaugeTypeLinkButton.CssClass += " selected";
            }
            else
            {
                gaugeTypeLinkButton.CssClass = gaugeTypeLinkButton.CssClass.Replace("selected", string.Empty);
            }

            // Register updatepanel trigger
            ScriptManager.GetCurrent(this.Page).RegisterAsyncPostBackControl(gaugeTypeLinkButton);
        }

        #endregion

        #region Data Binding

        private void BindFilters()
        {
            // Items are cleared before binding so that a rebind does not add the same entries
            // twice. The combo box is hidden when there are no filters.
            this.FilterToApplyComboBox.Items.Clear();
            if (this.Dashboard.Filters.Count > 0)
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

        private void BindSeries()
        {
            this.SeriesField.DataBind();
        }

        private void BindGaugeTypes()
        {
            this.GaugeTypesRepeater.DataSource = GaugeVisualEditor.GuageOptions;
            this.GaugeTypesRepeater.DataBind();
        }

        private void BindKpis()
        {
            this.KpiToApplyComboBox.Items.Clear();
            if (this.Dashboard.Kpis.Count > 0)
            {
                this.KpiToApplyComboBox.DataSource = this.Dashboard.Kpis;
                this.KpiToApplyComboBox.DataBind();
                this.KpiToApplyComboBox.Visible = true;
            }
            else
            {
                this.KpiToApplyComboBox.Visible = false;
            }

            // The placeholder is inserted after data binding, so it is always at index 0, even
            // when the combo box is hidden.
            KpiToApplyComboBox.Items.Insert(0, new RadComboBoxItem("Select a KPI", Guid.Empty.ToString()));

            if (this.GaugeVisual.Kpi == null)
            {
                this.KpiToApplyComboBox.SelectedIndex = 0;
            }
        }

        #endregion

        #region IDataItemContainer implementation

        /// <summary>
        /// Exposes the chart data field as the data item, so binding expressions in child controls
        /// resolve against it. The form acts as a single item, so both indexes are 0.
        /// </summary>
        object IDataItemContainer.DataItem
        {
            get
            {
                if (this.GaugeVisual != null)
                {
                    return this.GaugeVisual.ChartDataField;
                }

                return null;
            }
        }

        int IDataItemContainer.DataItemIndex
        {
            get { return 0; }
        }

        int IDataItemContainer.DisplayIndex
        {
            get { return 0; }
        }

        #endregion
    }
}
