/*
 * Gives the progress bar control its design-surface behaviour in the page designer. The smart-tag
 * list keeps every entry the base designer supplies and appends a progress-bar-specific action
 * list bound to this designer and its component. The surface shows a fixed placeholder box
 * labelled with the control's client ID instead of rendering the real control.
 */
#pragma warning disable 1591

namespace SelleZo.Rad.Web.Design
{
	
	
	internal class RadProgressBarDesigner : global::System.Web.UI.Design.ControlDesigner
	{
		#region Properties
		
		public override global::System.ComponentModel.Design.DesignerActionListCollection ActionLists
		{
			get
			{
				global::System.ComponentModel.Design.DesignerActionListCollection actionListCollection = new global::System.ComponentModel.Design.DesignerActionListCollection();
				// Base entries go in first, so the progress-bar actions come after them in the
				// list.
				actionListCollection.AddRange(base.ActionLists);
			
				actionListCollection.Add(new global::SelleZo.Rad.Web.Design.RadProgressBarDesignerActionList(this, this.Component));
				return actionListCollection;
			}
		}
		#endregion
		
		#region Methods
		
		public override global::System.String GetDesignTimeHtml()
		{
			// The box is always 400 by 22 pixels, whatever size the control is set to. The as cast
			// yields null when Component is not a RadProgressBar.
			return global::System.String.Format("<div style=\"width: 400px; height: 22px;\">RadProgressBar - {0}</div>", (this.Component as global::SelleZo.Rad.Web.UI.RadProgressBar).ClientID);
		}
		#endregion
		
		#region Constructors and Destructors
	
		public RadProgressBarDesigner(): base()
		{
		}
		#endregion
	}
}
#pragma warning restore 1591
