/*
 * Designer for the tree view. It gives the generic hierarchical item-container designer its
 * tree-specific parts: the node item type, the smart-tag list, a binding editor for
 * RadTreeNodeBinding, and the names and titles the base displays.
 */
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	public class RadTreeViewDesigner : HierarchicalControlItemContainerDesigner<RadTreeNode>
	{
		internal RadTreeView TreeView
		{
			get { return (RadTreeView) Component; }
		}

		/// <summary>
		/// A new action list is created on each access.
		/// </summary>
		protected override ControlItemContainerActionList ActionList
		{
			get { return new RadTreeViewDesignerActionList(this); }
		}

		internal override string ItemPropertyName
		{
			get { return "Node"; }
		}

		protected override string ItemTemplatePropertyName
		{
			get { return "NodeTemplate"; }
		}

		protected override NavigationItemBindingCollectionEditor BindingCollectionEditor
		{
			// Each access builds a new editor over the current DesignerView, typed to
			// RadTreeNodeBinding.
			get { return new NavigationItemBindingCollectionEditor(DesignerView, typeof (RadTreeNodeBinding)); }
		}

		internal override string ControlItemContainerTitle
		{
			get { return "RadTreeView"; }
		}

		internal override string ControlItemTitle
		{
			get { return "RadTreeNode"; }
		}

		internal override string ShortControlItemContainerName
		{
			get { return "TreeView"; }
		}
	}
}
