/*
 * Builds the smart-tag panel for a tooltip control. GetSortedActionItems lists six properties
 * under "General", then appends the base list's items. AddControlSpecificResourceLinks adds four
 * "Learning" links, each opening an online page through the base OpenResource. Each property
 * getter reads straight from the designed control. Each setter goes through the base
 * SetPropertyValue by name. So the names in the item list, the public property names here and the
 * strings passed to SetPropertyValue must all agree.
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
	internal class RadToolTipDesignerActionList : RadWebControlDesignerActionList
	{
		/// <summary>
		/// Kept so ToolTip can reach the designed component through the designer.
		/// </summary>
		private RadToolTipDesigner _designer;

		public RadToolTipDesignerActionList(RadToolTipDesigner designer, IComponent component)
			: base(designer, component)
		{
			_designer = designer;
		}

		protected override string ProductName
		{
			get { return "ToolTip"; }
		}

		/// <summary>
		/// Each DesignerActionMethodItem names its handler by string and the designer finds it by
		/// reflection, so renaming one of the private methods below without changing its string
		/// breaks that item.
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

			actionItemsCollection.Add(new DesignerActionMethodItem(this,
									"OpenUpdateControls",
									"Update Controls with AJAX",
									"Learning", "Open online documentation"));

			actionItemsCollection.Add(new DesignerActionMethodItem(this,
									"OpenDynamicCreation",
									"Dynamic ToolTip Creation",
									"Learning", "Open online documentation"));
		}

		/// <summary>
		/// Each handler passes a fixed address and the caption "Open Resource" to the base
		/// OpenResource.
		/// </summary>
		private void OpenLoadContentOnDemand()
		{
			OpenResource("http://docs.telerik.com/devtools/aspnet-ajax/controls/tooltip/radtooltipmanager/load-content-on-demand", "Open Resource");
		}

		private void OpenCommonIssues()
		{
			OpenResource("http://docs.telerik.com/devtools/aspnet-ajax/controls/tooltip/troubleshooting/common-issues", "Open Resource");
		}

		private void OpenUpdateControls()
		{
			OpenResource("http://demos.telerik.com/aspnet-ajax/tooltip/examples/targetcontrolsandajax/defaultcs.aspx?product=tooltip", "Open Resource");
		}

		private void OpenDynamicCreation()
		{
			OpenResource("http://demos.telerik.com/aspnet-ajax/tooltip/examples/radtooltipmanagerclientapi/defaultcs.aspx", "Open Resource");
		}

		/// <summary>
		/// The control's own six items are added first and the base items are copied in after them,
		/// so they lead the collection. Each item's first argument must name a public property of
		/// this class, because the panel binds to it by that name.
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
		/// Throws an invalid cast if the designer's component is not a RadToolTip.
		/// </summary>
		private RadToolTip ToolTip
		{
			get
			{
				return (RadToolTip)_designer.Component;
			}
		}

		/// <summary>
		/// The getter reads the live control. The setter does not assign directly; it hands the
		/// value to the base SetPropertyValue under the control's property name.
		/// </summary>
		public Unit Width
		{
			get
			{
				return ToolTip.Width;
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
				return ToolTip.Height;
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
				return ToolTip.RelativeTo;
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
				return ToolTip.Position;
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
				return ToolTip.ShowEvent;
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
				return ToolTip.HideEvent;
			}

			set
			{
				SetPropertyValue("HideEvent", value);
			}
		}
	}
}
