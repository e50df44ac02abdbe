/*
 * Palette entry that creates button column items; the parameterless form uses an empty command,
 * button text "Button" and list text "Button Column".
 */
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	internal class ButtonNode : AvailableColumnNode
	{
		private string buttonText;
		private string command;

		public ButtonNode() : this(string.Empty, "Button", "Button Column")
		{
		}

		public ButtonNode(string command, string buttonText, string text) : base(text, 4)
		{
			this.command = command;
			this.buttonText = buttonText;
		}

		public override ColumnItem CreateColumn()
		{
			// LoadColumnInfo copies the preset Text and CommandName from the new runtime column
			// into the item's fields and relabels it.
			ButtonColumnItem buttonColumnItem = new ButtonColumnItem(new GridButtonColumn()
            {
                Text = this.buttonText,
                CommandName = this.command
            });
            buttonColumnItem.LoadColumnInfo();
			return buttonColumnItem;
		}
	}
}
