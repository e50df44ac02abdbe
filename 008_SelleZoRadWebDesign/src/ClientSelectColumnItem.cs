using System.Web.UI;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	/// <summary>
	/// List entry for a client select column; reuses the button column settings but cannot be
	/// templated.
	/// </summary>
	// The client select column is a plain grid column (not a button column), so its item is a plain
	// column item, with the client select node's picture (13).
	internal class ClientSelectColumnItem : ColumnItem
	{
		public ClientSelectColumnItem(GridClientSelectColumn runtimeColumn) : base(runtimeColumn, 13)
		{
		}

		//this method is called from the base constructor
		protected override string GetDefaultHeaderText()
		{
            string defaultHeaderText = base.GetDefaultHeaderText();
			// Substitutes its own default when the button default is empty or the generic "Button
			// Column".
			if (string.IsNullOrEmpty(defaultHeaderText) || 
				defaultHeaderText.Equals("Button Column"))
			{
				return "ClientSelect Column";
			}
			else
			{
				return defaultHeaderText;
			}
		}

		public override bool CanBeTempletized
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Returns an empty template column; CanBeTempletized is false for this type.
		/// </summary>
		public override GridTemplateColumn GetTemplateColumn(RadGrid radGrid)
		{
			//Leave like this - this column type does not support templating
			return new GridTemplateColumn();
		}
	}
}
