/*
 * Represents an edit command column in the column designer and holds its button type and its edit,
 * update and cancel captions. LoadColumnInfo and SaveColumnInfo copy these between the fields and
 * the runtime column. GetTemplateColumn turns them into markup: one Edit button for display, and
 * Update plus Cancel buttons for edit mode.
 */
using System.Text;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	internal class EditCommandColumnItem : ColumnItem
	{
		private GridButtonColumnType buttonType;
		private string cancelText;
		private string editText;
		private string updateText;

		public EditCommandColumnItem(GridEditCommandColumn runtimeColumn)
			: base(runtimeColumn, GridColumnType.EditCommandColumn)
		{

		}

		protected override string GetDefaultHeaderText()
		{
			return "Edit, Update, Cancel";
		}

		public override GridTemplateColumn GetTemplateColumn(RadGrid radGrid)
		{
			GridTemplateColumn templateColumn = base.GetTemplateColumn(radGrid);

			// Both templates are always produced, since this column has no read-only case.
			templateColumn.ItemTemplate = GetTemplate(radGrid, GetTemplateContent(false));

			templateColumn.EditItemTemplate = GetTemplate(radGrid, GetTemplateContent(true));

			return templateColumn;
		}

		#region ColumnItem Members
		public override bool CanBeTempletized
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// With LinkButton and the default captions, display mode gives &lt;asp:LinkButton
		/// runat="server" Text="Edit" CommandName="Edit"
		/// CausesValidation="false"&gt;&lt;/asp:LinkButton&gt;. Edit mode gives an Update button,
		/// then &amp;nbsp;, then a Cancel button.
		/// </summary>
		private string GetTemplateContent(bool editMode)
		{
			StringBuilder sb = new StringBuilder();

			// Any button type other than LinkButton is rendered as a plain Button.
			string controlType = (ButtonType == GridButtonColumnType.LinkButton) ? "LinkButton" : "Button";

			sb.Append("<asp:");
			sb.Append(controlType);
			sb.Append(" runat=\"server\"");

			sb.Append(" Text=\"");
			
			if(!editMode)
				sb.Append(editText);
			else
				sb.Append(updateText);

			sb.Append("\"");

			sb.Append(" CommandName=\"");
			if(!editMode)
			{
				sb.Append("Edit\"");
				// Edit and Cancel skip validation, so Update is the only command that validates
				// the row.
				sb.Append(" CausesValidation=\"false\"");
			}
			else
				sb.Append("Update\"");

			sb.Append("></asp:");
			sb.Append(controlType);
			sb.Append(">");

			if(editMode)
			{
				sb.Append("&nbsp;");

				sb.Append("<asp:");
				sb.Append(controlType);
				sb.Append(" runat=\"server\"");

				sb.Append(" Text=\"");
				sb.Append(cancelText);
				sb.Append("\"");

				sb.Append(" CommandName=\"");
				sb.Append("Cancel\"");
				sb.Append(" CausesValidation=\"false\"");

				sb.Append("></asp:");
				sb.Append(controlType);
				sb.Append(">");
			}
			
			return sb.ToString();
		}

		public override void LoadColumnInfo()
		{
			base.LoadColumnInfo();
			// The cast relies on the constructor having received a GridEditCommandColumn.
			GridEditCommandColumn column = (GridEditCommandColumn)RuntimeColumn;
			this.editText = column.EditText;
			this.updateText = column.UpdateText;
			this.cancelText = column.CancelText;
			this.buttonType = column.ButtonType;
		}

		public override void SaveColumnInfo()
		{
			base.SaveColumnInfo();
			GridEditCommandColumn column = (GridEditCommandColumn)RuntimeColumn;
			column.EditText = this.editText;
			column.UpdateText = this.updateText;
			column.CancelText = this.cancelText;
			column.ButtonType = this.buttonType;
		}
		#endregion

		public GridButtonColumnType ButtonType
		{
			get
			{
				return buttonType;
			}
			set
			{
				this.buttonType = value;
			}
		}


		public string CancelText
		{
			get
			{
				return cancelText;
			}
			set
			{
				this.cancelText = value;
			}

		}

		public string EditText
		{
			get
			{
				return editText;
			}
			set
			{
				this.editText = value;
			}
		}

		public string UpdateText
		{
			get
			{
				return updateText;
			}
			set
			{
				this.updateText = value;
			}

		}
	}
}
