/*
 * Editor for the sheet-level settings of an Open XML writer: encoding, culture, sheet name,
 * invalid-character handling and whether the first row holds headers. OnPreRender fills the
 * controls once from the shared editor's file definition, guarded by Initialized.
 * UpdateActivityDefinition writes the controls back into that same definition and, for a writable
 * activity, copies the definition and file name onto the activity.
 */
using System;
using System.Globalization;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Extensions;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Files.Data.OpenXml;
using SelleZo.Sequence.Files.Data.Activities;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Activities.OpenXml
{
	public partial class OpenXmlFileWriterPropertiesEditor : FileWriterActivityDesignerView, IWorkflowElementDesignerView<Activity>, IFileWriterPropertiesEditor
	{
		protected UpdatePanel DataSourcePropertiesUpdatePanel;
		protected FileDataSourceFormat FileFormatEditor;
		protected FileDataSourceEncoding FileEncodingEditor;
		protected Label SheetNameLabel;
		protected Label SheetDescriptionLabel;
		protected TextBox SheetNameTextBox;
		protected Label HandlingMethodLabel;
		protected RadComboBox CharacterHandlingRadComboBox;
		protected CheckBox FirstRowContainsHeaderCheckBox;

		OpenXmlFileDefinition OpenXmlFileDefinition
		{
			get
			{
				return FileWriterActivityEditor.FileDataSourceDefinition.FileDefinition as OpenXmlFileDefinition;
			}
		}

		public void UpdateActivityDefinition(Activity workflowElement)
		{
			FileWriterActivity activity = workflowElement as FileWriterActivity;

			// Control values go into the editor's shared definition even for a read-only activity;
			// only the copy onto the activity is skipped.
			OpenXmlFileDefinition fileDefinition = (OpenXmlFileDefinition)FileWriterActivityEditor.FileDataSourceDefinition.FileDefinition;
			fileDefinition.Encoding = FileEncodingEditor.Encoding;
			fileDefinition.Culture = FileFormatEditor.Culture;
			fileDefinition.SheetName = SheetNameTextBox.Text;
			// Enum.Parse throws if the combo box's selected value is not an
			// InvalidCharacterHandlingMethod name.
			fileDefinition.InvalidCharacterHandling = (InvalidCharacterHandlingMethod)Enum.Parse(typeof(InvalidCharacterHandlingMethod), CharacterHandlingRadComboBox.SelectedValue);
			fileDefinition.FirstRowContainsHeaders = FirstRowContainsHeaderCheckBox.Checked;

			if (!workflowElement.IsReadOnly)
			{
				SaveTo(workflowElement);
				activity.FileDataSourceDefinition.FileDefinition = FileWriterActivityEditor.FileDataSourceDefinition.FileDefinition;
				activity.FileDataSourceDefinition.FileName = FileWriterActivityEditor.FileDataSourceDefinition.FileName;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (!Initialized)
			{
				// A missing encoding defaults to UTF-8, and a missing culture defaults to the
				// current culture.
				FileEncodingEditor.Encoding = OpenXmlFileDefinition.Encoding ?? Encoding.UTF8;
				try
				{
					FileFormatEditor.Culture = OpenXmlFileDefinition.Culture ?? CultureInfo.CurrentCulture;
				}
				catch (CultureNotFoundException)
				{
					FileFormatEditor.Culture = null;
					GetService<IUIService>()?.ShowError(DesignRs.ExSelectedCultureNotFound);
				}
				SheetNameTextBox.Text = OpenXmlFileDefinition.SheetName;
				CharacterHandlingRadComboBox.SelectedValue = OpenXmlFileDefinition.InvalidCharacterHandling.ToString();
				FirstRowContainsHeaderCheckBox.Checked = OpenXmlFileDefinition.FirstRowContainsHeaders;

				// Once this is set, later postbacks no longer overwrite the user's input with the
				// stored values.
				Initialized = true;
			}
		}

	}
}
