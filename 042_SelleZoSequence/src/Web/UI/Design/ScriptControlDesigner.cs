using System.Web.UI.Design;

namespace SelleZo.Sequence.Web.UI.Design
{
	/// <summary>
	/// <see cref="ControlDesigner"/> implementation for ScriptControl.
	/// </summary>
	public class ScriptControlDesigner : ControlDesigner
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ScriptControlDesigner"/> class.
		/// </summary>
		public ScriptControlDesigner()
		{
		}

		/// <summary>
		/// Gets the markup text that represents the runtime appearance of the control at design time.
		/// </summary>
		/// <returns>Returns placeholder markup representing the selected control.</returns>
		public override string GetDesignTimeHtml()
		{
			// The script control is not rendered at design time; a placeholder marks its position
			// instead.
			return this.CreatePlaceHolderDesignTimeHtml();
		}
	}
}
