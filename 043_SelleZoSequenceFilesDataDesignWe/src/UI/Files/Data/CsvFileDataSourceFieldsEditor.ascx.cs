/*
 * Edits a CSV file definition's field list in a grid, adding source order, fixed width and "from"
 * converter handling to a generic base editor. ExtractSpecificItems reads a row's source order,
 * converter and width into the Fields entry with the same item index. UpdateDataModel then copies
 * Fields into FileDefinition.Fields, runs the base update and rebinds the grid. Pre-render
 * rebuilds the grid and its data source on each request and enables the row buttons only when rows
 * exist. Each row keeps its converter settings as a serialized AdvancedOption in a hidden field.
 * That field is rewritten when the row's type changes and read back on postback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Files.Data.Csv;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data
{
    /// <summary>
    /// Represents a CSV File Data Source Fields Editor.
    /// </summary>
    public class CsvFileDataSourceFieldsEditor : FileDataSourceFieldEditorBase<CsvFileDefinition, CsvFieldDefinition>
    {
        # region Designer Controls

        protected Label SourceOrderDescription;

        protected RadGrid FieldsGrid;

        protected CustomValidator UniqueFieldValidator;

        protected Button UpButton;

        protected Button DownButton;

        protected Button DeleteButton;

        protected RadButton AddFieldButton;
        
        # endregion

        /// <summary>
        /// Update DataModel.
        /// </summary>
        public override void UpdateDataModel()
        {
            // The grid's edits reach FileDefinition.Fields before the base update runs. The rebind
            // comes last so the grid shows the resulting list.
            UpdateFields(FieldsGrid);

            base.UpdateDataModel();

            this.FieldsGrid.Rebind();
        }

        /// <summary>
        /// Update fields.
        /// </summary>
        /// <param name="grid">Fields grid.</param>
        protected void UpdateFields(RadGrid grid)
        {
            // With no definition loaded nothing is written, and the grid rows are left unread.
            if (this.FileDefinition != null)
            {
                ExtractEditedItems(grid);
                InitializeDataSource(grid, true);

                // The definition's own collection is cleared and refilled rather than reassigned,
                // so it ends up holding exactly the items of Fields in their current order.
                this.FileDefinition.Fields.Clear();

                foreach (var item in this.Fields)
                {
                    this.FileDefinition.Fields.Add(item);
                }
            }
        }

        protected override List<CsvFieldDefinition> GetFields()
        {
            // ToList returns a separate list, so adding, removing or reordering entries in it
            // leaves the definition's collection unchanged until UpdateFields copies it back.
            return this.FileDefinition.Fields.ToList();
        }

        protected override void SetDefaultSourceOrder(CsvFieldDefinition fieldDefinition)
        {
            // A new field gets one more than the highest existing source index. For example,
            // indexes 0, 3 and 1 give 4, and gaps are not filled. With no fields the new
            // definition's index is left as it is.
            if (Fields.Count > 0)
            {
                fieldDefinition.SourceIndex = Fields.Select(f => f.SourceIndex).Max() + 1;
            }
        }

        #region Event Handlers

        /// <summary>
        /// Occurs on page pre-render.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            
            // This runs after the postback event handlers, so the grid reflects any add, delete,
            // reorder or type change made during this request.
            InitializeGrid(FieldsGrid);
            InitializeDataSource(FieldsGrid, true);

            this.AddFieldButton.Text = DesignRs.AddField;
            this.DeleteButton.ToolTip = DesignRs.DeleteField;
            this.UpButton.ToolTip = DesignRs.MoveFieldUp;
            this.DownButton.ToolTip = DesignRs.MoveFieldDown;

            // On an empty grid the up, down and delete buttons are disabled.
            this.UpButton.Enabled
                = this.DownButton.Enabled
                = this.DeleteButton.Enabled
                = this.FieldsGrid.Items.Count > 0;

            // The script URL goes through GetFingerprint before it is registered under a fixed
            // key.
            this.Page.ClientScript.RegisterClientScriptInclude("fileDataSourceFieldsEditorjs",
                    UrlUtility.GetFingerprint("~/Web/UI/Resources/JavaScript/Wizards/FileDataSourceFieldsEditor.js"));

            DesignUtils.RegisterStyleSheet(this.Page, "fileDataSourceFieldsEditorcss",
                "~/Web/UI/Resources/Styles/Wizards/FileDataSourceFieldsEditor.css");
        }

        protected override void InitializeSpecificGrid()
        {
            FieldsGrid.MasterTableView.GetColumn("FieldWidthColumn").HeaderText = DesignRs.FieldWidth;
            // The width column shows only for fixed-width files, and the name column narrows from
            // 210 to 180 pixels to make room for it.
            FieldsGrid.MasterTableView.GetColumn("FieldWidthColumn").Visible = this.FileDefinition.FieldType == CsvFieldType.FixedWidth;
            FieldsGrid.MasterTableView.GetColumn("NameColumn").HeaderStyle.Width = this.FileDefinition.FieldType == CsvFieldType.FixedWidth ? Unit.Pixel(180) : Unit.Pixel(210);
        }

        protected void OnFieldsGridItemDataBound(object sender, GridItemEventArgs e)
        {
            var dataItem = e.Item as GridDataItem;
            // Header, footer and other non-data items are skipped, as are rows with no bound
            // field.
            if (dataItem == null) { return; }
            
            var fieldDefinition = (CsvFieldDefinition)e.Item.DataItem;
            if (fieldDefinition == null) { return; }

            base.OnFieldsGridItemDataBound(dataItem, fieldDefinition);

            var sourceOrderTextBox = dataItem.FindControl<RadNumericTextBox>("SourceOrderTextBox");
            var fieldWidthTextBox = dataItem.FindControl<RadNumericTextBox>("FieldWidthTextBox");
            var advancedOptionTextBox = dataItem.FindControl<TextBox>("AdvancedOptionTextBox");
            var advancedOptionHiddenField = dataItem.FindControl<HiddenField>("AdvancedOptionsObjectHiddenField");
            var advancedOptionButton = dataItem.FindControl<Button>("AdvancedOptionButton");
            var isAdvancedOptionSupported = IsAdvancedOptionSupported(fieldDefinition.FieldType);

            // A null width shows an empty box, not zero.
            fieldWidthTextBox.Text = fieldDefinition.FieldWidth != null ? fieldDefinition.FieldWidth.Value.ToString() : null;
            sourceOrderTextBox.Text = fieldDefinition.SourceIndex.ToString();

            advancedOptionButton.Enabled = advancedOptionTextBox.Enabled = isAdvancedOptionSupported;
            // The same fixed-width adjustment as the grid columns applies: 100 pixels for fixed
            // width, otherwise 160.
            advancedOptionTextBox.Width = this.FileDefinition.FieldType == CsvFieldType.FixedWidth ? Unit.Pixel(100) : Unit.Pixel(160);
            
            // The row's index is formatted into SelectItemOnFocus to form the width box's client
            // focus handler.
            fieldWidthTextBox.ClientEvents.OnFocus = string.Format(SelectItemOnFocus, dataItem.ItemIndex);

            if (isAdvancedOptionSupported)
            {
                // The text and tooltip show the converter's description in the file's culture. A
                // null converter leaves both null, and a missing editor passes a null culture.
                advancedOptionTextBox.Text = advancedOptionTextBox.ToolTip = fieldDefinition.FromConverter?.GetDescription(Editor?.DataSourceDefinition?.FileDefinition.Culture);

                var advancedOption = new AdvancedOption(ConverterType.From, fieldDefinition.FieldType, fieldDefinition.FromConverter, null, Editor?.DataSourceDefinition?.FileDefinition.Culture);

                // The current converter state is serialized into the hidden field, and
                // ExtractSpecificItems and OnAdvancedOptionsObjectValueChanged later read it back
                // from there.
                advancedOptionHiddenField.Value = FieldTypeKindConverter.SerializeConverter(advancedOption);

                AssignAdvancedOptionsModalScript(dataItem);
            }
        }

        protected override void ExtractSpecificItems(GridDataItem dataItem)
        {
            var sourceOrderTextBox = dataItem.FindControl<RadNumericTextBox>("SourceOrderTextBox");
            // An empty source order box keeps the field's index; its required validator reports the
            // box.
            Fields[dataItem.ItemIndex].SourceIndex = (int?)sourceOrderTextBox.Value ?? Fields[dataItem.ItemIndex].SourceIndex;

            var advancedOptionHiddenField = dataItem.FindControl<HiddenField>("AdvancedOptionsObjectHiddenField");
            // A hidden field that deserializes to null clears the field's converter.
            Fields[dataItem.ItemIndex].FromConverter = FieldTypeKindConverter.DeserializeConverter(advancedOptionHiddenField.Value)?.FromConverter;

            var fieldWidthTextBox = dataItem.FindControl<RadNumericTextBox>("FieldWidthTextBox");

            // Width is kept only for fixed-width files, and delimited files always store null.
            // Int32.Parse throws on non-numeric text in the box.
            if (this.FileDefinition.FieldType == CsvFieldType.FixedWidth)
            {
                Fields[dataItem.ItemIndex].FieldWidth = String.IsNullOrWhiteSpace(fieldWidthTextBox.Text) ? default(int?) : Int32.Parse(fieldWidthTextBox.Text);
            }
            else
            {
                Fields[dataItem.ItemIndex].FieldWidth = null;
            }
        }

        protected void OnFieldTypeComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            var fieldTypeComboBox = sender as RadComboBox;
            // The combo box's naming container is its grid row, and that row's item index selects
            // the Fields entry.
            var dataItem = (fieldTypeComboBox ?.NamingContainer) as GridDataItem;

            if (dataItem != null)
            {
                // Enum.Parse throws if the posted value is not a FieldTypeKind name.
                var selectedDataKind = (FieldTypeKind)Enum.Parse(typeof(FieldTypeKind), e.Value);

                var advancedOptionTextBox = dataItem.FindControl<TextBox>("AdvancedOptionTextBox");
                var advancedOptionButton = dataItem.FindControl<Button>("AdvancedOptionButton");
                var advancedOptionHiddenField = dataItem.FindControl<HiddenField>("AdvancedOptionsObjectHiddenField");

                // A type change discards the previous converter from the text box, the hidden
                // field and the Fields entry.
                advancedOptionTextBox.Text = string.Empty;
                advancedOptionHiddenField.Value = string.Empty;
                var isAdvancedOptionSupported = IsAdvancedOptionSupported(selectedDataKind);

                advancedOptionButton.Enabled = advancedOptionTextBox.Enabled = isAdvancedOptionSupported;

                Fields[dataItem.ItemIndex].FromConverter = null;

                if (isAdvancedOptionSupported)
                {
                    // A fresh option for the new type, with no converter yet, is serialized so the
                    // advanced options dialog opens on the new type.
                    var advancedOption = new AdvancedOption(ConverterType.From, selectedDataKind, null, null, Editor.DataSourceDefinition.FileDefinition.Culture);

                    advancedOptionHiddenField.Value = FieldTypeKindConverter.SerializeConverter(advancedOption);

                    AssignAdvancedOptionsModalScript(dataItem);
                }

                dataItem.Focus();
            }
        }

        protected void OnCheckSpecialCharacterValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            var checkSpecialCharacterValidator = (CustomValidator)source;
            // The error message is replaced only when the name fails, so a valid name leaves it as
            // it was.
            var isValid = IsValidFieldName(args.Value);

            if (!isValid)
            {
                checkSpecialCharacterValidator.ErrorMessage = DesignRs.ValFieldNameSpecialCharacters;
            }

            args.IsValid = isValid;
        }

        protected void OnUniqueFieldValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            var uniqueFieldsValidator = (CustomValidator)source;

            // Rows are re-read first so the check uses the values just posted, not those from the
            // last bind.
            ExtractEditedItems(this.FieldsGrid);

            // Names are grouped with default string equality, which is case-sensitive, so "Id" and
            // "id" count as different.
            var hasUniqueName = !Fields.GroupBy(x => x.Name).Any(g => g.Count() > 1);
            var hasUniqueSourceIndex = !Fields.GroupBy(x => x.SourceIndex).Any(g => g.Count() > 1);

            if (!hasUniqueName)
            {
                uniqueFieldsValidator.ErrorMessage = DesignRs.ValUniqueFieldName;
            }

            // When both checks fail, this message overwrites the name message, so only the source
            // order error is shown.
            if (!hasUniqueSourceIndex)
            {
                uniqueFieldsValidator.ErrorMessage = DesignRs.ValUniqueSourceOrder;
            }

            args.IsValid = hasUniqueName && hasUniqueSourceIndex;
        }

        protected void OnFieldsGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            // The grid binds to the in-memory Fields list, not directly to the file definition.
            this.FieldsGrid.DataSource = this.Fields;
        }

        protected void OnAdvancedOptionsObjectValueChanged(object sender, EventArgs e)
        {
            var advancedOptionsObjectHiddenField = sender as HiddenField;
            // A hidden field outside a grid row is ignored.
            var dataItem = advancedOptionsObjectHiddenField.NamingContainer as GridDataItem;

            if (dataItem == null) { return; }

            var advancedOptionHiddenField = dataItem.FindControl<HiddenField>("AdvancedOptionsObjectHiddenField");
            var advancedOptionTextBox = dataItem.FindControl<TextBox>("AdvancedOptionTextBox");
            var fieldComboBox = dataItem.FindControl<RadComboBox>("FieldTypeComboBox");
            var advancedOption = FieldTypeKindConverter.DeserializeConverter(advancedOptionHiddenField.Value);

            advancedOptionTextBox.Text = advancedOptionTextBox.ToolTip = advancedOption.FromConverter?.GetDescription(Editor?.DataSourceDefinition?.FileDefinition.Culture);
            // The converter goes straight into the Fields entry at the row's index, and the text
            // box shows its new description.
            Fields[dataItem.ItemIndex].FromConverter = advancedOption.FromConverter;
        }

        protected void AddFieldButtonClick(object sender, EventArgs e)
        {
            AddField(this.FieldsGrid);
        }

        protected void UpButtonClick(object sender, EventArgs e)
        {
            // -1 moves the selected row up and 1 moves it down.
            ReorderItem(this.FieldsGrid, -1);
        }

        protected void DownButtonClick(object sender, EventArgs e)
        {
            ReorderItem(this.FieldsGrid, 1);
        }

        protected void DeleteButtonClick(object sender, EventArgs e)
        {
            DeleteItem(this.FieldsGrid);
        }

        # endregion
    }
}
