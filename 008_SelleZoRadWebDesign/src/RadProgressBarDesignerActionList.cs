/*
 * Adapts the shared control action list to the progress bar designer. It passes the designer and
 * component to the base list and supplies a fixed product label.
 */
#pragma warning disable 1591

namespace SelleZo.Rad.Web.Design
{
	
	
	internal class RadProgressBarDesignerActionList : global::SelleZo.Rad.Web.Design.RadWebControlDesignerActionList
	{
		#region Fields
		
		private global::SelleZo.Rad.Web.Design.RadProgressBarDesigner _designer;
		#endregion
		
		#region Constructors and Destructors
		
		public RadProgressBarDesignerActionList(global::SelleZo.Rad.Web.Design.RadProgressBarDesigner designer, System.ComponentModel.IComponent component) : base(designer, component)
		{
			this._designer = designer;
		}
		#endregion
		
		#region Properties
		
		protected override string ProductName
		{
			get
			{
				// The label is a constant, so every progress bar on a page gets the same value.
				return "Progress-Bar";
			}
		}
		#endregion
	}
}
#pragma warning restore 1591
