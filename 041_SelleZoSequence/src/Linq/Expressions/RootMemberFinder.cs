using System.Linq.Expressions;

namespace SelleZo.Sequence.Linq.Expressions
{
	/// <summary>
	/// Finds the member access made directly on a given parameter: in c => c.Orders.Where(f), the
	/// node c.Orders. Null when the tree has none.
	/// </summary>
	internal sealed class RootMemberFinder : System.Linq.Expressions.ExpressionVisitor
	{
		private readonly ParameterExpression parameter;
		private MemberExpression found;

		private RootMemberFinder(ParameterExpression parameter)
		{
			this.parameter = parameter;
		}

		internal static MemberExpression Find(Expression expression, ParameterExpression parameter)
		{
			var finder = new RootMemberFinder(parameter);
			finder.Visit(expression);
			return finder.found;
		}

		public override Expression Visit(Expression node)
		{
			return this.found != null ? node : base.Visit(node);
		}

		protected override Expression VisitMember(MemberExpression node)
		{
			if (node.Expression == this.parameter)
			{
				this.found = node;
				return node;
			}

			return base.VisitMember(node);
		}
	}
}
