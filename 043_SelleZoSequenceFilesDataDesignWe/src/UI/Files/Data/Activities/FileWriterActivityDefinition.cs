/*
 * Edits the first page of a file writer activity: the output file name and, until one is chosen,
 * the file type. CreateChildControls wires a modal expression wizard to the file name box. On
 * first render, OnPreRender fills the box and locks the type. SaveTo writes the name back and,
 * when no file definition exists, creates a CSV or Open XML one from the combo box.
 * SetDataSourceType serves both paths: once a definition exists, the type combo box and its
 * validator are replaced by a read-only label.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Files.Data.Activities;
using SelleZo.Sequence.Files.Data.Csv;
using SelleZo.Sequence.Files.Data.OpenXml;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Activities
{
	public class FileWriterActivityDefinition : FileWriterActivityDesignerView, IWorkflowElementDesignerView<Sequence.Activity>
	{
		protected Label FileNameLabel;
		protected Label FileNameDescriptionLabel;
		protected TextBox FileNameTextBox;
		protected Button FileNameButton;
		protected Label FileTypeLabel;
		protected RadComboBox FileTypeComboBox;
		protected RequiredFieldValidator FileTypeRequiredFieldValidator;
		protected Label FileTypeValueLabel;

		#region Public Methods

		public override void SaveTo(Sequence.Activity workflowElement)
		{
			var activity = workflowElement as FileWriterActivity;

			FileDataSourceDefinition dataSource;

			// A read-only activity is left unchanged. The name and any new file definition go to
			// the editor's shared FileDataSourceDefinition instead, which is where the fields and
			// properties pages read the definition.
			if (workflowElement.IsReadOnly)
			{
				dataSource = FileWriterActivityEditor.FileDataSourceDefinition;
			}
			else
			{
				base.SaveTo(workflowElement);

				// Copies the definition and name from the shared definition onto the activity
				// before the name is overwritten below, so a type chosen earlier in the wizard is
				// kept.
				activity.FileDataSourceDefinition.FileDefinition = FileWriterActivityEditor.FileDataSourceDefinition.FileDefinition;
				activity.FileDataSourceDefinition.FileName = FileWriterActivityEditor.FileDataSourceDefinition.FileName;

				dataSource = activity.FileDataSourceDefinition;
			}

			// The trimmed text is stored as a string expression, so ' out.csv ' becomes 'out.csv'.
			dataSource.FileName = SqExpression.String(FileNameTextBox.Text.Trim());

			// An existing definition is never replaced; the combo box chooses only when none
			// exists. Any value other than Csv or OpenXml leaves the definition null.
			if (dataSource.FileDefinition == null)
			{
				if (FileTypeComboBox.SelectedValue.Equals("Csv", StringComparison.OrdinalIgnoreCase))
				{
					dataSource.FileDefinition = new CsvFileDefinition();
				}
				else if (FileTypeComboBox.SelectedValue.Equals("OpenXml", StringComparison.OrdinalIgnoreCase))
				{
					dataSource.FileDefinition = new OpenXmlFileDefinition();
				}
			}

			SetDataSourceType(dataSource);
		}
		#endregion

		#region Control Life Cycle

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			WizardForm.ActivePage.Title = DesignRs.ActivityDefinitionTitle;

			// Guarded by Initialized so the box is filled from the activity once rather than on
			// every render, which would overwrite the user's text.
			if (!Initialized)
			{
				FileNameTextBox.Text = Activity.FileDataSourceDefinition.FileName?.ToString();
				SetDataSourceType(Activity.FileDataSourceDefinition);
				Initialized = true;
			}
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// File Name
			var filenameOptions = new WorkflowExpressionWizardOptions(this, (Workflow)Activity.Parent, Activity)
			{
				CancelPostBack = true,
				PageTitle = "File Name",
				ExpressionFormat = SqExpressionFormat.String,
				ValidateOnClose = true,
				ClientValueControl = FileNameTextBox.ClientID,
				ExpressionType = TypeCode.String,
				ValidateEmptyExpression = true,
				ExpressionClrType = typeof(string).FullName,
				ClientCallback = "function(val) { if (val != undefined) { " + FileNameTextBox.ClientID + ".value = val; } return false; }"
			};
			// The button opens the expression wizard on the client. The callback writes a returned
			// value into the file name box and returns false, so the click posts nothing back.
			FileNameButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(filenameOptions);
		}


		#endregion

		#region Private methods

		private void SetDataSourceType(FileDataSourceDefinition dataSource)
		{
			// With no definition yet, the combo box stays visible so a type can be picked; once
			// one is set, the type can only be shown, not changed.
			if (dataSource != null && dataSource.FileDefinition != null)
			{
				var fileDefinitionType = dataSource.FileDefinition.GetType();
				FileTypeComboBox.Visible = false;
				FileTypeComboBox.Enabled = false;
				FileTypeRequiredFieldValidator.Enabled = false;
				FileTypeRequiredFieldValidator.Visible = false;

				FileTypeValueLabel.Visible = true;

				// IsAssignableFrom also matches subclasses of the CSV and Open XML definitions;
				// any other type leaves the label text as it was.
				if (typeof (CsvFileDefinition).IsAssignableFrom(fileDefinitionType))
				{
					FileTypeValueLabel.Text = AntiXss.HtmlEncode("CSV");
				}
				else if (typeof (OpenXmlFileDefinition).IsAssignableFrom(fileDefinitionType))
				{
					FileTypeValueLabel.Text = AntiXss.HtmlEncode("Open Xml");
				}
			}
		}
		#endregion
	}
}
