/*
 * A list-box tree node that carries the Query node type: each constructor with arguments forwards
 * its text, value, image, link and enabled arguments to the base node with
 * ListBoxTreeNodeType.Query, and the node adds a query type kind on top.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.UXStudio.Views.Repository.DataModeling;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.UXStudio.DataModel
{
	public class DataPresentationListBoxTreeNode : ListBoxTreeNode
	{
		public DataPresentationListBoxTreeNode()
		{
		}

		public DataPresentationListBoxTreeNode(string text, bool enabled)
			: base(text, ListBoxTreeNodeType.Query, enabled)
		{
		}

		public DataPresentationListBoxTreeNode(string text, string value, bool enabled)
			: base(text, value, ListBoxTreeNodeType.Query, enabled)
		{
		}

		public DataPresentationListBoxTreeNode(string text, string value, string imageUrl, bool enabled)
			: base(text, value, imageUrl, ListBoxTreeNodeType.Query, enabled)
		{
		}
		
		public DataPresentationListBoxTreeNode(string text, string value, string imageUrl, string navigateUrl, string target, bool enabled)
			: base(text, value, imageUrl, navigateUrl, target, ListBoxTreeNodeType.Query, enabled)
		{
		}

		/// <summary>
		/// No constructor sets this, so it keeps its default until the code building the node
		/// assigns it.
		/// </summary>
		public EntityQueryTypeKind TypeKind { get; set; }
	}
}
