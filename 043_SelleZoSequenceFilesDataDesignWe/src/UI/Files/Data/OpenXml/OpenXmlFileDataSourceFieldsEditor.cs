/*
 * Provides a grid editor for the column definitions of an OpenXml file data source. The base class
 * keeps a working list, Fields, that grid rows are read into; on UpdateDataModel that list
 * replaces the file definition's field collection. Each grid row maps to Fields by its ItemIndex,
 * so row order and list order must match. A row's optional value converter travels between the
 * server and the advanced-options modal as a serialized AdvancedOption in a hidden field. Add,
 * delete and move buttons delegate to the base class.
 */
using System;
using System.Linq;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Files.Data.OpenXml;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.OpenXml
{
    public class OpenXmlFileDataSourceFieldsEditor : FileDataSourceFieldEditorBase<OpenXmlFileDefinition, OpenXmlFieldDefinition>
    {
        protected Label SourceOrderDescription;
        protected RadGrid FieldsGrid;
        protected CustomValidator UniqueFieldValidator;
        protected Button UpButton;
        protected Button DownButton;
        protected Button DeleteButton;
        protected RadButton AddFieldButton;

        #region Events

        /// <summary>
        /// Grid edits are copied into the file definition before the base update runs, then the
        /// grid is rebound to show the saved state.
        /// </summary>
        public override void UpdateDataModel()
        {
            UpdateFields(FieldsGrid);
            base.UpdateDataModel();
            FieldsGrid.Rebind();
        }

        /// <summary>
        /// A new field gets the next source index after the highest one in use; for example,
        /// indexes 0, 3 and 1 give 4. With no fields yet, the index is left at whatever the
        /// definition already holds.
        /// </summary>
        protected override void SetDefaultSourceOrder(OpenXmlFieldDefinition fieldDefinition)
        {
            if (Fields.Count > 0)
            {
                fieldDefinition.SourceIndex = Fields.Select(f => f.SourceIndex).Max() + 1;
            }
        }

        protected void UpdateFields(RadGrid grid)
        {
            if (FileDefinition != null)
            {
                ExtractEditedItems(grid);
                InitializeDataSource(grid, true);

                // Clearing and re-adding replaces the definition's fields with the working list,
                // in its current order, so deletions and reordering take effect.
                FileDefinition.Fields.Clear();

                foreach (var field in Fields)
                {
                    FileDefinition.Fields.Add(field);
                }
            }
        }

        protected override List<OpenXmlFieldDefinition> GetFields()
        {
            return FileDefinition.Fields.ToList();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            InitializeGrid(FieldsGrid);
            InitializeDataSource(FieldsGrid, true);

            AddFieldButton.Text = DesignRs.AddField;
            DeleteButton.ToolTip = DesignRs.DeleteField;
            UpButton.ToolTip = DesignRs.MoveFieldUp;
            DownButton.ToolTip = DesignRs.MoveFieldDown;

            // Moving and deleting need a selected row, so these buttons are enabled only when the
            // grid has rows.
            UpButton.Enabled = DownButton.Enabled = DeleteButton.Enabled =
            FieldsGrid.Items.Count > 0;

            var scriptKey = "fileDataSourceFieldsEditorjs";

            // The script is included once per page, even when several editors render.
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(scriptKey))
            {
                Page.ClientScript.RegisterClientScriptInclude(
                    scriptKey,
                    SelleZo.Sequence.Web.Utility.UrlUtility.GetFingerprint("~/Web/UI/Resources/JavaScript/Wizards/FileDataSourceFieldsEditor.js"));
            }

            var styleKey = "fileDataSourceFieldsEditorcss";

            DesignUtils.RegisterStyleSheet(Page, styleKey, "~/Web/UI/Resources/Styles/Wizards/FileDataSourceFieldsEditor.css");
        }

        protected override void InitializeSpecificGrid()
        {
        }

        protected void OnFieldsGridItemDataBound(object sender, GridItemEventArgs e)
        {
            // Header, footer and other non-data rows are skipped.
            var dataItem = ((e.Item) as GridDataItem);
            if (dataItem == null)
            {
                return;
            }

            var field = (OpenXmlFieldDefinition)e.Item.DataItem;
            if (field == null)
            {
                return;
            }

            base.OnFieldsGridItemDataBound(dataItem, field);

            var sourceOrderTextBox = dataItem.FindControl<RadNumericTextBox>("SourceOrderTextBox");

            var advancedOptionTextBox = dataItem.FindControl<TextBox>("AdvancedOptionTextBox");
            var advancedOptionsObjectHiddenField = dataItem.FindControl<HiddenField>("AdvancedOptionsObjectHiddenField");
            var advancedOptionsButton = dataItem.FindControl<Button>("AdvancedOptionButton");
            // Field types without advanced-option support get disabled controls and no serialized
            // options.
            var isAdvancedOptionSupported = IsAdvancedOptionSupported(field.FieldType);

            sourceOrderTextBox.Text = field.SourceIndex.ToString();
            advancedOptionsButton.Enabled = advancedOptionTextBox.Enabled = isAdvancedOptionSupported;

            if (isAdvancedOptionSupported)
            {
                advancedOptionTextBox.Text = advancedOptionTextBox.ToolTip = field.FromConverter?.GetDescription(Editor?.DataSourceDefinition?.FileDefinition.Culture);
                // The modal receives the field's current "from" converter, together with the file
                // culture, as a serialized AdvancedOption in the row's hidden field.
                var advancedOption = new AdvancedOption(ConverterType.From, field.FieldType, field.FromConverter, null,
                    Editor?.DataSourceDefinition?.FileDefinition.Culture);
                advancedOptionsObjectHiddenField.Value = FieldTypeKindConverter.SerializeConverter(advancedOption);

                AssignAdvancedOptionsModalScript(dataItem);
            }
        }

        protected override void ExtractSpecificItems(GridDataItem dataItem)
        {
            var sourceOrderTextBox = dataItem.FindControl<RadNumericTextBox>("SourceOrderTextBox");
            var advancedOptionsObjectHiddenField = dataItem.FindControl<HiddenField>("AdvancedOptionsObjectHiddenField");
            // An empty source order box keeps the field's index; its required validator reports the
            // box.
            Fields[dataItem.ItemIndex].SourceIndex = (int?)sourceOrderTextBox.Value ?? Fields[dataItem.ItemIndex].SourceIndex;
            // The converter comes back from the hidden field, which the modal or a type change may
            // have rewritten; a null deserialization result clears the converter.
            Fields[dataItem.ItemIndex].FromConverter = FieldTypeKindConverter.DeserializeConverter(advancedOptionsObjectHiddenField.Value)?.FromConverter;
        }

        protected void OnFieldTypeComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            var fieldTypeComboBox = sender as RadComboBox;
            var existentDataItem = fieldTypeComboBox?.NamingContainer as GridDataItem;
            if (existentDataItem != null)
            {
                // The posted value is parsed as a FieldTypeKind member name; a value that names no
                // member makes Enum.Parse throw.
                var fieldType = (FieldTypeKind)Enum.Parse(typeof(FieldTypeKind), e.Value);

                var advancedOptionTextBox = existentDataItem.FindControl<TextBox>("AdvancedOptionTextBox");
                var advancedOptionsButton = existentDataItem.FindControl<Button>("AdvancedOptionButton");
                var advancedOptionsObjectHiddenField = existentDataItem.FindControl<HiddenField>("AdvancedOptionsObjectHiddenField");
                advancedOptionTextBox.Text = string.Empty;
                advancedOptionsObjectHiddenField.Value = string.Empty;
                var isAdvancedOptionSupported = IsAdvancedOptionSupported(fieldType);

                advancedOptionsButton.Enabled = advancedOptionTextBox.Enabled = isAdvancedOptionSupported;
                // Changing the type discards the old converter and its serialized options, since
                // those were built for the previous type.
                Fields[existentDataItem.ItemIndex].FromConverter = null;

                if (isAdvancedOptionSupported)
                {
                    var advancedOption = new AdvancedOption(ConverterType.From, fieldType, null, null,
                        Editor.DataSourceDefinition.FileDefinition.Culture);
                    advancedOptionsObjectHiddenField.Value = FieldTypeKindConverter.SerializeConverter(advancedOption);

                    AssignAdvancedOptionsModalScript(existentDataItem);
                }

                existentDataItem.Focus();
            }
        }

        protected void OnCheckSpecialCharacterValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            var customValidator = (CustomValidator)source;
            // The error message is set only on failure, so whatever the validator already holds is
            // kept when the name is valid.
            var result = IsValidFieldName(args.Value);
            if (!result)
            {
                customValidator.ErrorMessage = DesignRs.ValFieldNameSpecialCharacters;
            }
            args.IsValid = result;
        }

        protected void OnUniqueFieldValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            var customValidator = (CustomValidator)source;
            // Reads the grid first, so the check covers values that are typed but not yet saved.
            ExtractEditedItems(FieldsGrid);
            // Names and source indexes are each required to be unique; names are grouped with the
            // default case-sensitive string equality.
            var resultFieldNames = !Fields.GroupBy(x => x.Name).Any(g => g.Count() > 1);
            var resultSourceOrder = !Fields.GroupBy(x => x.SourceIndex).Any(g => g.Count() > 1);
            if (!resultFieldNames) { customValidator.ErrorMessage = DesignRs.ValUniqueFieldName; }
            // When both checks fail, the source-order message wins because it is assigned last.
            if (!resultSourceOrder) { customValidator.ErrorMessage = DesignRs.ValUniqueSourceOrder; }
            args.IsValid = resultFieldNames && resultSourceOrder;
        }

        protected void OnFieldsGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            // The grid always binds to the working list, never to the stored definition.
            FieldsGrid.DataSource = Fields;
        }

        protected void OnAdvancedOptionsObjectValueChanged(object sender, EventArgs e)
        {
            var hiddenField = sender as HiddenField;
            var dataItem = hiddenField.NamingContainer;
            if (dataItem == null)
            {
                return;
            }

            var existentDataItem = dataItem as GridDataItem;
            if (existentDataItem == null)
            {
                return;
            }

            var advancedOptionsObjectHiddenField = existentDataItem.FindControl<HiddenField>("AdvancedOptionsObjectHiddenField");
            var advancedOptionTextBox = existentDataItem.FindControl<TextBox>("AdvancedOptionTextBox");
            var fieldTypeComboBox = existentDataItem.FindControl<RadComboBox>("FieldTypeComboBox");
            // Raised after the modal writes new options into the hidden field. The row's
            // description and the working field's converter are both refreshed from it.
            var advancedOption = FieldTypeKindConverter.DeserializeConverter(advancedOptionsObjectHiddenField.Value);
            advancedOptionTextBox.Text = advancedOptionTextBox.ToolTip = advancedOption.FromConverter?.GetDescription(Editor?.DataSourceDefinition?.FileDefinition.Culture);
            Fields[existentDataItem.ItemIndex].FromConverter = advancedOption.FromConverter;
        }

        protected void AddFieldButtonClick(object sender, EventArgs e)
        {
            AddField(FieldsGrid);
        }

        protected void UpButtonClick(object sender, EventArgs e)
        {
            // The offset is the number of positions the selected row moves: -1 moves it up, 1
            // moves it down.
            ReorderItem(FieldsGrid, -1);
        }

        protected void DownButtonClick(object sender, EventArgs e)
        {
            ReorderItem(FieldsGrid, 1);
        }

        protected void DeleteButtonClick(object sender, EventArgs e)
        {
            DeleteItem(FieldsGrid);
        }

        #endregion
    }
}
