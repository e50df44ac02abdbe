/*
 * Edits a tabular visual's detail fields, applied KPI and applied filters through a repeater and
 * two combo boxes. Initialize binds all three from the visual and the dashboard. OnLoad then hooks
 * dashboard collection and filter-rename events, so each list rebinds when the dashboard changes
 * during the request. Repeater commands and combo events write straight into TabularVisual, and
 * repeater edits rebind so row indexes keep matching Details.
 */
namespace SelleZo.Sequence.Analytics.Design
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using SelleZo.Rad.Web.UI;

	public partial class TabularVisualEditorForm : SelleZo.Sequence.Analytics.Design.SpecificTypeVisualEditorFormBase
	{
		/// <summary>
		/// Casts the base Visual, so it throws InvalidCastException if a different visual type is
		/// assigned.
		/// </summary>
		private TabularVisual TabularVisual
		{
			get
			{
				return (TabularVisual)this.Visual;
			}
		}

		protected override void Initialize()
		{
			// Discards saved child state first, so the bindings below show this visual's data
			// rather than restored values.
			this.ClearChildViewState();
			this.BindDataFields();
			this.BindFilters();
			this.BindKpis();
			this.VisualNameEditor.VisualName = this.TabularVisual.Name;
		}

		protected override void OnLoad(EventArgs e)
		{
			if (this.TabularVisual != null)
			{
				// Only filters present at load get a rename handler in this request.
				foreach (Filter filter in Dashboard.Filters)
				{
					filter.PropertyChanged += OnFilterPropertyChanged;
				}
				Dashboard.Filters.CollectionChanged += OnFiltersCollectionChanged;

				Dashboard.DataView.Columns.CollectionChanged += OnColumnsCollectionChanged;
				Dashboard.Kpis.CollectionChanged += OnKpisCollectionChanged;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			if (!this.Initialized)
			{
				this.Initialized = true;
			}
		}

		protected void OnSeriesFieldsRepeaterItemCommand(object source, RepeaterCommandEventArgs e)
		{
			// Unknown command names change nothing and skip the rebind.
			bool repeaterNeedsRebinding = false;
			if (e.CommandName == "Delete")
			{
				repeaterNeedsRebinding = true;
				// ItemIndex equals the position in Details because the repeater is bound directly
				// to that list.
				ChartCategoryField chartField = TabularVisual.Details[e.Item.ItemIndex];
				TabularVisual.Details.Remove(chartField);
			}
			else if (e.CommandName == "FieldChanged")
			{
				repeaterNeedsRebinding = true;
				TabularVisual.Details[e.Item.ItemIndex].DataColumnReference = new DataColumnReference((string)e.CommandArgument);
				// Picking a new column also clears the label expression that was set for the
				// previous one.
				TabularVisual.Details[e.Item.ItemIndex].LabelExpression = string.Empty;
			}
			else if (e.CommandName == "FormatChanged")
			{
				repeaterNeedsRebinding = true;
				TabularVisual.Details[e.Item.ItemIndex].LabelExpression = (string)e.CommandArgument;
			}
			if (repeaterNeedsRebinding)
			{
				this.BindDataFields();
			}
		}

		protected void OnAddDataFieldLinkButtonClick(object sender, EventArgs e)
		{
			// Starts with no column and the same label expression as the first detail of a newly
			// created tabular visual.
			var newChartField = new ChartCategoryField
			{
				Name = string.Empty,
				DataColumnReference = null,
				DataExpression = string.Empty,
				LabelExpression = "-1"
			};

			TabularVisual.Details.Add(newChartField);

			this.BindDataFields();
		}

		protected void OnKpiToApplyComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
		{
			// The placeholder item carries Guid.Empty, which maps to no KPI.
			if (e.Value != Guid.Empty.ToString())
			{
	            this.TabularVisual.Kpi = new KpiReference(new Guid(e.Value));
			}
	        else
	        {
	            this.TabularVisual.Kpi = null;
	        }
		}

		protected void OnKpiToApplyComboBoxItemDataBound(object sender, RadComboBoxItemEventArgs e)
		{
			var kpi = e.Item.DataItem as Kpi;
			if (kpi != null && this.TabularVisual.Kpi != null)
			{
				// Selects the row whose id matches the visual's KPI; with no KPI set, BindKpis
				// leaves the placeholder selected.
				e.Item.Selected = TabularVisual.Kpi.ToId == kpi.Id;
			}
		}

		protected void OnFilterToApplyComboBoxItemChecked(object sender, RadComboBoxItemEventArgs e)
		{
			var filterId = new Guid(e.Item.Value);
			if (e.Item.Checked)
			{
				TabularVisual.Filters.Add(new FilterReference(filterId));
			}
			else
			{
				// Single throws unless exactly one reference with this id exists.
				var filterReference = TabularVisual.Filters.Single(f => f.ToId == filterId);	
				TabularVisual.Filters.Remove(filterReference);
			}
		}
		
		protected void OnFilterToApplyComboBoxItemDataBound(object sender, RadComboBoxItemEventArgs e)
		{
			var filter = e.Item.DataItem as Filter;
			if (filter != null)
			{
				e.Item.Checked = TabularVisual.Filters.Any(f => f.ToId == filter.Id);
			}
		}

		private void OnKpisCollectionChanged(object sender, WorkflowElementCollectionChangeEventArgs e)
		{
			this.BindKpis(); 
		}

		private void OnFiltersCollectionChanged(object sender, WorkflowElementCollectionChangeEventArgs e)
		{
			this.BindFilters();
		}

		private void OnColumnsCollectionChanged(object sender, WorkflowElementCollectionChangeEventArgs e)
		{
			this.BindDataFields();
		}

		private void OnFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a rename triggers a rebind; other property changes are ignored.
			if (e.PropertyName == "Name")
			{
				this.BindFilters();
			}
		}

		private void BindDataFields()
		{
			this.SeriesFieldsRepeater.DataSource = this.TabularVisual.Details;
			this.SeriesFieldsRepeater.DataBind();
		}

		private void BindKpis()
		{
			this.KpiToApplyComboBox.Items.Clear();

			if (Dashboard.Kpis.Count > 0)
			{
				this.KpiToApplyComboBox.DataSource = Dashboard.Kpis;
				this.KpiToApplyComboBox.DataBind();
				this.KpiToApplyComboBox.Visible = true;
			}
			else
			{
				this.KpiToApplyComboBox.Visible = false;
			}

			// The placeholder is inserted after data binding so it stays first, and it is added
			// even when the combo is hidden.
			this.KpiToApplyComboBox.Items.Insert(0, new RadComboBoxItem("Select a KPI", Guid.Empty.ToString()));
            if(TabularVisual.Kpi == null)
            {
                KpiToApplyComboBox.SelectedIndex = 0;
            }
		    
		}
		
		private void BindFilters()
		{
			this.FilterToApplyComboBox.Items.Clear();

			// With no dashboard filters the combo is hidden and left empty.
			if (Dashboard.Filters.Count > 0)
			{
				this.FilterToApplyComboBox.DataSource = Dashboard.Filters;
				this.FilterToApplyComboBox.DataBind();
				this.FilterToApplyComboBox.Visible = true;
			}
			else
			{
				this.FilterToApplyComboBox.Visible = false;
			}
			
		}
	}
}
