/*
 * Server-side code for a grid editor of the fields an Open XML file writer outputs, built on a
 * generic field-editor base that holds the Fields list. Each render copies the source query from
 * the shared activity editor, rebinds the grid from Fields, and registers client script for the
 * expression wizard and the per-row dialogs. Row events keep each field's value and "to" converter
 * in sync with a hidden field that carries the serialized converter. UpdateActivityDefinition
 * pulls the edited rows back into Fields and writes them in order into a file definition. That
 * definition is the activity's own, or the editor's copy when the activity is read-only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Extensions;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Files.Data.Design.Converters;
using SelleZo.Sequence.Files.Data.OpenXml;
using SelleZo.Sequence.Files.Data.Activities;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Activities.OpenXml
{
	public partial class OpenXmlFileWriterFieldsEditor : FileWriterFieldEditorBase<OpenXmlFileDefinition, OpenXmlFieldDefinition>, IWorkflowElementDesignerView<Activity>, IFileWriterPropertiesEditor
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
		/// ToList returns a new list over the definition's field objects, so adding, removing or
		/// reordering its entries leaves FileDefinition.Fields unchanged until SetDefinitionFields
		/// writes them back.
		/// </summary>
		protected override List<OpenXmlFieldDefinition> GetFields()
		{
			return FileDefinition.Fields.ToList();
		}

		protected override void InitializeSpecificGrid()
		{
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The text box is refilled from the shared editor on every render, so the editor's
			// SourceQuery is what appears, not the text that was posted.
			SourceQueryTextBox.Text = FileWriterActivityEditor.SourceQuery;

			InitializeGrid(FieldsGrid);

			InitializeDataSource(FieldsGrid, true);

			AddFieldButton.Text = DesignRs.AddField;

			DeleteButton.ToolTip = DesignRs.DeleteField;

			UpButton.ToolTip = DesignRs.MoveFieldUp;

			DownButton.ToolTip = DesignRs.MoveFieldDown;

			// Move and delete stay disabled while the grid has no rows.
			UpButton.Enabled = DownButton.Enabled = DeleteButton.Enabled = FieldsGrid.Items.Count > 0;

			// These options configure the modal expression wizard that SourceQueryButton opens.
			// The wizard is scoped to the activity's parent workflow and writes its result into
			// SourceQueryTextBox through that box's client id.
			WorkflowExpressionWizardOptions options = new WorkflowExpressionWizardOptions(this, (Workflow)Activity.Parent, Activity);
			options.PageTitle = "Source Query";
			options.ClientValueControl = SourceQueryTextBox.ClientID;
			options.ExpressionFormat = SqExpressionFormat.Object;
			options.CancelPostBack = false;
			options.AllowComplexTypeSelection = true;
			SourceQueryButton.OnClientClick = UIExtensions.GetShowModalDialogReference(ScriptManager.GetCurrent(Page), options);

			Page.ClientScript.RegisterClientScriptInclude("fileDataSourceFieldsEditorjs", SelleZo.Sequence.Web.Utility.UrlUtility.GetFingerprint("~/Web/UI/Resources/JavaScript/Wizards/FileDataSourceFieldsEditor.js"));
			SelleZo.Sequence.Design.Utils.DesignUtils.RegisterStyleSheet(Page, "fileDataSourceFieldsEditorcss", "~/Web/UI/Resources/Styles/Wizards/FileDataSourceFieldsEditor.css");
		}

		protected void OnFieldsGridItemDataBound(object sender, GridItemEventArgs e)
		{
			// Header, footer and other non-data rows are skipped, because only GridDataItem rows
			// are bound to a field definition.
			GridDataItem dataItem = e.Item as GridDataItem;
			if (dataItem == null)
				return;

			OpenXmlFieldDefinition fieldDefinition = (OpenXmlFieldDefinition)e.Item.DataItem;
			if (fieldDefinition == null)
				return;

			base.OnFieldsGridItemDataBound(dataItem, fieldDefinition);

			TextBox valueTextBox = dataItem.FindControl<TextBox>("ValueTextBox");
			TextBox advancedOptionTextBox = dataItem.FindControl<TextBox>("AdvancedOptionTextBox");
			HiddenField advancedOptionHiddenField = dataItem.FindControl<HiddenField>("AdvancedOptionsObjectHiddenField");
			Button advancedOptionButton = dataItem.FindControl<Button>("AdvancedOptionButton");

			// The advanced-option box and button are enabled only for field types that
			// IsAdvancedOptionSupported accepts. For other types no converter is serialized and no
			// dialog script is attached.
			var isEnabled = IsAdvancedOptionSupported(fieldDefinition.FieldType);
			advancedOptionTextBox.Enabled = advancedOptionButton.Enabled = isEnabled;

			AssignValueModalScript(dataItem, SourceQueryTextBox.Text);

			valueTextBox.Attributes["onfocus"] = string.Format(SelectItemOnFocus, dataItem.ItemIndex);

			valueTextBox.Text = fieldDefinition.Value;

			if (isEnabled)
			{
				// With no ToConverter, the null-conditional yields null, so the box and its
				// tooltip are left empty.
				advancedOptionTextBox.Text = advancedOptionTextBox.ToolTip = fieldDefinition.ToConverter?.GetDescription(FileDefinition.Culture);

				// The hidden field carries the serialized converter state: direction To, field
				// type, current converter and culture. ExtractSpecificItems and
				// OnAdvancedOptionsObjectValueChanged deserialize it back.
				var converter = new AdvancedOption(ConverterType.To, fieldDefinition.FieldType, null, fieldDefinition.ToConverter, FileDefinition.Culture);
				advancedOptionHiddenField.Value = FieldTypeKindConverter.SerializeConverter(converter);

				AssignAdvancedOptionsModalScript(dataItem);
			}
		}

		/// <summary>
		/// Copies one row's posted state into Fields at the same index: the converter from the
		/// hidden field and the value text. This relies on the grid row index matching the position
		/// in Fields.
		/// </summary>
		protected override void ExtractSpecificItems(GridDataItem dataItem)
		{
			HiddenField advancedOptionsObjectHiddenField = dataItem.FindControl<HiddenField>("AdvancedOptionsObjectHiddenField");
			Fields[dataItem.ItemIndex].ToConverter = FieldTypeKindConverter.DeserializeConverter(advancedOptionsObjectHiddenField.Value)?.ToConverter;

			TextBox textBox = dataItem.FindControl<TextBox>("ValueTextBox");
			Fields[dataItem.ItemIndex].Value = textBox.Text;
		}

		protected void OnFieldTypeComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
		{
			RadComboBox comboBox = sender as RadComboBox;
			GridDataItem dataItem = comboBox?.NamingContainer as GridDataItem;

			if (dataItem != null)
			{
				// Enum.Parse throws if the posted value is not a FieldTypeKind name.
				FieldTypeKind fieldType = (FieldTypeKind)Enum.Parse(typeof(FieldTypeKind), e.Value);

				TextBox advancedOptionTextBox = dataItem.FindControl<TextBox>("AdvancedOptionTextBox");
				Button advancedOptionButton = dataItem.FindControl<Button>("AdvancedOptionButton");
				HiddenField advancedOptionHiddenField = dataItem.FindControl<HiddenField>("AdvancedOptionsObjectHiddenField");

				// Changing the type discards the existing converter, both in the row controls and
				// in Fields. A supported type then gets a fresh serialized converter built for the
				// new type, ready for the dialog.
				advancedOptionTextBox.Text = string.Empty;
				advancedOptionHiddenField.Value = string.Empty;

				var isEnabled = IsAdvancedOptionSupported(fieldType);
				advancedOptionButton.Enabled = advancedOptionTextBox.Enabled = isEnabled;

				Fields[dataItem.ItemIndex].ToConverter = null;

				if (isEnabled)
				{
					var converter = new AdvancedOption(ConverterType.To, fieldType, null, null, FileDefinition.Culture);
					advancedOptionHiddenField.Value = FieldTypeKindConverter.SerializeConverter(converter);
					AssignAdvancedOptionsModalScript(dataItem);
				}

				dataItem.Focus();
			}
		}

		protected void OnCheckSpecialCharacterValidatorServerValidate(object source, ServerValidateEventArgs args)
		{
			CustomValidator validator = (CustomValidator)source;
			var valid = IsValidFieldName(args.Value);
			if (!valid)
				validator.ErrorMessage = DesignRs.ValFieldNameSpecialCharacters;

			args.IsValid = valid;
		}

		protected void OnUniqueFieldValidatorServerValidate(object source, ServerValidateEventArgs args)
		{
			CustomValidator validator = (CustomValidator)source;

			// Posted rows are pulled into Fields first, so duplicates are judged on the names
			// currently typed rather than the last bound ones. Names are compared with default
			// string equality, which is case-sensitive, so "Id" and "ID" are both allowed.
			ExtractEditedFields(FieldsGrid);

			var valid = !Fields.GroupBy(x => x.Name).Any(g => g.Count() > 1);
			if (!valid)
				validator.ErrorMessage = DesignRs.ValUniqueFieldName;

			args.IsValid = valid;
		}

		protected void OnFieldsGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
		{
			// The grid is always bound to the in-memory Fields list, never straight to the file
			// definition.
			FieldsGrid.DataSource = Fields;
		}

		protected void OnAdvancedOptionsObjectValueChanged(object sender, EventArgs e)
		{
			Control control = (sender as HiddenField).NamingContainer;
			if (control == null)
				return;

			GridDataItem dataItem = control as GridDataItem;
			if (dataItem == null)
				return;

			HiddenField advancedOptionsObjectHiddenField = dataItem.FindControl<HiddenField>("AdvancedOptionsObjectHiddenField");
			TextBox advancedOptionTextBox = dataItem.FindControl<TextBox>("AdvancedOptionTextBox");
			RadComboBox fieldTypeComboBox = dataItem.FindControl<RadComboBox>("FieldTypeComboBox");

			var result = FieldTypeKindConverter.DeserializeConverter(advancedOptionsObjectHiddenField.Value);
			// The dialog's result updates the row's text and Fields at once, without waiting for a
			// full extract of the grid.
			advancedOptionTextBox.Text = advancedOptionTextBox.ToolTip = result.ToConverter?.GetDescription(FileDefinition.Culture);

			Fields[dataItem.ItemIndex].ToConverter = result.ToConverter;
		}

		protected void AddFieldButtonClick(object sender, EventArgs e)
		{
			AddField(FieldsGrid);
		}

		protected void UpButtonClick(object sender, EventArgs e)
		{
			// An offset of -1 moves the selected field up one place; DownButtonClick passes 1 to
			// move it down.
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

		public void UpdateActivityDefinition(Activity workflowElement)
		{
			FileWriterActivity activity = workflowElement as FileWriterActivity;

			// Grid edits are copied into Fields first, so both branches below write the current
			// rows.
			UpdateFields(FieldsGrid);

			// For a read-only activity nothing is saved to it. Only the editor's own query text,
			// assignments and definition fields are refreshed.
			if (workflowElement.IsReadOnly)
			{
				SourceQueryTextBox.Text = FileWriterActivityEditor.SourceQuery;
				SetQueryFieldAssignments(FileWriterActivityEditor.QueryFieldAssignments);
				SetDefinitionFields(FileWriterActivityEditor.FileDataSourceDefinition);
			}
			else
			{
				// For a writable activity, the activity takes the editor's file definition object,
				// file name and source query, then receives the query assignments and the ordered
				// field list.
				SaveTo(workflowElement);
				activity.FileDataSourceDefinition.FileDefinition = FileWriterActivityEditor.FileDataSourceDefinition.FileDefinition;
				activity.FileDataSourceDefinition.FileName = FileWriterActivityEditor.FileDataSourceDefinition.FileName;
				activity.SourceQuery = FileWriterActivityEditor.SourceQuery;
				SetQueryFieldAssignments(activity.QueryFieldAssignments);
				SetDefinitionFields(activity.FileDataSourceDefinition);
			}
		}

		protected void OnSourceQueryTextBoxTextChanged(object sender, EventArgs e)
		{
			// The new query goes to the shared editor. Pending row edits are kept and the grid
			// rebinds with them. Initialized is then cleared.
			FileWriterActivityEditor.SourceQuery = (sender as TextBox).Text;

			ExtractEditedFields(FieldsGrid);

			FieldsGrid.Rebind();

			Initialized = false;
		}

		/// <summary>
		/// Replaces the definition's fields with Fields in grid order and stamps each SourceIndex
		/// with its position, so three fields get 0, 1 and 2.
		/// </summary>
		void SetDefinitionFields(FileDataSourceDefinition fileDataSourceDefinition)
		{
			OpenXmlFileDefinition fileDefinition = fileDataSourceDefinition.FileDefinition as OpenXmlFileDefinition;
			fileDefinition.Fields.Clear();
			for (int i = 0; i < Fields.Count; i++)
			{
				Fields[i].SourceIndex = i;
				fileDefinition.Fields.Add(Fields[i]);
			}
		}
	}
}
