/*
 * Declares a node in an expression tree view, with display text, an expression string, on-demand
 * population and the ability to add children.
 */
#region NS
#endregion NS

namespace SelleZo.Sequence.Design.Expressions
{
	public interface IExpressionTreeNode
	{
		IExpressionTreeView Owner { get; }
		string Text { get; set; }
		string Expression { get; set; }
		bool PopulateOnDemand { get; set; }

		bool AddChildNode(IExpressionTreeNode child);
	}
}
