/*
 * Extends the hierarchical container's smart-tag items with five boolean tree options. Each getter
 * reads the tree directly. Each setter writes through the control's property descriptor.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	[System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
	[System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.InheritanceDemand, Name = "FullTrust")]
	public class RadTreeViewDesignerActionList : HierarchicalControlItemContainerActionList<RadTreeNode>
	{
		private readonly RadTreeViewDesigner _designer;
		/// <summary>
		/// Built on the first read of ActionItems and reused after that.
		/// </summary>
		private DesignerActionItemCollection _actionItems;

		public RadTreeViewDesignerActionList(RadTreeViewDesigner designer) : base(designer, designer.Component)
		{
			_designer = designer;
		}

		public RadTreeView TreeView
		{
			get { return (RadTreeView) Component; }
		}

		protected override DesignerActionItemCollection ActionItems
		{
			get
			{
				// Base items come first, then the five options. Each name must match a public bool
				// property below, or the panel cannot bind it.
				if (_actionItems == null)
				{
					_actionItems = base.ActionItems;
					_actionItems.Add(new DesignerActionPropertyItem("CheckBoxes", "CheckBoxes"));
					_actionItems.Add(new DesignerActionPropertyItem("AllowNodeEditing", "AllowNodeEditing"));
					_actionItems.Add(new DesignerActionPropertyItem("CheckChildNodes", "CheckChildNodes"));
					_actionItems.Add(new DesignerActionPropertyItem("EnableDragAndDrop", "EnableDragAndDrop"));
					_actionItems.Add(new DesignerActionPropertyItem("SingleExpandPath", "SingleExpandPath"));
				}
				return _actionItems;
			}
		}

		public bool CheckBoxes
		{
			get { return TreeView.CheckBoxes; }
			// Setting through the PropertyDescriptor rather than the property lets the designer
			// environment see the change. If no property of that name exists, the indexer returns
			// null and this throws.
			set { TypeDescriptor.GetProperties(TreeView)["CheckBoxes"].SetValue(TreeView, value); }
		}

		public bool AllowNodeEditing
		{
			get { return TreeView.AllowNodeEditing; }
			set { TypeDescriptor.GetProperties(TreeView)["AllowNodeEditing"].SetValue(TreeView, value); }
		}

		public bool CheckChildNodes
		{
			get { return TreeView.CheckChildNodes; }
			set { TypeDescriptor.GetProperties(TreeView)["CheckChildNodes"].SetValue(TreeView, value); }
		}

		public bool EnableDragAndDrop
		{
			get { return TreeView.EnableDragAndDrop; }
			set { TypeDescriptor.GetProperties(TreeView)["EnableDragAndDrop"].SetValue(TreeView, value); }
		}

		public bool SingleExpandPath
		{
			get { return TreeView.SingleExpandPath; }
			set { TypeDescriptor.GetProperties(TreeView)["SingleExpandPath"].SetValue(TreeView, value); }
		}
	}
}
