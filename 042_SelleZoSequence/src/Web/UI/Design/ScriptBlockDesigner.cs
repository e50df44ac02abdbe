using System.Web.UI.Design;

namespace SelleZo.Sequence.Web.UI.Design
{
	/// <summary>
	/// <see cref="ControlDesigner"/> implementation for ScriptBlock.
	/// </summary>
	public class ScriptBlockDesigner : ControlDesigner
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ScriptBlockDesigner"/> class.
		/// </summary>
		public ScriptBlockDesigner()
		{
		}

		/// <summary>
		/// Gets the markup text that represents the runtime appearance of the control at design time.
		/// </summary>
		/// <returns>Returns placeholder markup representing the selected control.</returns>
		public override string GetDesignTimeHtml()
		{
			// The script block is not rendered at design time; a placeholder marks its position
			// instead.
			return this.CreatePlaceHolderDesignTimeHtml();
		}
	}
}
