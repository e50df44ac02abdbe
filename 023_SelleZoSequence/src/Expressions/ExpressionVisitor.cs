using System.Linq.Expressions;

namespace SelleZo.Sequence
{
	/// <summary>
	/// Expression tree visitor with the older method names (a protected Visit, VisitMemberAccess,
	/// VisitTypeIs) that the project's visitors override, on top of the framework visitor.
	/// </summary>
	public abstract class ExpressionVisitor : ExpressionVisitorBase
	{
		protected ExpressionVisitor()
		{
		}

		protected new virtual Expression Visit(Expression exp)
		{
			return Dispatch(exp);
		}

		protected sealed override Expression VisitCore(Expression exp)
		{
			return Visit(exp);
		}

		protected sealed override Expression VisitMember(MemberExpression node)
		{
			return VisitMemberAccess(node);
		}

		protected virtual Expression VisitMemberAccess(MemberExpression m)
		{
			return base.VisitMember(m);
		}

		protected sealed override Expression VisitTypeBinary(TypeBinaryExpression node)
		{
			return VisitTypeIs(node);
		}

		protected virtual Expression VisitTypeIs(TypeBinaryExpression b)
		{
			return base.VisitTypeBinary(b);
		}
	}

	/// <summary>
	/// Routes the framework's public Visit through <see cref="VisitCore"/>, so a derived class can
	/// declare its own protected Visit.
	/// </summary>
	public abstract class ExpressionVisitorBase : System.Linq.Expressions.ExpressionVisitor
	{
		public sealed override Expression Visit(Expression node)
		{
			return VisitCore(node);
		}

		protected abstract Expression VisitCore(Expression node);

		protected Expression Dispatch(Expression node)
		{
			return base.Visit(node);
		}
	}
}
