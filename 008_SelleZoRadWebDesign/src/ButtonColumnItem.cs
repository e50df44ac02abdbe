/*
 * Represents a button column in the column editor list and produces template markup for it.
 * LoadColumnInfo and SaveColumnInfo move the command name, text, data text field, its format
 * string and the button type between the wrapped GridButtonColumn and private fields.
 * GetTemplateColumn builds a single ItemTemplate holding a LinkButton or Button, and no edit
 * template is made.
 */
using System.Text;
using System.Web.UI;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	internal class ButtonColumnItem : ColumnItem
	{
		private string _buttonDataTextField;
		private string _buttonDataTextFormatString;
		private string _buttonText;
		private GridButtonColumnType _buttonType;
		private string _command;

		public ButtonColumnItem(GridButtonColumn runtimeColumn) : base(runtimeColumn, 4)
		{
		}

		protected override string GetDefaultHeaderText()
		{
			// Null during the base constructor, so the first label is "Button Column"; once
			// LoadColumnInfo copies the button text, that text becomes the default header.
			if (this._buttonText != null && this._buttonText.Length != 0)
			{
				return this._buttonText;
			}
			else
			{
				return "Button Column";
			}
		}

		public override bool CanBeTempletized
		{
			get
			{
				return true;
			}
		}

		public override GridTemplateColumn GetTemplateColumn(RadGrid radGrid)
		{
			GridTemplateColumn templateColumn = base.GetTemplateColumn(radGrid);
			StringBuilder buttonContentBuilder = new StringBuilder();
			// Every button type other than LinkButton maps to a plain Button control.
			string controlType = ((this._buttonType == GridButtonColumnType.LinkButton)
			                      	? "LinkButton"
			                      	: "Button");
			buttonContentBuilder.Append("<asp:");
			buttonContentBuilder.Append(controlType);
			buttonContentBuilder.Append(" runat=\"server\"");
			// A data text field takes precedence over the static text. For field "Name", format
			// "Open {0}" and command "Select", the result is <asp:LinkButton runat="server"
			// Text='<%# DataBinder.Eval(Container, "DataItem.Name", "Open {0}") %>'
			// CommandName="Select" CausesValidation="false"></asp:LinkButton>.
			if (this._buttonDataTextField.Length != 0)
			{
				buttonContentBuilder.Append(@" Text='<%# DataBinder.Eval(Container, ""DataItem.");
				buttonContentBuilder.Append(this._buttonDataTextField);
				buttonContentBuilder.Append("\"");
				if (this._buttonDataTextFormatString.Length != 0)
				{
					buttonContentBuilder.Append(", \"");
					buttonContentBuilder.Append(this._buttonDataTextFormatString);
					buttonContentBuilder.Append("\"");
				}
				buttonContentBuilder.Append(") %>'");
			}
			else
			{
				// The static text is written into the attribute exactly as it is stored.
				buttonContentBuilder.Append(" Text=\"");
				buttonContentBuilder.Append(this._buttonText);
				buttonContentBuilder.Append("\"");
			}
			buttonContentBuilder.Append(" CommandName=\"");
			buttonContentBuilder.Append(this._command);
			buttonContentBuilder.Append("\"");
			buttonContentBuilder.Append(" CausesValidation=\"false\"");
            buttonContentBuilder.Append("></asp:");
			buttonContentBuilder.Append(controlType);
			buttonContentBuilder.Append(">");
			// Built from the private fields, so unsaved edits on this item appear in the template;
			// a parse failure inside GetTemplate leaves ItemTemplate null.
			templateColumn.ItemTemplate = this.GetTemplate(radGrid, buttonContentBuilder.ToString());
			return templateColumn;
		}

		public override void LoadColumnInfo()
		{
			base.LoadColumnInfo();
			GridButtonColumn runtimeButtonColumn = (GridButtonColumn) (RuntimeColumn);
			this._command = runtimeButtonColumn.CommandName;
			this._buttonText = runtimeButtonColumn.Text;
			this._buttonDataTextField = runtimeButtonColumn.DataTextField;
			this._buttonDataTextFormatString = runtimeButtonColumn.DataTextFormatString;
			this._buttonType = runtimeButtonColumn.ButtonType;
			this.UpdateDisplayText();
		}

		public override void SaveColumnInfo()
		{
			base.SaveColumnInfo();
			GridButtonColumn runtimeButtonColumn = (GridButtonColumn) (RuntimeColumn);
			runtimeButtonColumn.CommandName = this._command;
			runtimeButtonColumn.Text = this._buttonText;
			runtimeButtonColumn.DataTextField = this._buttonDataTextField;
			runtimeButtonColumn.DataTextFormatString = this._buttonDataTextFormatString;
			runtimeButtonColumn.ButtonType = this._buttonType;
		}

		public string ButtonDataTextField
		{
			get
			{
				return this._buttonDataTextField;
			}
			set
			{
				this._buttonDataTextField = value;
			}
		}

		public string ButtonDataTextFormatString
		{
			get
			{
				return this._buttonDataTextFormatString;
			}
			set
			{
				this._buttonDataTextFormatString = value;
			}
		}

		public string ButtonText
		{
			get
			{
				return this._buttonText;
			}
			set
			{
				this._buttonText = value;
				// Only ButtonText refreshes the shown text, since it is the only button setting
				// the default header depends on.
				this.UpdateDisplayText();
			}
		}

		public GridButtonColumnType ButtonType
		{
			get
			{
				return this._buttonType;
			}
			set
			{
				this._buttonType = value;
			}
		}

		public string Command
		{
			get
			{
				return this._command;
			}
			set
			{
				this._command = value;
			}
		}
	}
}
