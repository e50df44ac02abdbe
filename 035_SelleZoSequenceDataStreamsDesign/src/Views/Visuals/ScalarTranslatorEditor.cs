/*
 * Edits a ScalarTranslator, which maps one query field to the translator's ValueProperty. On first
 * load the persisted ValueProperty is merged into QueryFields as a non-grouping row, and
 * aggregation is switched off with its checkbox hidden. Each render rebinds the fields combo to
 * the selected query's members and selects that row's name. The combo and function handlers change
 * the same row, and SaveTo copies its alias into the component.
 */
using System;
using System.Linq;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{

    /// <summary>
    /// Scalar Translator Editor Class (Editor for Key/Value Dataset)
    /// </summary>
    public class ScalarTranslatorEditor : VisualTranslatorDesignerView<ScalarTranslator>
    {

        #region Controls

        protected RadCheckBox UseAggregationCheckbox;
        protected RadComboBox FieldsComboBox;
        protected RadComboBox AggFunctionsComboBox;

        #endregion

        #region Private Properties

        // Gets the Query Datarow that contains dataset property mapping
        private QueryFieldsDataRow DatasetQueryField => 
            QueryFields
            .Where(m=> m.Grouping != true)
            .FirstOrDefault();

        #endregion

        #region UI Methods

        /// <summary>
        /// Saves Editor Data to Visual Component Structure
        /// </summary>
        public override void SaveTo(ScalarTranslator component)
        {
            if (!Page.IsValid)
            {
                return;
            }

            // Only the alias of the first non-grouping row is saved; if page validation fails, the
            // component is left as it was.
            component.ValueProperty = DatasetQueryField.Alias;
        }
        #endregion

        #region Life Cycle

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Editor.QueryChanged += OnEditorQueryChanged;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The Initialized flag limits this setup to the first load, so later postbacks keep
            // the rows already edited.
            if (!Initialized)
            {
                QueryFields.IsServiceQuery = GetIsPersistedQueryService();
                // Aggregation is turned off before LoadPersistedDatasets runs, so that method's
                // early return is never taken from here.
                QueryFields.UsingAggregations = false;
                UseAggregationCheckbox.Visible = false;
                UseAggregationCheckbox.Checked = false;

                LoadPersistedDatasets();

                Initialized = true;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            
            bool? isParameterizableQuery = Helper.GetSelectedQuery(Editor.SelectedQueryName)?.IsParameterizable; 
            // The field can only be chosen after a query name is selected; a blank or whitespace
            // name disables the combo.
            FieldsComboBox.Enabled = !String.IsNullOrWhiteSpace(Editor.SelectedQueryName);

            // The combo is rebound on every render, so the selection below has to be applied after
            // binding.
            SetAvailableQueryFieldsDataSource();
            SetEditMode();
            SetComboBoxSelectedValue(FieldsComboBox, DatasetQueryField.Name);
        }

        #endregion

        #region Filter Grid Handlers

        protected void OnFieldsComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            var combobox = (RadComboBox)sender;

            // The row takes the new field name first and is then checked; if it is not Valid, the
            // item matching the previous text is removed and the combo stays enabled.
            DatasetQueryField.Name = e.Value;

            if (!DatasetQueryField.Valid)
            {
                var itemByValue = combobox.Items.FindItemByText(e.OldText, true);
                combobox.Items.Remove(itemByValue);
                combobox.Enabled = true;
            }
        }

        protected void OnFieldsComboBoxItemDataBound(object sender, RadComboBoxItemEventArgs e)
        {
            var dataitem = (EntityProperty)e.Item.DataItem;
            if (dataitem != null)
            {
                // The icon path is built from the member's TypeKind, so a kind named K resolves to
                // ".../FieldTypes/K.png"; items without a data item get no icon.
                e.Item.ImageUrl = Page.ResolveUrl("~/Web/UI/Analytics/Resources/Images/FieldTypes/" + dataitem.TypeKind + ".png");
            }
        }

        protected void OnUseAggregationCheckboxCheckedChanged(object sender, EventArgs e)
        {
            // A null Checked state counts as unchecked.
            QueryFields.UsingAggregations = UseAggregationCheckbox.Checked.HasValue && UseAggregationCheckbox.Checked.Value;
            SetEditMode();
            SetAggregateValue();
        }
        #endregion
        #region Auxiliar Methods

        private void TryGetTranslatorValues()
        {
            SetComboBoxSelectedValue(FieldsComboBox, Translator.ValueProperty);
        }

        private void SetAggregateViewMode(bool useAggregation)
        {
            if (useAggregation)
            {
                AggFunctionsComboBox.Visible = true;
                // Widths match SetEditMode: 273 when the function combo is shown, 360 when it is
                // hidden.
                FieldsComboBox.Width = 273;
            }
            else
            {
                AggFunctionsComboBox.Visible = false;
                FieldsComboBox.Width = 360;
            }
        }

        protected void OnAggFunctionsComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            DatasetQueryField.Function = e.Value;
            //Value attribute is a Count() so the name should always be (*)
            if (string.Equals(e.Value, "Count", StringComparison.OrdinalIgnoreCase))
            {
                // Count needs no column, so the row's name becomes "*" instead of a field.
                DatasetQueryField.Name = "*";
            }
            //Value attribute was previously count
            else if (string.Equals(e.OldValue, "Count", StringComparison.OrdinalIgnoreCase))
            {
                // Moving away from Count clears the "*" name and rebinds the fields so a real
                // field can be picked again.
                DatasetQueryField.Name = string.Empty;
                FieldsComboBox.Enabled = true;
                FieldsComboBox.ClearSelection();
                FieldsComboBox.DataSource = Helper.QueryMembers;
                FieldsComboBox.DataBind();
            }
        }

        private void SetAggregateValue()
        {
            if (QueryFields.UsingAggregations)
            {
                // With aggregation on, the row takes the function combo's current value; with it
                // off, the function is cleared to null.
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
                FieldsComboBox.Width = 273;
                AggFunctionsComboBox.Visible = true;
            }
            else
            {
                FieldsComboBox.Width = 360;
                AggFunctionsComboBox.Visible = false;
            }
        }

        private void SetAvailableQueryFieldsDataSource()
        {
            FieldsComboBox.DataSource = Helper.QueryMembers;
            FieldsComboBox.DataBind();
        }

        private void OnEditorQueryChanged(object sender, EventArgs e)
        {
            // Counts as a service query only when the selected query is found and
            // IsParameterizable is true; a missing query gives false.
            QueryFields.IsServiceQuery = Helper.GetSelectedQuery(Editor.SelectedQueryName)?.IsParameterizable == true;

            if (QueryFields.IsServiceQuery)
            {
                // Service queries never use aggregation here, so the flag is forced off before the
                // layout is refreshed.
                QueryFields.UsingAggregations = false;
            }

            SetEditMode();
            SetComboBoxSelectedValue(FieldsComboBox, DatasetQueryField.Name);
        }

        private void LoadPersistedDatasets()
        {
            if (QueryFields.UsingAggregations)
            {
                return;
            }

            // The new row has no Grouping value, so DatasetQueryField, which takes rows whose
            // Grouping is not true, picks it up.
            QueryFields.MergeQueryFieldsDataRow(new QueryFieldsDataRow { Name = Translator.ValueProperty });
        }

        #endregion
    }
}
