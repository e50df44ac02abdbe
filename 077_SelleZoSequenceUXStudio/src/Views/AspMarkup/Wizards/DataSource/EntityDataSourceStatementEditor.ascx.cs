/*
 * User control for editing a free-text statement, such as a sort or filter expression, with an
 * auto-generate switch and a parameter list. The hosting page sets AutoGen, Statement and
 * StatementType, and reads them back along with Parameters. All values live in ViewState. The text
 * box is filled only at the first PreRender, so the host's values must be set before that.
 * Unchecking auto-generate restores the text typed before it was checked.
 */
using System;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
	public partial class EntityDataSourceStatementEditor : System.Web.UI.UserControl, IEntityDataSourceStatementView
	{
		protected override void OnPreRender(EventArgs e)
		{
			// Initialized is kept in ViewState, so this one-time fill runs on the first render
			// only and later postbacks keep what the user typed.
			if (this.Initialized == false)
			{
				this.Initialized = true;

				this.AutoGenerateCheckBox.Checked = this.AutoGen;
				if (this.AutoGen)
				{
					this.ExpressionTextBox.Text = string.Empty;
					this.ExpressionTextBox.Enabled = false;
					this.ExpressionTextBox.CssClass = "readonly";
				}
				else
				{
					this.ExpressionTextBox.Text = this.Statement;
					this.ExpressionTextBox.Enabled = true;
				}

				// For example, a StatementType of "X" gives the label "X Expression:" and the
				// checkbox text "Automatically generate the X expression based on the provided
				// parameters".
				this.ExpressionLabel.Text = this.StatementType + " Expression:";
				this.AutoGenerateCheckBox.Text = string.Format(this.autoGenerateTextTemplate, this.StatementType);
			}
		}

		protected void OnAutoGenerateCheckBoxCheckedChanged(object sender, EventArgs e)
		{
			if (this.AutoGenerateCheckBox.Checked)
			{
				// Must run before AutoGen is set, because setting it to true clears the text box.
				// Whatever was typed is kept here and restored when the box is unchecked.
				this.ExpressionCache = this.ExpressionTextBox.Text;
			}

			this.AutoGen = this.AutoGenerateCheckBox.Checked;
		}

		protected void OnExpressionTextBoxTextChanged(object sender, EventArgs e)
		{
			this.Statement = this.ExpressionTextBox.Text;
		}

		public bool AutoGen
		{
			get
			{
				return this.ViewState.Get<bool>("autoGen");
			}
			set
			{
				// Before the first render, only the value is stored and the text box is left
				// alone; OnPreRender applies it later.
				if (this.Initialized)
				{
					if (value == true)
					{
						this.ExpressionTextBox.Enabled = false;
						this.ExpressionTextBox.Text = string.Empty;
						this.ExpressionTextBox.CssClass = "readonly";
					}
					else
					{
						this.ExpressionTextBox.Enabled = true;
						this.ExpressionTextBox.Text = this.ExpressionCache;
						this.ExpressionTextBox.CssClass = "";
					}
				}
				this.ViewState.Set<bool>("autoGen", value);
			}
		}

		public ParameterCollection Parameters
		{
			get { return this.ParametersList.Parameters; }
		}

		public string Statement
		{
			get
			{
				return this.ViewState.Get<string>("statement");
			}
			set
			{
				this.ViewState.Set<string>("statement", value);
			}
		}

		public string StatementType
		{
			get
			{
				return this.ViewState.Get<string>("statementText");
			}
			set
			{
				this.ViewState.Set<string>("statementText", value);
			}
		}

		private bool Initialized
		{
			get
			{
				return this.ViewState.Get<bool>("initialized", false);
			}
			set
			{
				this.ViewState.Set<bool>("initialized", value);
			}
		}

		private string ExpressionCache
		{
			get
			{
				return ViewState.Get<string>("expressionCache", string.Empty);
			}
			set
			{
				ViewState.Set("expressionCache", value);
			}
		}

		/// <summary>
		/// {0} receives StatementType.
		/// </summary>
		private readonly string autoGenerateTextTemplate = "Automatically generate the {0} expression based on the provided parameters";
	}
}
