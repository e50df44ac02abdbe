/*
 * Provides the shared server-side logic for a designer grid that edits the fields of a file data
 * source and turns them into properties of an entity model. The field list lives in ViewState
 * under "DefinitionFields", is seeded once from the subclass's GetFields, and is changed in place
 * by the add, delete and reorder operations. Each of those operations first copies the values
 * typed into the grid rows back into that list, then changes the list, puts every row into edit
 * mode, rebinds and selects a row. UpdateDataModel replaces every property of the query's element
 * entity with one property per field, renaming fields whose names fail validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Extensions;
using SelleZo.Sequence.Files.Transfer.Design;
using SelleZo.Sequence;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data
{
    /// <summary>
    /// Subclasses fix the concrete file and field definition types; the field type needs a
    /// parameterless constructor because new rows are created with new TFieldDefinition().
    /// </summary>
    public abstract class FileDataSourceFieldEditorBase<TFileDefinition, TFieldDefinition> : ComponentDesignerView<EntityDataModel>, IFileDataSourcePropertiesEditor
        where TFileDefinition : FileDefinition
        where TFieldDefinition : FieldDefinition, new()
    {
        /// <summary>
        /// Client focus handler template for a row's editors: the doubled braces are literal braces
        /// under string.Format and {0} receives the row's item index, so row 2 yields a handler
        /// calling selectItem("2").
        /// </summary>
        internal const string SelectItemOnFocus = "function (sender, args) {{ return selectItem(\"{0}\"); }}";
        /// <summary>
        /// Prefix of generated default names such as Field1, and the prefix, matched
        /// case-insensitively, that SetDefaultItemText scans for the highest number in use.
        /// </summary>
        private static readonly string FieldItemPrefix = "Field";

        protected List<TFieldDefinition> Fields
        {
            get
            {
                // Kept in ViewState so the list survives postbacks; the grid operations below
                // mutate this same instance, and GetFields runs only while no list is stored yet.
                var fields = ViewState.Get<List<TFieldDefinition>>("DefinitionFields");

                if (fields == null)
                {
                    fields = GetFields();
                    ViewState.Set("DefinitionFields", fields);
                }

                return fields;
            }
        }

        protected DesigntimeEntityModelFactory EntityModelFactory
        {
            get
            {
                // Casts the hosting page, so a page that does not implement IDataModel makes this
                // throw InvalidCastException.
                return ((IDataModel)Page).EntityModelFactory;
            }
        }

        internal IFileDataSourceEditor Editor
        {
            get
            {
                // Direct cast: a page that does not implement IFileDataSourceEditor makes this
                // throw rather than return null.
                return (IFileDataSourceEditor)Page;
            }
        }

        /// <summary>
        /// The file definition of the data source being edited, when it is of this editor's kind.
        /// </summary>
        protected TFileDefinition FileDefinition
        {
            get
            {
                // Yields null when there is no data source, or when its file definition is not a
                // TFileDefinition, because of the as-cast.
                var dataSource = Editor != null ? Editor.DataSourceDefinition : null;
                return dataSource != null ? dataSource.FileDefinition as TFileDefinition : null;
            }
        }

        /// <summary>
        /// Hooks for subclasses: GetFields seeds the list on first access, SetDefaultSourceOrder
        /// initializes a new field, InitializeSpecificGrid runs after the common headers are set,
        /// and ExtractSpecificItems reads extra row controls after the common ones.
        /// </summary>
        protected abstract void SetDefaultSourceOrder(TFieldDefinition fieldDefinition);
        protected abstract List<TFieldDefinition> GetFields();
        protected abstract void InitializeSpecificGrid();
        protected abstract void ExtractSpecificItems(GridDataItem dataItem);

        public virtual void UpdateDataModel()
        {
            // Finds the entity that is the element type of the editor's query; its properties are
            // rebuilt wholesale from Fields.
            var entityModelBuilder = EntityModelFactory.Builder;
            var queryBuilder = entityModelBuilder.Container.GetQuery(Editor.QueryName);
            var dataSourceEntityBuilder = entityModelBuilder.Container.GetEntity(queryBuilder.ElementType);

            // Removes properties from the front by name until none remain, instead of enumerating
            // the collection that RemoveProperty changes.
            while (dataSourceEntityBuilder.Properties.Count > 0)
            {
                var v = dataSourceEntityBuilder.Properties[0];

                dataSourceEntityBuilder.RemoveProperty(v.Name);
            }

            foreach (TFieldDefinition field in Fields)
            {
                // Only names made of letters, digits, underscores or '|' become properties as they
                // are; an invalid field is renamed to the next default name and then added under
                // that name.
                if (IsValidFieldName(field.Name))
                {
                    var property = dataSourceEntityBuilder.DefineProperty(field.Name);

                    property.Nullable = field.IsNullable;
                    property.TypeKind = FieldTypeKindConverter.GetTypeKind(field.FieldType);
                }
                else
                {
                    // The default name is written into the field itself, so the rename also
                    // persists in ViewState; since SetDefaultItemText reads the live list, two
                    // invalid fields get consecutive names, e.g. Field4 then Field5 when Field3 is
                    // the highest.
                    field.Name = SetDefaultItemText();

                    var property = dataSourceEntityBuilder.DefineProperty(field.Name);

                    property.Nullable = field.IsNullable;
                    property.TypeKind = FieldTypeKindConverter.GetTypeKind(field.FieldType);
                }
            }
        }

        /// <summary>
        /// Writes nothing to the component; in this class the entity model is changed by
        /// UpdateDataModel.
        /// </summary>
        public override void SaveTo(EntityDataModel component)
        {
        }

        internal void AddItem(RadGrid grid, TFieldDefinition fieldDefinition, int insertIndex)
        {
            // Rows are read back first so values typed since the last bind are kept when the grid
            // rebinds from Fields.
            ExtractEditedItems(grid);

            // A new field always gets the next default name, replacing any name it arrived with.
            fieldDefinition.Name = SetDefaultItemText();
            SetDefaultSourceOrder(fieldDefinition);

            // insertIndex must lie between 0 and Fields.Count, or List.Insert throws.
            Fields.Insert(insertIndex, fieldDefinition);
            SetEditIndexes(grid);
            grid.Rebind();

            // Adds the inserted row to the grid's selection after the rebind.
            grid.SelectedIndexes.Add(insertIndex);
        }

        internal void ExtractEditedItems(RadGrid grid)
        {
            // Relies on each row's ItemIndex matching its position in Fields, which holds while
            // the grid is bound to that list in order.
            foreach (GridItem item in grid.MasterTableView.Items)
            {
                var dataItem = item as GridDataItem;

                if (dataItem != null)
                {
                    var nameTextBox = dataItem.FindControl<RadTextBox>("NameTextBox");
                    var isNullableCheckBox = dataItem.FindControl<RadCheckBox>("IsNullableCheckBox");
                    var fieldTypeComboBox = dataItem.FindControl<RadComboBox>("FieldTypeComboBox");
                    // The combo's values are the integer enum values bound in
                    // OnFieldsGridItemDataBound, which Enum.Parse accepts; an empty selection
                    // makes Parse throw.
                    var fieldType = (FieldTypeKind)Enum.Parse(typeof(FieldTypeKind), fieldTypeComboBox.SelectedValue);

                    // A blank name gets the next default name; because SetDefaultItemText reads
                    // Fields live, two blank rows become e.g. Field1 and Field2 in turn.
                    Fields[dataItem.ItemIndex].Name = string.IsNullOrWhiteSpace(nameTextBox.Text)
                        ? SetDefaultItemText()
                        : nameTextBox.Text;
                    // An unset (null) checkbox state is stored as not nullable.
                    Fields[dataItem.ItemIndex].IsNullable = isNullableCheckBox.Checked ?? false;
                    Fields[dataItem.ItemIndex].FieldType = fieldType;

                    // Subclass-specific columns are read after the common ones for the same row.
                    ExtractSpecificItems(dataItem);
                }
            }
        }

        internal void DeleteItem(RadGrid grid)
        {
            // Does nothing without a selection; only the first selected row is deleted.
            if (grid.SelectedIndexes.Count > 0)
            {
                var selectedItems = grid.MasterTableView.GetSelectedItems();

                // Extraction happens before removal, while the grid rows still line up with
                // Fields.
                ExtractEditedItems(grid);
                Fields.RemoveAt(selectedItems[0].ItemIndex);

                grid.Rebind();

                // Deleting the only field leaves the list empty and nothing selected.
                if (Fields.Count == 0)
                {
                    grid.SelectedIndexes.Clear();
                }
                else
                {
                    // If the deleted row was last, the previous row is selected; otherwise the
                    // same index, which now holds the following row. With three fields, deleting
                    // index 2 selects 1 and deleting index 0 selects 0.
                    if (selectedItems[0].ItemIndex == Fields.Count)
                    {
                        grid.SelectedIndexes.Clear();
                        grid.SelectedIndexes.Add(selectedItems[0].ItemIndex - 1);
                    }
                    else
                    {
                        if (Fields.Count - 1 >= selectedItems[0].ItemIndex)
                        {
                            grid.SelectedIndexes.Clear();
                            grid.SelectedIndexes.Add(selectedItems[0].ItemIndex);
                        }
                        else
                        {
                            if (Fields.Count > 0)
                            {
                                grid.SelectedIndexes.Add(0);
                            }
                        }
                    }
                }
            }
        }

        internal void ReorderItem(RadGrid grid, int direction)
        {
            var selectedItems = grid.MasterTableView.GetSelectedItems();

            if (selectedItems.Length != 0)
            {
                int itemIndex = selectedItems[0].ItemIndex;
                // Direction 1 moves the row down and any other value moves it up; a move is
                // refused at the matching end, so row 0 cannot move up and the last row cannot
                // move down.
                bool canTransfer = direction == 1
                    ? selectedItems[0].ItemIndex < Fields.Count - 1
                    : selectedItems[0].ItemIndex > 0;

                if (Fields.Count > 0 & canTransfer)
                {
                    ExtractEditedItems(grid);

                    TFieldDefinition movedField = Fields[itemIndex];

                    if (direction == 1)
                    {
                        // Remove then Insert at the neighbouring index swaps the row with its
                        // neighbour: moving index 2 of five up reinserts it at 1 and shifts the
                        // former field at 1 to 2.
                        Fields.Remove(movedField);
                        Fields.Insert(itemIndex + 1, movedField);
                    }
                    else
                    {
                        Fields.Remove(movedField);
                        Fields.Insert(itemIndex - 1, movedField);
                    }

                    SetEditIndexes(grid);
                    grid.Rebind();
                    // The moved row's new position is selected after the rebind.
                    grid.SelectedIndexes.Add(direction == 1 ? itemIndex + 1 : itemIndex - 1);
                }

                // Written whenever a row is selected, even when the move was refused at either
                // end.
                grid.Attributes.Add("data-movedItemDirection", direction.ToString());
            }
        }

        internal void AddField(RadGrid grid)
        {
            // With no selection the new field goes after the last grid row; otherwise right after
            // the first selected row, e.g. selected row 1 gives insert index 2.
            int itemInsertIndex = grid.Items.Count;

            if (grid.SelectedIndexes.Count > 0)
            {
                var selectedItems = grid.MasterTableView.GetSelectedItems();

                itemInsertIndex = selectedItems[0].ItemIndex + 1;
            }

            var newField = new TFieldDefinition();

            AddItem(grid, newField, itemInsertIndex);
        }

        internal void OnFieldsGridItemDataBound(GridDataItem dataItem, TFieldDefinition field)
        {
            int itemIndex = dataItem.ItemIndex;
            RadTextBox nameTextBox = dataItem.FindControl<RadTextBox>("NameTextBox");
            RadNumericTextBox sourceOrderTextBox = dataItem.FindControl<RadNumericTextBox>("SourceOrderTextBox");
            RadCheckBox isNullableCheckBox = dataItem.FindControl<RadCheckBox>("IsNullableCheckBox");
            RadComboBox fieldTypeComboBox = dataItem.FindControl<RadComboBox>("FieldTypeComboBox");
            RequiredFieldValidator nameValidator = dataItem.FindControl<RequiredFieldValidator>("NameValidator");
            RequiredFieldValidator sourceOrderValidator = dataItem.FindControl<RequiredFieldValidator>("SourceOrderRequiredFieldValidator");
            RequiredFieldValidator fieldTypeValidator = dataItem.FindControl<RequiredFieldValidator>("FieldTypeValidator");
            RequiredFieldValidator fieldWidthValidator = dataItem.FindControl<RequiredFieldValidator>("FieldWidthValidator");

            // Rows lacking any of the four core editors are left untouched; the width validator
            // gets a message only when the row has one.
            if (nameTextBox != null && sourceOrderTextBox != null && isNullableCheckBox != null && fieldTypeComboBox != null)
            {
                // Lists every FieldTypeKind with the enum value as text and its integer as value;
                // ExtractEditedItems and AssignAdvancedOptionsModalScript parse that integer back.
                fieldTypeComboBox.DataSource = Enum.GetValues(typeof(FieldTypeKind)).Cast<FieldTypeKind>().Select(kind => new { Text = kind, Value = (int)kind });
                fieldTypeComboBox.DataTextField = "Text";
                fieldTypeComboBox.DataValueField = "Value";
                fieldTypeComboBox.DataBind();

                // All three editors share one focus handler that selects this row on the client.
                nameTextBox.ClientEvents.OnFocus = sourceOrderTextBox.ClientEvents.OnFocus = fieldTypeComboBox.OnClientFocus = string.Format(SelectItemOnFocus, itemIndex);

                nameTextBox.Text = field.Name;
                isNullableCheckBox.Checked = field.IsNullable;
                fieldTypeComboBox.SelectedValue = ((int)field.FieldType).ToString();

                // Each message names the field, or "Row n" with the zero-based item index when the
                // name is blank, e.g. "Row 0" for a blank first row.
                nameValidator.ErrorMessage = string.IsNullOrWhiteSpace(nameTextBox.Text) ?
                    string.Format(DesignRs.ValFieldNameRequired, string.Format("Row {0}", dataItem.ItemIndex)) :
                    string.Format(DesignRs.ValFieldNameRequired, nameTextBox.Text);

                sourceOrderValidator.ErrorMessage = string.IsNullOrWhiteSpace(nameTextBox.Text) ?
                    string.Format(DesignRs.ValSourceOrderRequired, string.Format("Row {0}", dataItem.ItemIndex)) :
                    string.Format(DesignRs.ValSourceOrderRequired, nameTextBox.Text);

                fieldTypeValidator.ErrorMessage = string.IsNullOrWhiteSpace(nameTextBox.Text) ?
                    string.Format(DesignRs.ValFieldTypeRequired, string.Format("Row {0}", dataItem.ItemIndex)) :
                    string.Format(DesignRs.ValFieldTypeRequired, nameTextBox.Text);

                if (fieldWidthValidator != null)
                {
                    fieldWidthValidator.ErrorMessage = string.IsNullOrWhiteSpace(nameTextBox.Text) ?
                        string.Format(DesignRs.ValFieldWidthRequired, string.Format("Row {0}", dataItem.ItemIndex)) :
                        string.Format(DesignRs.ValFieldWidthRequired, nameTextBox.Text);
                }
            }
        }

        internal void AssignAdvancedOptionsModalScript(GridDataItem gridItem)
        {
            TextBox advancedOptionsTextBox = gridItem.FindControl<TextBox>("AdvancedOptionTextBox");
            Button advancedOptionsButton = gridItem.FindControl<Button>("AdvancedOptionButton");
            HiddenField advancedOptionsHiddenField = gridItem.FindControl<HiddenField>("AdvancedOptionsObjectHiddenField");
            RadComboBox fieldTypeComboBox = gridItem.FindControl<RadComboBox>("FieldTypeComboBox");

            if (advancedOptionsTextBox != null && advancedOptionsButton != null && fieldTypeComboBox != null)
            {
                // The dialog title carries the selected field type's name after a dash, and only
                // the base title when no type is selected.
                var options = new AdvancedOptionsWizardOptions(this);

                if (string.IsNullOrWhiteSpace(fieldTypeComboBox.SelectedValue))
                {
                    options.PageTitle = options.WizardTitle = string.Format("{0}", DesignRs.AdvancedOptionsPageTitle);
                }
                else
                {
                    options.PageTitle = options.WizardTitle = string.Format("{0} - {1}", DesignRs.AdvancedOptionsPageTitle, (FieldTypeKind)Enum.Parse(typeof(FieldTypeKind), fieldTypeComboBox.SelectedValue));
                }

                // Opening the dialog does not post back; the client callback stores any returned
                // value in the hidden field and posts back with that field as event target, so the
                // server receives the chosen options through it.
                options.CancelPostBack = true;
                options.ClientValueControl = advancedOptionsHiddenField.ClientID;
                options.ClientCallback =
                    @"
                        function(value)
                        {
                            if (value != undefined)
                            {
                                var hiddenField = document.getElementById('" + advancedOptionsHiddenField.ClientID + @"');
                                hiddenField.value = value;
                                __doPostBack('" + advancedOptionsHiddenField.ClientID + @"','');
                            }
                        }";

                // The button's client click opens the modal through the page's ScriptManager.
                advancedOptionsButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(options);
            }
        }

        internal bool IsAdvancedOptionSupported(FieldTypeKind fieldType)
        {
            switch (fieldType)
            {
                case FieldTypeKind.Char:
                case FieldTypeKind.Decimal:
                case FieldTypeKind.String:
                case FieldTypeKind.DateTime:
                    return true;
            }

            return false;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Registers this instance with the hosting page editor on every load, after the base
            // load has run.
            Editor.RegisterFileDataSourcePropertiesEditor(this);
        }

        protected void InitializeGrid(RadGrid grid)
        {
            grid.MasterTableView.GetColumn("NameColumn").HeaderText = DesignRs.Name;
            grid.MasterTableView.GetColumn("SourceOrderColumn").HeaderText = DesignRs.SourceOrder;
            grid.MasterTableView.GetColumn("IsNullableColumn").HeaderText = DesignRs.IsNullable;
            grid.MasterTableView.GetColumn("FieldTypeColumn").HeaderText = DesignRs.FieldType;
            grid.MasterTableView.GetColumn("AdvancedOptionsColumn").HeaderText = DesignRs.AdvancedOptions;

            InitializeSpecificGrid();
        }

        protected void InitializeDataSource(RadGrid grid, bool bindData)
        {
            // Runs once, guarded by the Initialized flag; later postbacks keep the grid's own
            // state.
            if (!Initialized)
            {
                grid.DataSource = Fields;

                if (bindData)
                {
                    grid.DataBind();
                }

                // An empty definition still shows one row: with no names in use, the added field
                // is named Field1, placed at index 0 and selected.
                if (Fields.Count == 0)
                {
                    var newField = new TFieldDefinition();
                    AddItem(grid, newField, 0);
                }

                Initialized = true;
            }
        }

        protected bool IsValidFieldName(string propertyName)
        {
            // Names with spaces, dots or hyphens fail, e.g. "First Name" or "a-b"; an empty name
            // fails because + needs at least one character.
            var validationRegex = new Regex("^[\\d|\\w]+$");

            if (!validationRegex.IsMatch(propertyName))
            {
                return false;
            }

            return true;
        }

        private string SetDefaultItemText()
        {
            // Takes the highest number after the prefix among names starting with it, ignoring
            // case, and adds one: Field1, field3 and FieldX give 1, 3 and 0, so the result is
            // Field4; with no such names the result is Field1.
            int maxItemIndex = 0;
            var defaultCaptionedItems = Fields.Where(i => !string.IsNullOrEmpty(i.Name) && i.Name.StartsWith(FieldItemPrefix, StringComparison.OrdinalIgnoreCase));

            if (defaultCaptionedItems != null && defaultCaptionedItems.Count() > 0)
            {
                maxItemIndex = defaultCaptionedItems.Max(GetFieldItemNumber);
            }

            string result = FieldItemPrefix + (maxItemIndex + 1).ToString();
            return result;
        }

        private static int GetFieldItemNumber(FieldDefinition item)
        {
            // The text after the prefix is parsed as an int; a non-numeric suffix, such as "Name"
            // in "FieldName", or an empty one counts as 0.
            var itemNumber = item.Name.Substring(FieldItemPrefix.Length);
            int result;

            if (!int.TryParse(itemNumber, out result))
            {
                return 0;
            }

            return result;
        }

        private void SetEditIndexes(RadGrid grid)
        {
            // Every row is put into edit mode so each row shows the editing controls that
            // ExtractEditedItems reads.
            grid.EditIndexes.Clear();

            for (int i = 0; i < Fields.Count; i++)
            {
                grid.EditIndexes.Add(i);
            }
        }
    }
}
