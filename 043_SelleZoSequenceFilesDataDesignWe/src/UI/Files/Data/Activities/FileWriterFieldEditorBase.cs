/*
 * Base for the grid editors that list a file writer's output fields, typed by the file and field
 * definition kinds a subclass handles. The field list lives in ViewState, is filled once from the
 * subclass's GetFields, and every grid row is kept in edit mode. Before any add, delete or move,
 * ExtractEditedFields copies each row's name, type and subclass values back into that list by row
 * index; the list is then changed and the grid rebound, so unsaved edits survive. Helpers wire
 * per-row client scripts and modal wizards, and SetQueryFieldAssignments turns the final list into
 * name and value assignments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Files.Data.Activities;
using SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Controls;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Activities
{
	public abstract class FileWriterFieldEditorBase<TFileDefinition,TFieldDefinition> : FileWriterActivityDesignerView
		where TFileDefinition : FileDefinition
		where TFieldDefinition : FieldDefinition, new()
	{
		/// <summary>
		/// The file definition of the activity being edited, when it is of this editor's kind.
		/// </summary>
		protected TFileDefinition FileDefinition
		{
			// Null when the shared definition is of another kind, which makes UpdateFields do
			// nothing.
			get { return FileWriterActivityEditor.FileDataSourceDefinition.FileDefinition as TFileDefinition; }
		}

		private static readonly string FieldItemPrefix = "Field";

		internal const string SelectItemOnFocus = "function (sender, args) {{ return selectItem(\"{0}\"); }}";

		protected abstract List<TFieldDefinition> GetFields();
		protected abstract void InitializeSpecificGrid();
		protected abstract void ExtractSpecificItems(GridDataItem dataItem);

		private bool ShouldReinitialize
		{
			get
			{
				// False unless the naming container is a FileWriterFieldsEditor whose flag is set.
				var parent = NamingContainer as FileWriterFieldsEditor;
				return parent != null && parent.ShouldReinitialize;
			}
		}

		protected List<TFieldDefinition> Fields
		{
			get
			{
				// The first read calls GetFields and stores the list in ViewState under
				// DefinitionFields; later reads, including on postback, use that stored list
				// instead.
				var result = ViewState.Get<List<TFieldDefinition>>("DefinitionFields");
				if (result == null)
				{
					result = GetFields();
					ViewState.Set("DefinitionFields", result);
				}
				return result;
			}
		}

		#region Fields Grid

		private TFieldDefinition NewFieldDefinition()
		{
			// New fields start nullable; AddField sets their name.
			return new TFieldDefinition { IsNullable = true };
		}

		protected void UpdateFields(RadGrid grid)
		{
			if (FileDefinition != null)
			{
				ExtractEditedFields(grid);
				// InitializeDataSource rebinds only on the first pass or when the parent asks for
				// reinitialization.
				InitializeDataSource(grid, true);
			}
		}

		protected void AddField(RadGrid grid, TFieldDefinition fieldDefinition, int insertIndex)
		{
			ExtractEditedFields(grid);
			// The name is always replaced with the next default, computed after extraction so it
			// counts names the user just typed.
			fieldDefinition.Name = SetDefaultItemText();
			Fields.Insert(insertIndex, fieldDefinition);
			// Every row, including the new one, is put in edit mode before rebinding.
			SetEditIndexes(grid);
			grid.Rebind();
			grid.SelectedIndexes.Add(insertIndex);
		}

		protected void ExtractEditedFields(RadGrid grid)
		{
			foreach (GridDataItem gridItem in grid.MasterTableView.Items)
			{
				if (gridItem != null)
				{
					var fieldName = gridItem.FindControl<RadTextBox>("NameTextBox");
					var fieldTypeComboBox = gridItem.FindControl<RadComboBox>("FieldTypeComboBox");
					// The combo value is the enum's number as text (see
					// OnFieldsGridItemDataBound), which Enum.Parse accepts.
					var fieldType = (FieldTypeKind)Enum.Parse(typeof(FieldTypeKind), fieldTypeComboBox.SelectedValue);

					// Row ItemIndex must match the position in Fields. A blank name gets the next
					// default, for example Field3 when Field2 is the highest.
					Fields[gridItem.ItemIndex].Name = string.IsNullOrWhiteSpace(fieldName.Text) ? SetDefaultItemText() : fieldName.Text;
					Fields[gridItem.ItemIndex].FieldType = fieldType;

					ExtractSpecificItems(gridItem);
				}
			}
		}

		protected void DeleteField(RadGrid grid)
		{
			if (grid.SelectedIndexes.Count > 0)
			{
				var selectedItems = grid.MasterTableView.GetSelectedItems();
				ExtractEditedFields(grid);
				// Only the first selected row is removed.
				Fields.RemoveAt(selectedItems[0].ItemIndex);
				grid.Rebind();

				// Select an item
				if (Fields.Count == 0)
				{
					grid.SelectedIndexes.Clear();
				}
				else if (selectedItems[0].ItemIndex == Fields.Count)
				{
					// The deleted row was last, so the one before it is selected: deleting index 2
					// of 3 fields selects index 1.
					grid.SelectedIndexes.Clear();
					grid.SelectedIndexes.Add(selectedItems[0].ItemIndex - 1);
				}
				else if (Fields.Count - 1 >= selectedItems[0].ItemIndex)
				{
					// The same index now holds the following field: deleting index 0 of 3 fields
					// selects the new index 0.
					grid.SelectedIndexes.Clear();
					grid.SelectedIndexes.Add(selectedItems[0].ItemIndex);
				}
				else if (Fields.Count > 0)
				{
					grid.SelectedIndexes.Add(0);
				}
			}
		}

		protected void ReorderField(RadGrid grid, int direction)
		{
			var selectedItems = grid.MasterTableView.GetSelectedItems();

			if (selectedItems.Length != 0)
			{
				var selectedIndex = selectedItems[0].ItemIndex;

				// Direction 1 moves down and needs a row below; any other value moves up and needs
				// a row above.
				var validDisplacement = direction == 1 ? selectedItems[0].ItemIndex < Fields.Count - 1 : selectedItems[0].ItemIndex > 0;

				if (Fields.Count > 0 & validDisplacement)
				{
					ExtractEditedFields(grid);
					var taskItem = Fields[selectedIndex];

					if (direction == 1)
					{
						// For example, index 1 of 4 moving down is removed, inserted at 2, and
						// index 2 is then selected.
						Fields.Remove(taskItem);
						Fields.Insert((selectedIndex + 1), taskItem);
					}
					else
					{
						Fields.Remove(taskItem);
						Fields.Insert((selectedIndex - 1), taskItem);
					}

					SetEditIndexes(grid);
					grid.Rebind();
					grid.SelectedIndexes.Add(direction == 1 ? selectedIndex + 1 : selectedIndex - 1);
				}

				// The direction attribute is added even when the move was out of range and nothing
				// moved.
				grid.Attributes.Add("data-movedItemDirection", direction.ToString());
			}
		}

		protected void AddField(RadGrid grid)
		{
			// Without a selection the new field goes at the end; otherwise it goes right after the
			// first selected row, so selecting row 2 inserts at index 3.
			var newItemPosition = ((GridItemCollection)grid.Items).Count;

			if (grid.SelectedIndexes.Count > 0)
			{
				var selectedItems = grid.MasterTableView.GetSelectedItems();
				newItemPosition = selectedItems[0].ItemIndex + 1;
			}

			var newItem = NewFieldDefinition();

			AddField(grid, newItem, newItemPosition);
		}

		protected void OnFieldsGridItemDataBound(GridDataItem dataItem, TFieldDefinition field)
		{
			var index = dataItem.ItemIndex;
			var nameTextBox = dataItem.FindControl<RadTextBox>("NameTextBox");
			var dataTypeComboBox = dataItem.FindControl<RadComboBox>("FieldTypeComboBox");
			var nameValidator = dataItem.FindControl<RequiredFieldValidator>("NameValidator");
			var dataTypeValidator = dataItem.FindControl<RequiredFieldValidator>("FieldTypeValidator");
			var dataWidthValidator = dataItem.FindControl<RequiredFieldValidator>("FieldWidthValidator");
			var valueValidator = dataItem.FindControl<RequiredFieldValidator>("ValueValidator");

			if (nameTextBox != null && dataTypeComboBox != null)
			{
				// Define data type
				dataTypeComboBox.DataSource = Enum.GetValues(typeof(FieldTypeKind)).Cast<FieldTypeKind>().Select(kind => new { Text = kind, Value = (int)kind });
				dataTypeComboBox.DataTextField = "Text";
				dataTypeComboBox.DataValueField = "Value";
				dataTypeComboBox.DataBind();

				// Script
				nameTextBox.ClientEvents.OnFocus = dataTypeComboBox.OnClientFocus = string.Format(SelectItemOnFocus, index);

				// Assign values
				nameTextBox.Text = field.Name;
				// The selection is set from the integer as text, matching the bound item values.
				dataTypeComboBox.SelectedValue = ((int)field.FieldType).ToString();

				// Messages name the field, or use 'Row n' with the zero-based row index when the
				// name is blank. These two validators are not null-checked, unlike the width and
				// value validators, which may be absent.
				nameValidator.ErrorMessage = string.IsNullOrWhiteSpace(nameTextBox.Text)
					? string.Format(DesignRs.ValFieldNameRequired, "Row " + dataItem.ItemIndex)
					: string.Format(DesignRs.ValFieldNameRequired, nameTextBox.Text);
				dataTypeValidator.ErrorMessage = string.IsNullOrWhiteSpace(nameTextBox.Text)
					? string.Format(DesignRs.ValFieldTypeRequired, "Row " + dataItem.ItemIndex)
					: string.Format(DesignRs.ValFieldTypeRequired, nameTextBox.Text);

				if (dataWidthValidator != null)
				{
					dataWidthValidator.ErrorMessage = string.IsNullOrWhiteSpace(nameTextBox.Text)
						? string.Format(DesignRs.ValFieldWidthRequired, "Row " + dataItem.ItemIndex)
						: string.Format(DesignRs.ValFieldWidthRequired, nameTextBox.Text);
				}

				if (valueValidator != null)
				{
					valueValidator.ErrorMessage = string.IsNullOrWhiteSpace(nameTextBox.Text)
						? string.Format(DesignRs.ValValueRequired, "Row " + dataItem.ItemIndex)
						: string.Format(DesignRs.ValValueRequired, nameTextBox.Text);
				}
			}
		}

		protected bool IsAdvancedOptionSupported(FieldTypeKind fieldType)
		{
			// Only these four types report advanced option support.
			switch (fieldType)
			{
				case FieldTypeKind.DateTime:
				case FieldTypeKind.Currency:
				case FieldTypeKind.Decimal:
				case FieldTypeKind.Number:
					return true;
				default:
					return false;
			}
		}

		protected void AssignValueModalScript(GridDataItem gridItem, string dataSourcePath)
		{
			var valueTextBox = gridItem.FindControl<TextBox>("ValueTextBox");
			var valueButton = gridItem.FindControl<Button>("ValueButton");

			if (valueTextBox != null && valueButton != null)
			{
				// The value wizard gets the row's data source path. Its callback sets both the
				// box's value and its title, so the full expression shows as a tooltip.
				var options = new WorkflowExpressionWizardOptions(this, (Workflow)Activity.Parent, Activity)
				{
					CancelPostBack = true,
					PageTitle = "Edit Value",
					ExpressionFormat = SqExpressionFormat.Object,
					ClientValueControl = valueTextBox.ClientID,
					DataSourcePath = new[] { dataSourcePath },
					ClientCallback = string.Concat("function(val) { if (val != undefined) { ", valueTextBox.ClientID, ".value = val; ", valueTextBox.ClientID, ".title = val; } return false; }"),
				};

				valueButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(options);
			}
		}

		protected void AssignAdvancedOptionsModalScript(GridDataItem gridItem)
		{
			var valueTextBox = gridItem.FindControl<TextBox>("AdvancedOptionTextBox");
			var valueButton = gridItem.FindControl<Button>("AdvancedOptionButton");
			var objectHidden = gridItem.FindControl<HiddenField>("AdvancedOptionsObjectHiddenField");
			var fieldTypeCombo = gridItem.FindControl<RadComboBox>("FieldTypeComboBox");

			if (valueTextBox != null && valueButton != null && fieldTypeCombo != null)
			{
				var options = new AdvancedOptionsWizardOptions(this);

				if (string.IsNullOrWhiteSpace(fieldTypeCombo.SelectedValue))
				{
					options.PageTitle = options.WizardTitle = string.Format("{0}", DesignRs.AdvancedOptionsPageTitle);
				}
				else
				{
					// The title appends ' - ' and the field type's enum name, parsed from the
					// combo's numeric value.
					options.PageTitle = options.WizardTitle = string.Format("{0} - {1}", DesignRs.AdvancedOptionsPageTitle, (FieldTypeKind)Enum.Parse(typeof(FieldTypeKind), fieldTypeCombo.SelectedValue));
				}
				options.CancelPostBack = true;
				options.ClientValueControl = objectHidden.ClientID;
				// The callback stores the returned value in the hidden field and posts back with
				// that field as the event target, so the server reads the new options. The hidden
				// field itself is not null-checked above.
				options.ClientCallback = @"
                        function(value)
                        {
                            if (value != undefined)
                            {
                                var hiddenField = document.getElementById('" + objectHidden.ClientID + @"');
                                hiddenField.value = value;
                                __doPostBack('" + objectHidden.ClientID + @"','');
                            }
                        }";

				valueButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(options);
			}
		}

		#endregion Fields Grid

		protected void InitializeGrid(RadGrid grid)
		{
			grid.MasterTableView.GetColumn("NameColumn").HeaderText = DesignRs.Name;
			grid.MasterTableView.GetColumn("ValueColumn").HeaderText = DesignRs.Value;
			grid.MasterTableView.GetColumn("FieldTypeColumn").HeaderText = DesignRs.FieldType;
			grid.MasterTableView.GetColumn("AdvancedOptionsColumn").HeaderText = DesignRs.AdvancedOptions;

			// The subclass hook runs after the shared column headers are set.
			InitializeSpecificGrid();
		}

		protected void InitializeDataSource(RadGrid grid, bool bindData)
		{
			// Runs only on first initialization or when the parent FileWriterFieldsEditor sets
			// ShouldReinitialize.
			if (!Initialized || ShouldReinitialize)
			{
				// Assign the control data source
				grid.DataSource = Fields;

				if (bindData)
				{
					grid.DataBind();
				}

				// An empty list gets one default field, so the grid does not start empty; AddField
				// then rebinds.
				if (Fields.Count == 0)
				{
					var newItem = NewFieldDefinition();
					AddField(grid, newItem, 0);
				}

				Initialized = true;
			}
		}

		protected void SetQueryFieldAssignments(ICollection<FileFieldAssignment> assignments)
		{
			// The target collection is rebuilt from Fields in grid order, with one assignment per
			// field.
			assignments.Clear();

			foreach (var field in Fields)
			{
				var assignment = new FileFieldAssignment()
				{
					FieldName = field.Name,
					Value = (SqExpression)field.Value
				};

				assignments.Add(assignment);
			}
		}

		protected bool IsValidFieldName(string propertyName)
		{
			// Checkout white spaces
			var r = new Regex(@"^[\d|\w]+$");
			// Accepts one or more word characters, digits or '|'. An empty string, or a name with
			// a space such as 'First Name', fails.
			return r.IsMatch(propertyName);
		}

		private void SetEditIndexes(RadGrid grid)
		{
			// Every row stays in edit mode so ExtractEditedFields can read each one.
			grid.EditIndexes.Clear();

			for (int i = 0; i < Fields.Count; i++)
			{
				grid.EditIndexes.Add(i);
			}
		}

		private string SetDefaultItemText()
		{
			var defaultItemNumber = 0;

			// Any name starting with Field, in any case, counts; its suffix is parsed by
			// GetFieldItemNumber.
			var defaultItems = Fields.Where(i => !string.IsNullOrEmpty(i.Name) && i.Name.StartsWith(FileWriterFieldEditorBase<TFileDefinition, TFieldDefinition>.FieldItemPrefix, StringComparison.OrdinalIgnoreCase));

			// For example, Field1, field4 and FieldX give a max of 4, so the result is Field5;
			// with no such names the result is Field1.
			if (defaultItems != null && defaultItems.Count() > 0)
				defaultItemNumber = defaultItems.Max(GetFieldItemNumber);

			string item = FieldItemPrefix + (defaultItemNumber + 1);
			return item;
		}

		private static int GetFieldItemNumber(FieldDefinition item)
		{
			var sti = item.Name.Substring(FieldItemPrefix.Length);
			int number;
			// A suffix that is not a number, such as 'Name' in 'FieldName', counts as 0.
			return int.TryParse(sti, out number) ? number : 0;
		}
	}
}
