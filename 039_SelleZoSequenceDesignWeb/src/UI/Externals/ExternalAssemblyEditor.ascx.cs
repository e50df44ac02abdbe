using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Externals;

namespace SelleZo.Sequence.Design.Web.UI.Externals
{
	/// <summary>
	/// Editor of one external assembly: its name and the uploaded assembly file. The external
	/// assembly wizard and the table pages host it.
	/// </summary>
	public class ExternalAssemblyEditor : SystemDefinitionObjectEditorUserControl<ISystemDefinitionObject>
	{
		protected TextBox NameTextBox;
		protected FileUpload AssemblyFileUpload;
		protected Label FileNameLabel;

		public override Guid SystemTableId
		{
			get { return ExternalAssemblyDefinition.TableDataSourceGuid; }
		}

		public ExternalAssemblyDefinition Definition
		{
			get { return ViewState.Get<ExternalAssemblyDefinition>("Definition"); }
			set { ViewState.Set("Definition", value); }
		}

		public bool IsNew
		{
			get { return ViewState.Get<bool>("IsNew"); }
			set { ViewState.Set("IsNew", value); }
		}

		private bool Initialized
		{
			get { return ViewState.Get<bool>("Initialized"); }
			set { ViewState.Set("Initialized", value); }
		}

		protected override ITextControl ControlToValidateForSpecialCharacters
		{
			get { return NameTextBox; }
		}

		protected override void OnPreRender(EventArgs e)
		{
			if (!Initialized)
			{
				var definition = Definition;
				if (definition != null)
				{
					NameTextBox.Text = definition.Name;
					FileNameLabel.Text = definition.FileName;
				}
				Initialized = true;
			}
			base.OnPreRender(e);
		}

		/// <summary>
		/// Stores the assembly: a new one needs an uploaded file; an existing one keeps its file
		/// unless another is uploaded.
		/// </summary>
		public void Save()
		{
			if (!Page.IsValid)
				return;

			var definition = Definition;
			bool uploaded = AssemblyFileUpload.HasFile;
			if (definition == null)
			{
				if (!uploaded)
					throw new InvalidOperationException("An assembly file is required.");
				definition = new ExternalAssemblyDefinition(NameTextBox.Text, AssemblyFileUpload.FileName, AssemblyFileUpload.FileBytes);
			}
			else
			{
				definition.Name = NameTextBox.Text;
				if (uploaded)
					definition.SetAssembly(AssemblyFileUpload.FileName, AssemblyFileUpload.FileBytes);
			}

			if (IsNew)
			{
				AddSystemDefinitionObject(((ISystemDefinitionObjectConverter)definition).ToSystemDefinitionObject());
				IsNew = false;
			}
			else
			{
				UpdateSystemDefinitionObject(((ISystemDefinitionObjectConverter)definition).ToSystemDefinitionObject());
			}
			Definition = definition;
		}

		/// <summary>
		/// Validates that no other external assembly has the name (ignoring case).
		/// </summary>
		protected void OnNameServerValidate(object source, ServerValidateEventArgs args)
		{
			var definition = Definition;
			args.IsValid = !ExternalAssemblyDefinition.GetExternalServices(this)
				.Any(d => (IsNew || definition == null || d.Id != definition.Id) && string.Compare(d.Name, args.Value, true) == 0);
		}
	}
}
