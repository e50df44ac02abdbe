/*
 * Edits how a table query's fields map onto a multi-series chart translator. It splits the shared
 * QueryFields rows into categories (Grouping true) and datasets (everything else) and shows each
 * set in its own grid. OnLoad restores persisted translator state once. Combobox and button
 * handlers change the rows in QueryFields, and OnPreRender rebinds both grids and sets which
 * controls are visible. SaveTo rebuilds the translator's Categories and Datasets from the rows
 * still marked Valid, then saves the query select with the current aggregation flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.DataStreams.Design.Extensions;
using SelleZo.Sequence.DataStreams.Design.Queries;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    /// <summary>
    /// Encapsulates the table to multi series translator visual.
    /// </summary>
    public class TableToMultiSeriesTranslatorEditor : VisualTranslatorDesignerView<TableToMultiSeriesTranslator>
    {
        protected Panel CategoriesPanel;
        protected RadCheckBox UseAggregationCheckbox;
        protected GridView CategoriesGrid;
        protected Panel DatasetsPanel;
        protected GridView DatasetsGrid;
        protected RadButton AddDatasetButton;

        /// <summary>
        /// Each get builds a new list, so between them the two properties split QueryFields into
        /// two parts. A grid row index is read against the list built at the time of the call.
        /// </summary>
        List<QueryFieldsDataRow> CategoryQueryFields
        {
            get
            {
                return QueryFields.Where(m => m.Grouping == true).ToList();
            }
        }

        List<QueryFieldsDataRow> DatasetQueryFields
        {
            get
            {
                return QueryFields.Where(m => m.Grouping != true).ToList();
            }
        }

        #region VisualDefinitionWizardPageView Members
        /// <summary>
        /// Returns with the translator unchanged when page validation failed. Otherwise both
        /// collections are cleared and refilled only from rows whose Valid flag was set when their
        /// grid row was bound.
        /// </summary>
        public override void SaveTo(TableToMultiSeriesTranslator component)
        {
            if (!Page.IsValid) return;

            component.Categories.Clear();
            component.Datasets.Clear();

            // Fill the Categories collection with the QueryFieldsDataRow grouping = true
            QueryFields.Where(m => m.Grouping == true && m.Valid).ToList().ForEach(m =>
            {
                component.Categories.Add(GetTranslatorCategoryProperty(m));
            });

            // Fill the Datasets collection with the QueryFieldsDataRow where grouping is not true
            QueryFields.Where(m => m.Grouping != true && m.Valid).ToList().ForEach(m =>
            {
                TranslatorDatasetProperty dataset = GetTranslatorDatasetProperty(m);
                // Datasets are kept unique by ValueProperty, ignoring case. If two rows give
                // "Sales" and "sales", only the first is added.
                if (component.Datasets.Where(c => string.Equals(c.ValueProperty, dataset.ValueProperty, StringComparison.OrdinalIgnoreCase)).Count() == 0)
                {
                    component.Datasets.Add(dataset);
                }
            });

            SaveDataViewQuerySelect(QueryFields.UsingAggregations);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The handler is attached on every request in OnInit, so selecting another query in
            // the editor refreshes the flags and both grids.
            Editor.QueryChanged += OnEditorQueryChanged;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // After the first load, QueryFields holds the user's edits, so persisted values are
            // not merged again over them.
            if (Initialized) return; // if validation error occurs we don't want the following code to execute

            // Both flags are set before the loaders run, because LoadPersistedCategories and
            // LoadPersistedDatasets return early when UsingAggregations is true. Render data loads
            // last so it applies to rows already merged.
            QueryFields.IsServiceQuery = GetIsPersistedQueryService();
            QueryFields.UsingAggregations = GetIsPersistedQueryAggregated();

            LoadPersistedAggregatedDatasets();
            LoadPersistedAggregationCategory();
            LoadPersistedCategories();
            LoadPersistedDatasets();
            LoadPersistedRenderData();

            Initialized = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Rebinding here, after all event handlers have run, makes the grids show any rows
            // those handlers added, removed or changed.
            SetCategoriesGridDataSource();
            SetDatasetsGridDataSource();

            // if is Parameterizable Service do not show the UseAggregations checkbox
            bool isParameterizableService = Helper.GetSelectedQuery(Editor.SelectedQueryName)?.IsParameterizable ?? false;
            UseAggregationCheckbox.Visible = !isParameterizableService;
            UseAggregationCheckbox.Checked = QueryFields.UsingAggregations;

            CategoriesPanel.Visible = !string.IsNullOrWhiteSpace(Editor.SelectedQueryName);
            DatasetsPanel.Visible = !string.IsNullOrWhiteSpace(Editor.SelectedQueryName);

            // Read after the rebind above, so the count is current. With 14 rows the button shows,
            // and adding a 15th hides and disables it on the next render.
            AddDatasetButton.Visible = AddDatasetButton.Enabled = DatasetsGrid.Rows.Count < 15;
        }

        protected void OnDatasetsGridRowCommand(object sender, GridViewCommandEventArgs e)
        {
            GridView gv = (GridView)sender;
            if (e.CommandName == "Remove")
            {
                int rowIndex;
                // The index is applied to DatasetQueryFields, the same filtered list the grid is
                // bound to, so grid rows and list items line up. The range check skips indexes
                // outside that list.
                Int32.TryParse(e.CommandArgument.ToString(), out rowIndex);
                var datasetQueryFields = DatasetQueryFields;
                if (rowIndex >= 0 && datasetQueryFields.Count > rowIndex) QueryFields.Remove(datasetQueryFields[rowIndex]);
            }
            SetDatasetsGridDataSource();
        }

        protected void OnCategotiesGridRowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType != DataControlRowType.DataRow) return;

            // Runs for every data row as it is created, so the combobox items are bound before
            // RowDataBound selects a value in them.
            RadComboBox combobox = e.Row.FindControl<RadComboBox>("CategoriesComboBox");
            BindAvailableQueryFields(combobox);
        }

        protected void OnDatasetsGridRowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType != DataControlRowType.DataRow) return;

            RadComboBox combobox = e.Row.FindControl<RadComboBox>("DatasetsComboBox");
            BindAvailableQueryFields(combobox);

            SetRowEditMode(e.Row);
        }

        protected void OnCategotiesGridRowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType != DataControlRowType.DataRow) return;
            var dataRow = (QueryFieldsDataRow)e.Row.DataItem;

            HiddenField dataRowIdHiddenField = e.Row.FindControl<HiddenField>("DataRowId");
            RadComboBox combobox = e.Row.FindControl<RadComboBox>("CategoriesComboBox");

            dataRowIdHiddenField.Value = dataRow?.Id.ToString();
            // A row counts as Valid only if its Name could be selected in the field list. Rows
            // whose field is not among the query members are therefore left out by SaveTo.
            dataRow.Valid = SetComboBoxSelectedValue(combobox, dataRow?.Name);
        }

        protected void OnDatasetsGridRowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType != DataControlRowType.DataRow) return;
            var dataRow = (QueryFieldsDataRow)e.Row.DataItem;

            HiddenField dataRowIdHiddenField = e.Row.FindControl<HiddenField>("DataRowId");
            RadComboBox fieldsCombobox = e.Row.FindControl<RadComboBox>("DatasetsComboBox");
            RadComboBox aggCombobox = e.Row.FindControl<RadComboBox>("AggFunctionsComboBox");
            RadComboBox renderCombobox = e.Row.FindControl<RadComboBox>("RenderAsComboBox");

            dataRowIdHiddenField.Value = dataRow?.Id.ToString();
            // Only the field combobox decides Valid. The function and render selections are
            // restored without affecting it.
            dataRow.Valid = SetComboBoxSelectedValue(fieldsCombobox, dataRow?.Name);
            SetComboBoxSelectedValue(aggCombobox, dataRow?.Function);
            SetComboBoxSelectedValue(renderCombobox, dataRow?.Render);
        }

        protected void OnFieldsComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            var combobox = (RadComboBox)sender;
            var dataRow = GetDataRowByRowControl(combobox);
            dataRow.Name = e.Value;

            // When the row was invalid or the previous text was "*", the item with the previous
            // text is removed from the list and the combobox is enabled again, so only real query
            // members remain after a fresh pick.
            if (!dataRow.Valid || e.OldText == "*")
            {
                RadComboBoxItem item = combobox.Items.FindItemByText(e.OldText, true);
                combobox.Items.Remove(item);
                combobox.Enabled = true;
            }
        }

        protected void OnAggFunctionsComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            var dataRow = GetDataRowByRowControl((Control)sender);
            dataRow.Function = e.Value;

            // Choosing Count sets the field name to "*". Switching from Count to another function
            // clears the name, so a field must be chosen again. For example, Sum to Count gives
            // "*", and Count to Avg gives an empty name.
            if (string.Equals(e.Value, "Count", StringComparison.OrdinalIgnoreCase))
            {
                dataRow.Name = "*";
                return;
            }

            if (string.Equals(e.OldValue, "Count", StringComparison.OrdinalIgnoreCase))
            {
                dataRow.Name = String.Empty;
            }
        }

        protected void OnRenderAsComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            var dataRow = GetDataRowByRowControl((Control)sender);
            dataRow.Render = e.Value;
        }

        protected void OnUseAggregationCheckboxCheckedChanged(object sender, EventArgs e)
        {
            // An unset Checked value counts as false. Count rows are reset first, then the
            // function column is shown or hidden, then each row's function is copied from its
            // combobox or cleared.
            QueryFields.UsingAggregations = UseAggregationCheckbox.Checked.HasValue && UseAggregationCheckbox.Checked.Value;

            ResetAggregationCountSeries();
            SetGridRowsEditMode();
            SetGridRowsAggregateValues();
        }

        protected void OnAddDatasetClick(object sender, EventArgs e)
        {
            QueryFields.AddEmptyFieldRow();
            SetDatasetsGridDataSource();
        }

        protected void OnDeleteDatasetButtonClick(object sender, EventArgs e)
        {
            var dataRow = GetDataRowByRowControl((Control)sender);
            QueryFields.Remove(dataRow);
            SetDatasetsGridDataSource();
        }

        protected void OnFieldsComboBoxItemDataBound(object sender, RadComboBoxItemEventArgs e)
        {
            var entityProperty = (EntityProperty)e.Item.DataItem;
            if (entityProperty != null)
            {
                // The icon path is built from the TypeKind name, so each kind needs a matching
                // .png in that folder.
                e.Item.ImageUrl = Page.ResolveUrl(@"~/Web/UI/Analytics/Resources/Images/FieldTypes/" + entityProperty.TypeKind.ToString() + ".png");
            }
        }
        #endregion

        private void OnEditorQueryChanged(object sender, EventArgs e)
        {
            // When no known query is selected, the query is treated as not being a service query.
            QueryFields.IsServiceQuery = Helper.GetSelectedQuery(Editor.SelectedQueryName)?.IsParameterizable ?? false;

            // A parameterizable service query cannot aggregate. The flag is forced off, and the
            // reset then clears Count rows, since it acts only when UsingAggregations is false.
            if (QueryFields.IsServiceQuery)
            {
                QueryFields.UsingAggregations = false;
                ResetAggregationCountSeries();
            }

            SetGridRowsEditMode(); //make sure rows are fully configured once a query is selected
            SetCategoriesGridDataSource();
            SetDatasetsGridDataSource();
        }

        private void LoadPersistedCategories()
        {
            // Persisted categories are merged only for non-aggregated queries.
            if (QueryFields.UsingAggregations) return;

            var categories = Translator.Categories.Select(m => new QueryFieldsDataRow()
            {
                Name = m.CategoryProperty,
                Grouping = true
            }).ToList();

            QueryFields.MergeQueryFieldsData(categories);
        }

        private void LoadPersistedDatasets()
        {
            if (QueryFields.UsingAggregations) return;

            // Datasets loaded from the translator are marked Valid at once, while the categories
            // loaded above are not.
            var datasets = Translator.Datasets.Select(m => new QueryFieldsDataRow()
            {
                Name = m.ValueProperty,
                Valid = true
            }).ToList();

            QueryFields.MergeQueryFieldsData(datasets);
        }

        private void LoadPersistedRenderData()
        {
            // Only line/column chart visuals store a per-series render type.
            if (!(Host.Designer.Component is LineColumnChartVisual)) return;

            // Rows default to "column" first and are then overwritten. A row with no persisted
            // dataset matching its Alias ends with a null Render, not "column".
            SetRowsDefaultRender();

            QueryFields.Where(m => m.Valid && m.Grouping != true).ToList().ForEach(m =>
            {
                m.Render = GetPersistedRender(m);
            });
        }

        private string GetPersistedRender(QueryFieldsDataRow row)
        {
            if (row == null)
                return string.Empty;

            // Matched on the row's Alias rather than its Name, ignoring case.
            TranslatorDatasetProperty dataset = Translator.Datasets
                .Where(m => string.Equals(m.ValueProperty, row.Alias, StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault();

            return dataset?.RenderAs;
        }


        private void ResetAggregationCountSeries()
        {
            // Acts only when aggregation is off. A row with Function "Count" and Name "*" then
            // gets an empty name and function and must be reconfigured.
            if (QueryFields.UsingAggregations) return;

            QueryFields.Where(m => m.Grouping != true && m.Function == "Count").ToList().ForEach(m =>
            {
                m.Name = string.Empty;
                m.Function = string.Empty;
            });
        }

        private void SetGridRowsEditMode()
        {
            foreach (GridViewRow row in DatasetsGrid.Rows)
            {
                SetRowEditMode(row);
            }
        }

        private void SetGridRowsAggregateValues()
        {
            foreach (GridViewRow row in DatasetsGrid.Rows)
            {
                SetRowsAggregateValue(row);
            }
        }

        private void SetRowsAggregateValue(GridViewRow row)
        {
            if (row.RowType != DataControlRowType.DataRow) return;

            RadComboBox aggregateFunctionsCombobox = row.FindControl<RadComboBox>("AggFunctionsComboBox");
            QueryFieldsDataRow queryFieldsDataRow = GetDataRowByGridRow(row);

            // With aggregation on, the function comes from the row's current combobox selection;
            // with it off, the function is cleared to null.
            if (QueryFields.UsingAggregations)
            {
                queryFieldsDataRow.Function = aggregateFunctionsCombobox.SelectedValue;
            }
            else
            {
                queryFieldsDataRow.Function = null;
            }
        }

        private void SetRowsDefaultRender()
        {
            if (!(Host.Designer.Component is LineColumnChartVisual)) return;

            QueryFields.Where(m => m.Valid && m.Grouping != true).ToList().ForEach(m =>
            {
                m.Render = "column";
            });
        }

        private void SetRowEditMode(GridViewRow row)
        {
            if (row.RowType != DataControlRowType.DataRow) return;

            RadComboBox fieldsCombobox = row.FindControl<RadComboBox>("DatasetsComboBox");
            RadComboBox aggFunctionsCombobox = row.FindControl<RadComboBox>("AggFunctionsComboBox");
            RadComboBox renderCombobox = row.FindControl<RadComboBox>("RenderAsComboBox");

            // The render column appears only for line/column chart visuals.
            renderCombobox.Visible = Host.Designer.Component is LineColumnChartVisual;

            if (QueryFields.UsingAggregations)
            {
                // The field combobox widens to fill the space of hidden columns. It is 166 with
                // both other columns shown, 248 with one, and 335 with neither.
                fieldsCombobox.Width = renderCombobox.Visible ? 166 : 248;
                aggFunctionsCombobox.Visible = true;
            }
            else
            {
                fieldsCombobox.Width = renderCombobox.Visible ? 248 : 335;
                aggFunctionsCombobox.Visible = false;
            }
        }

        private void BindAvailableQueryFields(RadComboBox combobox)
        {
            // The old selection is cleared before rebinding; RowDataBound then selects the row's
            // own value.
            combobox.ClearSelection();
            combobox.DataSource = Helper.QueryMembers;
            combobox.DataBind();
        }

        private void SetCategoriesGridDataSource()
        {
            // The grids are always bound to freshly filtered lists, so changes to QueryFields show
            // on the next bind.
            CategoriesGrid.DataSource = CategoryQueryFields;
            CategoriesGrid.DataBind();
        }

        private void SetDatasetsGridDataSource()
        {
            DatasetsGrid.DataSource = DatasetQueryFields;
            DatasetsGrid.DataBind();
        }

    }
}
