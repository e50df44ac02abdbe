namespace SelleZo.Sequence.Expressions.Compilation
{
	/// <summary>
	/// The visitor the compilation classes derive from (their usings of System.Linq.Expressions
	/// sit inside this namespace, so the name must resolve here first).
	/// </summary>
	internal abstract class ExpressionVisitor : SelleZo.Sequence.ExpressionVisitor
	{
	}
}
