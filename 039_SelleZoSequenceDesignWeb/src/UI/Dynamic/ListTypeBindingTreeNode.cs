/*
 * Tree node for a list binding: its Value is the reflector's type name, and it creates a node for
 * each list item and populates that node immediately rather than on demand.
 */
using System.Web.UI.WebControls;
using SelleZo.Sequence.Dynamic;

namespace SelleZo.Sequence.Design.Web.UI.Dynamic
{
	public class ListTypeBindingTreeNode : TypeBindingTreeNode
	{
		public ListTypeBindingTreeNode(BindingTreeView owner, ListTypeBinding binding)
			: base(owner, binding)
		{
			Value = binding.Reflector.GetTypeName(binding.Type);
		}

		protected override void PopulateChildNodes(TreeNodeCollection coll)
		{
			foreach (ListItemBinding item in ((ListTypeBinding)Binding).Bindings)
			{
				var node = Owner.CreateNodeFromBinding(item);
				if (node != null)
				{
					coll.Add(node);
					node.PopulateTo(node.ChildNodes);
				}
			}
		}
	}
}
