/*
 * Edits a TableToLabelValueDataTranslator, mapping one query field to its label and another to its
 * value, with an optional aggregate function on the value. QueryFields holds the rows: the
 * grouping row is the label (category) and the first non-grouping row is the value (dataset). On
 * first load the persisted properties are merged into those rows, or the aggregation loaders fill
 * them when the stored query is aggregated. Each render rebinds both combos to the query's members
 * and reselects the rows' names and function. Handlers update the rows in place, and SaveTo writes
 * both aliases and the query select back.
 */
using System;
using System.Linq;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{

    /// <summary>
    /// Table Translator Editor Class (Editor for Key/Value Dataset)
    /// </summary>
    public class TableToLabelValueDataTranslatorEditor : VisualTranslatorDesignerView<TableToLabelValueDataTranslator>
    {

        #region Controls

        protected RadCheckBox UseAggregationCheckbox;
        protected RadComboBox LabelsComboBox;
        protected RadComboBox ValuesComboBox;
        protected RadComboBox AggFunctionsComboBox;

        #endregion

        #region Private Properties

        // Gets the Query datarow that contains category property mapping
        private QueryFieldsDataRow CategoryQueryField => 
            QueryFields
            .Where(m=> m.Grouping == true)
            .FirstOrDefault();

        // Gets the Query datarow that contains dataset property mapping
        private QueryFieldsDataRow DatasetQueryField => 
            QueryFields
            .Where(m=> m.Grouping != true)
            .FirstOrDefault();

        #endregion

        #region UI Methods

        /// <summary>
        /// Saves Editor Data to Visual Component Structure
        /// </summary>
        public override void SaveTo(TableToLabelValueDataTranslator component)
        {
            if (!Page.IsValid)
            {
                return;
            }


            // The label comes from the grouping row's alias and the value from the non-grouping
            // row's alias; both are skipped when page validation fails.
            component.LabelProperty = CategoryQueryField.Alias;
            component.ValueProperty = DatasetQueryField.Alias;

            // The select is saved with the current aggregation flag, so a toggle made in the
            // editor is stored along with the properties.
            SaveDataViewQuerySelect(QueryFields.UsingAggregations);
        }
        #endregion

        #region Life Cycle Events

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Editor.QueryChanged += OnEditorQueryChanged;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!Initialized)
            {
                QueryFields.IsServiceQuery = GetIsPersistedQueryService();
                // The aggregation flag is read before the loaders run, because the plain loaders
                // return early when it is set and the aggregation loaders then fill the rows.
                QueryFields.UsingAggregations = GetIsPersistedQueryAggregated();

                LoadPersistedCategories();
                LoadPersistedDatasets();

                LoadPersistedAggregationCategory();
                LoadPersistedAggregatedDatasets();

                Initialized = true;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // A query that cannot be found is treated as not parameterizable, so the aggregation
            // checkbox stays visible for it.
            bool isParameterizableQuery = Helper.GetSelectedQuery(Editor.SelectedQueryName)?.IsParameterizable ?? false; 

            UseAggregationCheckbox.Visible = !isParameterizableQuery;
            UseAggregationCheckbox.Checked = QueryFields.UsingAggregations;

            // Both field combos remain disabled until a non-blank query name is selected.
            LabelsComboBox.Enabled = !String.IsNullOrWhiteSpace(Editor.SelectedQueryName);
            ValuesComboBox.Enabled = !String.IsNullOrWhiteSpace(Editor.SelectedQueryName);

            SetAvailableQueryFieldsDataSource();
            SetEditMode();
            // Names and function are reselected after binding because
            // SetAvailableQueryFieldsDataSource rebinds the combos on every render.
            SetComboBoxSelectedValue(LabelsComboBox, CategoryQueryField.Name);
            SetComboBoxSelectedValue(ValuesComboBox, DatasetQueryField.Name);
            SetComboBoxSelectedValue(AggFunctionsComboBox, DatasetQueryField.Function);
        }
        #endregion

        #region Filter Grid Handlers

        protected void OnFieldsComboBoxItemDataBound(object sender, RadComboBoxItemEventArgs e)
        {

            var dataitem = (EntityProperty)e.Item.DataItem;

            if (dataitem != null)
            {
                e.Item.ImageUrl = Page.ResolveUrl("~/Web/UI/Analytics/Resources/Images/FieldTypes/" + dataitem.TypeKind + ".png");
            }
        }

        protected void OnLabelComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // The label row takes the chosen value with no validity check, unlike the value combo.
            CategoryQueryField.Name = e.Value;
        }

        protected void OnValuesComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            var combobox = (RadComboBox)sender;
            DatasetQueryField.Name = e.Value;

            // If the new name makes the value row invalid, the item matching the old text is
            // removed and the combo stays enabled.
            if (!DatasetQueryField.Valid)
            {
                var itemByValue = combobox.Items.FindItemByText(e.OldText, true);
                combobox.Items.Remove(itemByValue);
                combobox.Enabled = true;
            }
        }

        protected void OnAggFunctionsComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            DatasetQueryField.Function = e.Value;

            //Value attribute is a Count() so the name should always be (*)
            if (string.Equals(e.Value, "Count", StringComparison.OrdinalIgnoreCase))
            {
                // Count takes no column, so the value row's name is set to "*".
                DatasetQueryField.Name = "*";
            }
            //Value attribute was previously count
            else if (string.Equals(e.OldValue, "Count", StringComparison.OrdinalIgnoreCase))
            {
                // Leaving Count clears the "*" name and reopens the value combo so a real field
                // can be chosen.
                ResetValueCountField();
            }
        }

        protected void OnUseAggregationCheckboxCheckedChanged(object sender, EventArgs e)
        {
            QueryFields.UsingAggregations = UseAggregationCheckbox.Checked.HasValue && UseAggregationCheckbox.Checked.Value;

            if (QueryFields.UsingAggregations)
            {
                // Turning aggregation on selects the first function so that SetAggregateValue has
                // a value to copy into the row.
                AggFunctionsComboBox.SelectedIndex = 0;
            }
            else if(!QueryFields.UsingAggregations && ValuesComboBox.Text == "*")
            {
                // Turning aggregation off while the value still shows "*" from Count would leave a
                // name that is not a field, so the value field is reset.
                ResetValueCountField();
            }
            SetEditMode();
            SetAggregateValue();
        }
        #endregion

        #region Auxiliar Methods

        private void SetAggregateValue()
        {
            if (QueryFields.UsingAggregations)
            {
                DatasetQueryField.Function = AggFunctionsComboBox.SelectedValue;
            }
            else
            {
                DatasetQueryField.Function = null;
            }
        }

        private void SetEditMode()
        {
            if (QueryFields.UsingAggregations)
            {
                // The value combo narrows from 360 to 273 whenever the function combo is shown.
                ValuesComboBox.Width = 273;
                AggFunctionsComboBox.Visible = true;
            }
            else
            {
                ValuesComboBox.Width = 360;
                AggFunctionsComboBox.Visible = false;
            }
        }

        private void ResetValueCountField()
        {
            // Clearing the name and rebinding the value combo to the query's members leaves no
            // field selected.
            DatasetQueryField.Name = "";
            ValuesComboBox.Enabled = true;
            ValuesComboBox.ClearSelection();
            ValuesComboBox.DataSource = Helper.QueryMembers;
            ValuesComboBox.DataBind();
        }

        private void SetAvailableQueryFieldsDataSource()
        {
            LabelsComboBox.DataSource = Helper.QueryMembers;
            LabelsComboBox.DataBind();

            ValuesComboBox.DataSource = Helper.QueryMembers;
            ValuesComboBox.DataBind();
        }

        private void OnEditorQueryChanged(object sender, EventArgs e)
        {
            // A missing query counts as not parameterizable, as in OnPreRender, which uses a null
            // check.
            QueryFields.IsServiceQuery = Helper.GetSelectedQuery(Editor.SelectedQueryName)?.IsParameterizable ?? false;

            if (QueryFields.IsServiceQuery)
            {
                QueryFields.UsingAggregations = false;
                // A service query drops aggregation, so any "*" left by Count is cleared along
                // with it.
                ResetValueCountField();
            }
            UseAggregationCheckbox.Visible = QueryFields.IsServiceQuery;
            // The checkbox, layout and selections are refreshed here so that they match the new
            // query on the same postback.
            UseAggregationCheckbox.Checked = QueryFields.UsingAggregations;
            SetEditMode();
            SetComboBoxSelectedValue(LabelsComboBox, CategoryQueryField.Name);
            SetComboBoxSelectedValue(ValuesComboBox, DatasetQueryField.Name);
            SetComboBoxSelectedValue(AggFunctionsComboBox, DatasetQueryField.Function);
        }

        private void LoadPersistedCategories()
        {
            if (QueryFields.UsingAggregations)
            {
                return;
            }
            // Grouping is set to true so that CategoryQueryField finds this row instead of
            // DatasetQueryField.
            QueryFields.MergeQueryFieldsDataRow(new QueryFieldsDataRow { Name = Translator.LabelProperty, Grouping = true });
        }

        private void LoadPersistedDatasets()
        {
            if (QueryFields.UsingAggregations)
            {
                return;
            }

            // Without Grouping this row is the one DatasetQueryField returns.
            QueryFields.MergeQueryFieldsDataRow(new QueryFieldsDataRow { Name = Translator.ValueProperty });

        }

        #endregion
    }
}
