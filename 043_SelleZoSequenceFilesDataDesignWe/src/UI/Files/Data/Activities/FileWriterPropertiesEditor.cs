/*
 * Hosts the file properties wizard page, loading the CSV or Open XML properties editor control
 * that matches the shared file definition. The control is added under a fixed ID so the Editor
 * property can find it when SaveTo hands over the activity. Without a definition, or with another
 * type, no control loads and SaveTo changes nothing.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Files.Data.Csv;
using SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Controls;
using SelleZo.Sequence.Files.Data.OpenXml;


namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Activities
{
	public class FileWriterPropertiesEditor : FileWriterActivityDesignerView
	{
		protected PlaceHolder PropertiesPlaceHolder;


		private IFileWriterPropertiesEditor Editor
		{
			get { return PropertiesPlaceHolder.FindControl("FileWriterPropertiesEditorControl") as IFileWriterPropertiesEditor; }
		}

		#region Public Methods

		public override void SaveTo(Sequence.Activity workflowElement)
		{
			Editor?.UpdateActivityDefinition(workflowElement);
		}

		#endregion

		#region Control Life Cycle

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			WizardForm.ActivePage.Title = DesignRs.ActivityFilePropertiesTitle;
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			var fileDefinition = FileWriterActivityEditor.FileDataSourceDefinition.FileDefinition;
			if (fileDefinition != null)
			{
				Control editor;

				// Uses the same type test as the fields page: CsvFileDefinition must be assignable
				// to the definition's runtime type.
				if (fileDefinition.GetType().IsAssignableFrom(typeof(CsvFileDefinition)))
				{
					editor = LoadControl("~/Web/UI/Files/Data/Activities/Csv/CsvFileWriterPropertiesEditor.ascx");
					editor.ID = "FileWriterPropertiesEditorControl";
					PropertiesPlaceHolder.Controls.Add(editor);
				}
				else if (fileDefinition.GetType().IsAssignableFrom(typeof(OpenXmlFileDefinition)))
				{
					editor = LoadControl("~/Web/UI/Files/Data/Activities/OpenXml/OpenXmlFileWriterPropertiesEditor.ascx");
					editor.ID = "FileWriterPropertiesEditorControl";
					PropertiesPlaceHolder.Controls.Add(editor);
				}
			}
		}

		#endregion
	}
}
