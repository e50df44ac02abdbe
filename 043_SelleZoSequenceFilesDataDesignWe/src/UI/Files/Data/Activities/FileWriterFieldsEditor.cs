/*
 * Hosts the wizard page for editing the file writer's fields by loading the CSV or Open XML field
 * editor user control that matches the shared file definition. CreateChildControls adds that
 * control to the placeholder under a fixed ID, which the Editor property later uses to find it.
 * SaveTo passes the activity to the control, and does nothing if no control was loaded.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Files.Data.Activities;
using SelleZo.Sequence.Files.Data.Csv;
using SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Controls;
using SelleZo.Sequence.Files.Data.OpenXml;


namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Activities
{
	public class FileWriterFieldsEditor : FileWriterActivityDesignerView
	{
		protected UpdatePanel FileDataSourceFieldsUpdatePanel;
		protected PlaceHolder FieldsPlaceHolder;



		/// <summary>
		/// Read by FileWriterFieldEditorBase through its NamingContainer; when true, that grid
		/// rebinds even after initialization.
		/// </summary>
		internal bool ShouldReinitialize { get; set; }

		private IFileWriterPropertiesEditor Editor
		{
			get { return FieldsPlaceHolder.FindControl("FileWriterFieldsEditorControl") as IFileWriterPropertiesEditor; }
		}

		#region Public Methods

		public override void SaveTo(Sequence.Activity workflowElement)
		{
			Editor?.UpdateActivityDefinition(workflowElement as FileWriterActivity);
		}

		#endregion

		#region Control Life Cycle

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			WizardForm.ActivePage.Title = DesignRs.ActivityFieldPropertiesTitle;
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			var fileDefinition = FileWriterActivityEditor.FileDataSourceDefinition.FileDefinition;
			if (fileDefinition != null)
			{
				Control fileWriterFieldsEditorControl;

				// True when CsvFileDefinition can be assigned to the definition's runtime type, as
				// when the definition is exactly CsvFileDefinition.
				if (fileDefinition.GetType().IsAssignableFrom(typeof(CsvFileDefinition)))
				{
					fileWriterFieldsEditorControl = LoadControl("~/Web/UI/Files/Data/Activities/Csv/CsvFileWriterFieldsEditor.ascx");
					fileWriterFieldsEditorControl.ID = "FileWriterFieldsEditorControl";
					FieldsPlaceHolder.Controls.Add(fileWriterFieldsEditorControl);
				}
				else if (fileDefinition.GetType().IsAssignableFrom(typeof(OpenXmlFileDefinition)))
				{
					fileWriterFieldsEditorControl = LoadControl("~/Web/UI/Files/Data/Activities/OpenXml/OpenXmlFileWriterFieldsEditor.ascx");
					fileWriterFieldsEditorControl.ID = "FileWriterFieldsEditorControl";
					FieldsPlaceHolder.Controls.Add(fileWriterFieldsEditorControl);
				}
			}
		}

		#endregion
	}
}
