/*
 * Edits the field list of a CSV file written by a file-writer activity, shown as a grid where each
 * row holds a field's name, type, value expression, optional converter and, for fixed-width files,
 * a width. Rows are bound from the working Fields list. Handlers that read that list, such as the
 * uniqueness validator and the source-query change, first copy posted row values back into it with
 * ExtractEditedFields. The source query is kept in the shared FileWriterActivityEditor and feeds
 * every row's value dialog. UpdateActivityDefinition writes the fields, with SourceIndex
 * renumbered in grid order, to the shared editor state when the activity is read-only, or to the
 * activity when it is editable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Files;
using SelleZo.Sequence.Files.Data.Activities;
using SelleZo.Sequence.Files.Data.Csv;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Activities.Csv
{
    public class CsvFileWriterFieldsEditor : FileWriterFieldEditorBase<CsvFileDefinition, CsvFieldDefinition>, IWorkflowElementDesignerView<SelleZo.Sequence.Activity>, IFileWriterPropertiesEditor
    {
        protected Label SourceQueryLabel;
        protected TextBox SourceQueryTextBox;
        protected Button SourceQueryButton;
        protected RadGrid FieldsGrid;
        protected CustomValidator UniqueFieldValidator;
        protected Button UpButton;
        protected Button DownButton;
        protected Button DeleteButton;
        protected RadButton AddFieldButton;

        /// <summary>
        /// Returns a new list built from the definition's fields, so changes to this list's order
        /// or membership leave the definition's collection alone until SetDefinitionFields refills
        /// it.
        /// </summary>
        protected override List<CsvFieldDefinition> GetFields()
        {
            return FileDefinition.Fields.ToList();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Refreshed from the shared editor on every render, so the box shows the query stored
            // by OnSourceQueryTextBoxTextChanged.
            SourceQueryTextBox.Text = FileWriterActivityEditor.SourceQuery;

            InitializeGrid(FieldsGrid);
            InitializeDataSource(FieldsGrid, true);

            // Splitter buttons
            AddFieldButton.Text = DesignRs.AddField;
            DeleteButton.ToolTip = DesignRs.DeleteField;
            UpButton.ToolTip = DesignRs.MoveFieldUp;
            DownButton.ToolTip = DesignRs.MoveFieldDown;
            // Moving and deleting need a row to act on, so these buttons are disabled when the
            // grid is empty, while Add stays available.
            UpButton.Enabled = DownButton.Enabled = DeleteButton.Enabled = FieldsGrid.Items.Count > 0;

            // Set up modal dialog
            var options = new WorkflowExpressionWizardOptions(this, (Workflow)Activity.Parent, Activity)
            {
                PageTitle = "Source Query",
                ClientValueControl = SourceQueryTextBox.ClientID,
                ExpressionFormat = SqExpressionFormat.Object,
                CancelPostBack = false,
                AllowComplexTypeSelection = true
            };
            // The source query dialog writes its result into SourceQueryTextBox on the client and
            // leaves postback enabled, and complex object types may be chosen as the query.
            SourceQueryButton.OnClientClick = UIExtensions.GetShowModalDialogReference(ScriptManager.GetCurrent(Page), options);

            // The script include uses a fixed key, so the page adds it only once even when several
            // renders register it.
            Page.ClientScript.RegisterClientScriptInclude("fileDataSourceFieldsEditorjs", UrlUtility.GetFingerprint("~/Web/UI/Resources/JavaScript/Wizards/FileDataSourceFieldsEditor.js"));
            DesignUtils.RegisterStyleSheet(Page, "fileDataSourceFieldsEditorcss", "~/Web/UI/Resources/Styles/Wizards/FileDataSourceFieldsEditor.css");
        }

        protected override void InitializeSpecificGrid()
        {
            // The width column applies only to fixed-width files, and there the name column
            // narrows from 170 to 140 pixels to make room for it.
            FieldsGrid.MasterTableView.GetColumn("FieldWidthColumn").HeaderText = DesignRs.FieldWidth;

            // Set visibility of fixed width column
            FieldsGrid.MasterTableView.GetColumn("FieldWidthColumn").Visible =
                FileDefinition.FieldType == CsvFieldType.FixedWidth;

            // Set available width for field name depending on the type of file
            FieldsGrid.MasterTableView.GetColumn("NameColumn").HeaderStyle.Width = FileDefinition.FieldType == CsvFieldType.FixedWidth
                                                                                       ? Unit.Pixel(140)
                                                                                       : Unit.Pixel(170);
        }

        protected void OnFieldsGridItemDataBound(object sender, GridItemEventArgs e)
        {
            var item = e.Item as GridDataItem;
            // Header, footer and other non-data rows carry no field to show.
            if (item == null) return;

            var field = (CsvFieldDefinition)e.Item.DataItem;
            if (field == null) return;

            // Trigger base method
            base.OnFieldsGridItemDataBound(item, field);

            // Find controls
            var valueTextBox = item.FindControl<TextBox>("ValueTextBox");
            var advancedOptionTextBox = item.FindControl<TextBox>("AdvancedOptionTextBox");
            var advancedOptionHiddenField = item.FindControl<HiddenField>("AdvancedOptionsObjectHiddenField");
            var advancedOptionButton = item.FindControl<Button>("AdvancedOptionButton");
            var fieldWidthTextBox = item.FindControl<RadNumericTextBox>("FieldWidthTextBox");

            var hasAdvancedOption = IsAdvancedOptionSupported(field.FieldType);
            // Converter editing is offered only for field types that support it, and the
            // description box shrinks from 160 to 100 pixels when the width column takes space.
            advancedOptionButton.Enabled = advancedOptionTextBox.Enabled = hasAdvancedOption;
            advancedOptionTextBox.Width = FileDefinition.FieldType == CsvFieldType.FixedWidth
                                              ? Unit.Pixel(100)
                                              : Unit.Pixel(160);

            // Set values on field
            fieldWidthTextBox.Text = field.FieldWidth?.ToString();
            // Focusing the width or value box selects this row through the SelectItemOnFocus
            // format and the row index.
            fieldWidthTextBox.ClientEvents.OnFocus = string.Format(SelectItemOnFocus, item.ItemIndex);
            // The value dialog is built from the current source query text, which is why a query
            // change rebinds the grid.
            AssignValueModalScript(item, SourceQueryTextBox.Text);

            valueTextBox.Attributes["onfocus"] = string.Format(SelectItemOnFocus, item.ItemIndex);
            valueTextBox.Text = valueTextBox.ToolTip = field.Value;

            // Unsupported types get no converter description, serialized option or dialog script.
            if (!hasAdvancedOption) return;

            advancedOptionTextBox.Text = advancedOptionTextBox.ToolTip = field.ToConverter?.GetDescription(FileDefinition.Culture);
            var advancedOption = new AdvancedOption(ConverterType.To, field.FieldType, null, field.ToConverter, FileDefinition.Culture);
            // The hidden field carries the serialized To-direction option, built from the field
            // type, its current ToConverter and the file culture, which the dialog edits and
            // ExtractSpecificItems reads back.
            advancedOptionHiddenField.Value = FieldTypeKindConverter.SerializeConverter(advancedOption);
            AssignAdvancedOptionsModalScript(item);
        }

        protected override void ExtractSpecificItems(GridDataItem dataItem)
        {
            var advancedOptionHiddenField = dataItem.FindControl<HiddenField>("AdvancedOptionsObjectHiddenField");
            // The row's converter is always taken from the hidden field, so dialog edits made on
            // the client are kept; a null deserialization result leaves ToConverter null.
            Fields[dataItem.ItemIndex].ToConverter = FieldTypeKindConverter.DeserializeConverter(advancedOptionHiddenField.Value)?.ToConverter;

            var fieldWidthTextBox = dataItem.FindControl<RadNumericTextBox>("FieldWidthTextBox");
            // Widths are kept only for fixed-width files: blank text gives null and other text
            // goes through int.Parse, so "12" gives 12. Delimited files always drop any width.
            if (FileDefinition.FieldType == CsvFieldType.FixedWidth)
            {
                Fields[dataItem.ItemIndex].FieldWidth = string.IsNullOrWhiteSpace(fieldWidthTextBox.Text)
                                                            ? (int?) null
                                                            : int.Parse(fieldWidthTextBox.Text);
            }
            else
            {
                Fields[dataItem.ItemIndex].FieldWidth = null;
            }

            var valueTextBox = dataItem.FindControl<TextBox>("ValueTextBox");
            Fields[dataItem.ItemIndex].Value = valueTextBox.Text;
        }

        protected void OnFieldTypeComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            var combo = sender as RadComboBox;
            var item = combo?.NamingContainer as GridDataItem;
            if (item != null)
            {
                // The combo's value is parsed as a FieldTypeKind member name.
                var selected = (FieldTypeKind) Enum.Parse(typeof (FieldTypeKind), e.Value);
                var advancedOptionTextBox = item.FindControl<TextBox>("AdvancedOptionTextBox");
                var advancedOptionButton = item.FindControl<Button>("AdvancedOptionButton");
                var advancedOptionHiddenField = item.FindControl<HiddenField>("AdvancedOptionsObjectHiddenField");
                // A converter belongs to one field type, so switching types clears the
                // description, the serialized option and the field's ToConverter.
                advancedOptionTextBox.Text = string.Empty;
                advancedOptionHiddenField.Value = string.Empty;

                var hasAdvancedOption = IsAdvancedOptionSupported(selected);
                advancedOptionButton.Enabled = advancedOptionTextBox.Enabled = hasAdvancedOption;
                Fields[item.ItemIndex].ToConverter = null;

                if (hasAdvancedOption)
                {
                    // Assign script for opening dialog for advanced option after value changed
                    var advancedOption = new AdvancedOption(ConverterType.To, selected, null, null, FileDefinition.Culture);
                    // A fresh option with no converter is serialized so the dialog opens for the
                    // new type.
                    advancedOptionHiddenField.Value = FieldTypeKindConverter.SerializeConverter(advancedOption);
                    AssignAdvancedOptionsModalScript(item);
                }

                // Focus on the item
                item.Focus();
            }
        }

        protected void OnCheckSpecialCharacterValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            var validator = (CustomValidator)source;
            // Names rejected by the base IsValidFieldName get the special-characters message.
            var valid = IsValidFieldName(args.Value);
            if (!valid)
            {
                validator.ErrorMessage = DesignRs.ValFieldNameSpecialCharacters;
            }

            args.IsValid = valid;
        }

        protected void OnUniqueFieldValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            var validator = (CustomValidator)source;

            // Posted names are copied into Fields first, so the check sees the user's current
            // edits rather than the last bound values.
            ExtractEditedFields(FieldsGrid);
            // Grouping uses default string equality, which is case-sensitive: "Id", "Name", "Id"
            // fails, while "Id" and "ID" pass.
            var valid = !Fields.GroupBy(x => x.Name)
                               .Any(g => g.Count() > 1);

            if (!valid)
            {
                validator.ErrorMessage = DesignRs.ValUniqueFieldName;
            }

            args.IsValid = valid;
        }

        protected void OnFieldsGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            // The grid always binds the working Fields list, not the definition's collection.
            FieldsGrid.DataSource = Fields;
        }

        protected void OnAdvancedOptionsObjectValueChanged(object sender, EventArgs e)
        {
            // Get hidden field
            var hiddenField = (sender as HiddenField);

            // Get item
            var control = hiddenField.NamingContainer;
            // The hidden field must sit inside a grid data row, because that row's index picks the
            // field to update.
            if (control == null) return;

            // Get hidden field
            var dataItem = control as GridDataItem;
            if (dataItem == null) return;
            var advancedOptionHiddenField = dataItem.FindControl<HiddenField>("AdvancedOptionsObjectHiddenField");

            // Get text field
            var advancedOptionsText = dataItem.FindControl<TextBox>("AdvancedOptionTextBox");

            // Get combo box
            var fieldTypeComboBox = dataItem.FindControl<RadComboBox>("FieldTypeComboBox");

            // Set value on text field
            var advancedOption = FieldTypeKindConverter.DeserializeConverter(advancedOptionHiddenField.Value);
            // Shows the description of the converter the dialog wrote, in the file culture, then
            // stores that converter on the row's field.
            advancedOptionsText.Text = advancedOptionsText.ToolTip = advancedOption.ToConverter?.GetDescription(FileDefinition.Culture);

            // Set value on field
            Fields[dataItem.ItemIndex].ToConverter = advancedOption.ToConverter;
        }

        protected void AddFieldButtonClick(object sender, EventArgs e)
        {
            AddField(FieldsGrid);
        }

        protected void UpButtonClick(object sender, EventArgs e)
        {
            // Passes -1 to the base ReorderField; DownButtonClick passes 1.
            ReorderField(FieldsGrid, -1);
        }

        protected void DownButtonClick(object sender, EventArgs e)
        {
            ReorderField(FieldsGrid, 1);
        }

        protected void DeleteButtonClick(object sender, EventArgs e)
        {
            DeleteField(FieldsGrid);
        }

        public void UpdateActivityDefinition(SelleZo.Sequence.Activity workflowElement)
        {
            var activity = workflowElement as FileWriterActivity;

            // Posted grid values are folded into Fields before either branch writes them out.
            UpdateFields(FieldsGrid);

            // A read-only activity is not changed. The query, assignments and fields go to the
            // shared editor state instead, and the box is reset to the stored query.
            if (workflowElement.IsReadOnly)
            {
                SourceQueryTextBox.Text = FileWriterActivityEditor.SourceQuery;
                SetQueryFieldAssignments(this.FileWriterActivityEditor.QueryFieldAssignments);
                SetDefinitionFields(this.FileWriterActivityEditor.FileDataSourceDefinition);
            }
            else
            {
                // Normal save
                SaveTo(workflowElement);

                // After SaveTo, the shared file definition and file name are assigned to the
                // activity, so SetDefinitionFields below fills the definition the activity now
                // holds; the stored query is cast to SqExpression.
                activity.FileDataSourceDefinition.FileDefinition = FileWriterActivityEditor.FileDataSourceDefinition.FileDefinition;
                activity.FileDataSourceDefinition.FileName = FileWriterActivityEditor.FileDataSourceDefinition.FileName;
                activity.SourceQuery = (SqExpression)FileWriterActivityEditor.SourceQuery;
                SetQueryFieldAssignments(activity.QueryFieldAssignments);
                SetDefinitionFields(activity.FileDataSourceDefinition);
            }
        }

        protected void OnSourceQueryTextBoxTextChanged(object sender, EventArgs e)
        {
            // Stores the new query in the shared editor and captures row edits before the rebind
            // replaces the rows. The rebind regenerates each row's value dialog from the new
            // query.
            this.FileWriterActivityEditor.SourceQuery = ((TextBox) sender).Text;
            ExtractEditedFields(FieldsGrid);
            FieldsGrid.Rebind();
            Initialized = false;
        }

        private void SetDefinitionFields(FileDataSourceDefinition fileDataSourceDefinition)
        {
            // Clears and refills the CSV definition's fields in grid order, setting each
            // SourceIndex to its position: A, B, C get 0, 1, 2, and after C moves up they become A
            // 0, C 1, B 2.
            var definition = fileDataSourceDefinition.FileDefinition as CsvFileDefinition;
            definition.Fields.Clear();

            for (int i = 0; i < Fields.Count; i++)
            {
                Fields[i].SourceIndex = i;
                definition.Fields.Add(Fields[i]);
            }
        }
    }
}
