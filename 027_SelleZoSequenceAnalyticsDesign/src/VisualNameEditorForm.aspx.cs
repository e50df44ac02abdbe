/*
 * Edits and validates a visual's name inside a specific-type visual editor. On text change it runs
 * the "VisualName" validation group. It then either writes the name to the visual and notifies the
 * parent editor, or restores the old name. The visual and dashboard are fetched lazily from the
 * naming container and from the IDashboardState service.
 */
namespace SelleZo.Sequence.Analytics.Design
{
	using System;
	using System.Linq;
	using System.Text.RegularExpressions;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Web.Workflow.Design;

	public partial class VisualNameEditorForm : SequenceUserControl
	{
        private Visual visual;
        private IDashboardState dashboardState;

        private Visual Visual
        {
            get
            {
                if (visual == null)
                {
                    // Requires this control's naming container to be a
                    // SpecificTypeVisualEditorFormBase; the result is cached for the request.
                    visual = ((SpecificTypeVisualEditorFormBase)this.NamingContainer).Visual;
                }
                return visual;
            }
        }

        private Dashboard Dashboard
        {
            get
            {
                if (dashboardState == null)
                {
                    dashboardState = GetService<IDashboardState>();
                }
                return dashboardState.Dashboard;
            }
        }

        public string VisualName
		{
			get { return this.VisualNameRadTextBox.Text; }
			set { this.VisualNameRadTextBox.Text = value; }
		}

		public string LabelText
		{
			get { return this.VisualNameLabel.Text; }
			set { this.VisualNameLabel.Text = value; }
		}

		protected void OnUniqueVisualNameValidatorServerValidate(object source, ServerValidateEventArgs args)
		{
            // Keeping the current name, even with different casing, is always valid.
            if (string.Compare(VisualNameRadTextBox.Text, this.Visual.Name, true) == 0)
			{
				args.IsValid = true;
				return;
			}

            // Comparison ignores case, so "Sales" clashes with an existing "sales".
            if (this.Dashboard.Visuals.Any(v => string.Compare(v.Name, args.Value, true) == 0))
			{
				this.GetService<IUIService>().ShowMessage("Visual name must be unique");
				args.IsValid = false;
				return;
            }

            args.IsValid = true;
        }

		protected void OnVisualNameRadTextBoxTextChanged(object sender, EventArgs e)
		{
            this.Page.Validate("VisualName");
            
            if (!string.IsNullOrEmpty(VisualNameRadTextBox.Text) && this.Page.IsValid)
            {
                this.Visual.Name = this.VisualNameRadTextBox.Text;
                
                ((SpecificTypeVisualEditorFormBase)this.NamingContainer).OnVisualNameChanged();
            }
            else
            {
                // On an empty or invalid name the box reverts to the stored name.
                VisualNameRadTextBox.Text = this.Visual.Name;
            }
        }

		protected void OnVisualNameMaxLengthValidatorServerValidate(object source, ServerValidateEventArgs args)
		{
			// For names of 50 characters or fewer, IsValid is left as supplied.
			if (args.Value.Length > 50)
			{
				this.GetService<IUIService>().ShowMessage("Visual name should be 50 characters at most.");
				args.IsValid = false;
			}
		}

		protected void OnVisualNameRegExCustomValidatorServerValidate(object source, ServerValidateEventArgs args)
		{
            // The first character must be a letter or underscore, followed by letters, digits,
            // underscores or whitespace: "Sales Q2" passes, "2nd chart" fails.
            var regex = new Regex(@"^[^\d\W]+[\w\s]*$");
            args.IsValid = regex.IsMatch(args.Value);
        }
	}
}
