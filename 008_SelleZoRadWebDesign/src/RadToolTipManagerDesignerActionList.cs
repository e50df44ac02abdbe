/*
 * Builds the smart-tag panel for a tooltip manager. Six properties go under "General", followed by
 * the base list's items, plus two "Learning" links opened through the base OpenResource. Getters
 * read the designed manager directly. Setters pass the value by name to the base SetPropertyValue,
 * so item names, property names and those strings must stay identical.
 */
using SelleZo.Rad.Web.UI;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.Design
{
	[DesignerCategory("")]
	[System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
	[System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.InheritanceDemand, Name = "FullTrust")]
	internal class RadToolTipManagerDesignerActionList : RadWebControlDesignerActionList
	{
		/// <summary>
		/// Used by ToolTipManager to reach the designed component.
		/// </summary>
		private RadToolTipManagerDesigner _designer;

		public RadToolTipManagerDesignerActionList(RadToolTipManagerDesigner designer, IComponent component)
			: base(designer, component)
		{
			_designer = designer;
		}

		protected override string ProductName
		{
			get { return "ToolTip"; }
		}

		/// <summary>
		/// Handler names are strings resolved by reflection; each must match a private method below
		/// exactly, or the link fails when invoked.
		/// </summary>
		protected override void AddControlSpecificResourceLinks(DesignerActionItemCollection actionItemsCollection)
		{
			actionItemsCollection.Add(new DesignerActionMethodItem(this,
									"OpenLoadContentOnDemand",
									"Load Content on Demand",
									"Learning", "Open online documentation"));

			actionItemsCollection.Add(new DesignerActionMethodItem(this,
									"OpenCommonIssues",
									"Common Issues",
									"Learning", "Open online documentation"));
		}

		/// <summary>
		/// Passes a fixed address and the caption "Open Resource" to the base OpenResource.
		/// </summary>
		private void OpenLoadContentOnDemand()
		{
			OpenResource("http://docs.telerik.com/devtools/aspnet-ajax/controls/tooltip/radtooltipmanager/load-content-on-demand", "Open Resource");
		}

		private void OpenCommonIssues()
		{
			OpenResource("http://docs.telerik.com/devtools/aspnet-ajax/controls/tooltip/troubleshooting/common-issues", "Open Resource");
		}

		/// <summary>
		/// The manager's own items are added before the base items are copied in, so they come
		/// first in the returned collection. Each first argument must be the name of a public
		/// property on this class.
		/// </summary>
		public override DesignerActionItemCollection GetSortedActionItems()
		{
			DesignerActionItemCollection infoItems = new DesignerActionItemCollection();
			infoItems.Add(new DesignerActionPropertyItem("Width", "Width: ", "General", "Sets the width."));
			infoItems.Add(new DesignerActionPropertyItem("Height", "Height: ", "General", "Sets the height."));
			infoItems.Add(new DesignerActionPropertyItem("RelativeTo", "RelativeTo: ", "General", "Sets the relative display."));
			infoItems.Add(new DesignerActionPropertyItem("Position", "Position: ", "General", "Sets the position."));
			infoItems.Add(new DesignerActionPropertyItem("ShowEvent", "ShowEvent: ", "General", "Sets the show event."));
			infoItems.Add(new DesignerActionPropertyItem("HideEvent", "HideEvent: ", "General", "Sets the hide event."));

			base.CopyActionItemsTo(base.GetSortedActionItems(), infoItems);

			return infoItems;
		}

		/// <summary>
		/// Throws an invalid cast if the designer's component is not a RadToolTipManager.
		/// </summary>
		private RadToolTipManager ToolTipManager
		{
			get
			{
				return (RadToolTipManager)_designer.Component;
			}
		}

		/// <summary>
		/// Reads from the live control; writes go through SetPropertyValue with the same property
		/// name rather than by direct assignment.
		/// </summary>
		public Unit Width
		{
			get
			{
				return ToolTipManager.Width;
			}

			set
			{
				SetPropertyValue("Width", value);
			}
		}

		public Unit Height
		{
			get
			{
				return ToolTipManager.Height;
			}

			set
			{
				SetPropertyValue("Height", value);
			}
		}

		public ToolTipRelativeDisplay RelativeTo
		{
			get
			{
				return ToolTipManager.RelativeTo;
			}

			set
			{
				SetPropertyValue("RelativeTo", value);
			}
		}

		public ToolTipPosition Position
		{
			get
			{
				return ToolTipManager.Position;
			}

			set
			{
				SetPropertyValue("Position", value);
			}
		}

		public ToolTipShowEvent ShowEvent
		{
			get
			{
				return ToolTipManager.ShowEvent;
			}

			set
			{
				SetPropertyValue("ShowEvent", value);
			}
		}

		public ToolTipHideEvent HideEvent
		{
			get
			{
				return ToolTipManager.HideEvent;
			}

			set
			{
				SetPropertyValue("HideEvent", value);
			}
		}
	}
}
