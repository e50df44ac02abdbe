namespace SelleZo.Sequence.Linq.Expressions
{
	/// <summary>
	/// The expression tree visitor this part's finders derive from: the core visitor, with the
	/// older method names, under the name the part's files use.
	/// </summary>
	internal abstract class ExpressionVisitor : SelleZo.Sequence.ExpressionVisitor
	{
	}
}
