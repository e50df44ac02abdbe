namespace SelleZo.Sequence.Web.UI.Design
{
	using System.Web.UI.Design;

	/// <summary>
	/// <see cref="ControlDesigner"/> implementation for SimpleLinkControl.
	/// </summary>
	public class LinkControlDesigner : ControlDesigner
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LinkControlDesigner"/> class.
		/// </summary>
		public LinkControlDesigner()
		{
		}

		/// <summary>
		/// Gets the markup text that represents the runtime appearance of the control at design time.
		/// </summary>
		/// <returns>Returns placeholder markup representing the selected control.</returns>
		public override string GetDesignTimeHtml()
		{
			// The designer shows a generic placeholder instead of rendering the link control on
			// the design surface.
			return CreatePlaceHolderDesignTimeHtml();
		}
	}
}
