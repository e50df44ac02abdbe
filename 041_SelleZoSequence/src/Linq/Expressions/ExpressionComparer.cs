/*
 * Walks two trees in step, with a fresh comparer for each AreEqual call. The shared checks first
 * reject different node types or result types. Then each node kind compares its own parts:
 * methods, members, constructors and type operands by reference, constants with object.Equals, and
 * children recursively. Lambdas record which parameter of the second tree stands at each position,
 * so x => x.Id and y => y.Id compare equal.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace SelleZo.Sequence.Linq.Expressions
{
	/// <summary>
	/// Structural equality of expression trees: same node types, types, members and constant
	/// values; parameters are equal when they stand at the same place in the enclosing lambdas.
	/// Node kinds it does not know compare unequal.
	/// </summary>
	internal sealed class ExpressionComparer
	{
		/// <summary>
		/// Maps each parameter of a visited lambda in the first tree to the parameter at the same
		/// position in the second. Entries remain for the rest of this comparer's walk.
		/// </summary>
		private readonly Dictionary<ParameterExpression, ParameterExpression> parameterScope = new Dictionary<ParameterExpression, ParameterExpression>();

		private ExpressionComparer()
		{
		}

		internal static bool AreEqual(Expression a, Expression b)
		{
			return new ExpressionComparer().Compare(a, b);
		}

		private bool Compare(Expression a, Expression b)
		{
			// This covers identical references and two nulls, so optional children that are
			// missing on both sides compare equal, such as Conversion or the Object of a static
			// call.
			if (a == b)
				return true;
			if (a == null || b == null || a.NodeType != b.NodeType || a.Type != b.Type)
				return false;

			switch (a)
			{
				case BinaryExpression x:
					var y = (BinaryExpression)b;
					return x.Method == y.Method && x.IsLiftedToNull == y.IsLiftedToNull && Compare(x.Left, y.Left) && Compare(x.Right, y.Right) && Compare(x.Conversion, y.Conversion);
				case UnaryExpression x:
					return x.Method == ((UnaryExpression)b).Method && Compare(x.Operand, ((UnaryExpression)b).Operand);
				case ConstantExpression x:
					return Equals(x.Value, ((ConstantExpression)b).Value);
				case ParameterExpression x:
					ParameterExpression mapped;
					// A parameter outside every visited lambda has no mapping and must be the very
					// same object.
					return this.parameterScope.TryGetValue(x, out mapped) ? mapped == b : x == b;
				case MemberExpression x:
					return x.Member == ((MemberExpression)b).Member && Compare(x.Expression, ((MemberExpression)b).Expression);
				case MethodCallExpression x:
					return x.Method == ((MethodCallExpression)b).Method && Compare(x.Object, ((MethodCallExpression)b).Object) && CompareList(x.Arguments, ((MethodCallExpression)b).Arguments);
				case LambdaExpression x:
					var lb = (LambdaExpression)b;
					if (x.Parameters.Count != lb.Parameters.Count)
						return false;
					for (int i = 0; i < x.Parameters.Count; i++)
					{
						// Parameter types must match position by position before any mapping is
						// recorded.
						if (x.Parameters[i].Type != lb.Parameters[i].Type)
							return false;
						this.parameterScope[x.Parameters[i]] = lb.Parameters[i];
					}
					return Compare(x.Body, lb.Body);
				case ConditionalExpression x:
					var cb = (ConditionalExpression)b;
					return Compare(x.Test, cb.Test) && Compare(x.IfTrue, cb.IfTrue) && Compare(x.IfFalse, cb.IfFalse);
				case TypeBinaryExpression x:
					return x.TypeOperand == ((TypeBinaryExpression)b).TypeOperand && Compare(x.Expression, ((TypeBinaryExpression)b).Expression);
				case NewExpression x:
					return x.Constructor == ((NewExpression)b).Constructor && CompareList(x.Arguments, ((NewExpression)b).Arguments);
				case NewArrayExpression x:
					return CompareList(x.Expressions, ((NewArrayExpression)b).Expressions);
				case InvocationExpression x:
					return Compare(x.Expression, ((InvocationExpression)b).Expression) && CompareList(x.Arguments, ((InvocationExpression)b).Arguments);
				case MemberInitExpression x:
					var mb = (MemberInitExpression)b;
					if (!Compare(x.NewExpression, mb.NewExpression) || x.Bindings.Count != mb.Bindings.Count)
						return false;
					for (int i = 0; i < x.Bindings.Count; i++)
					{
						// Only member assignments are compared; a list binding or member-member
						// binding makes the trees unequal.
						var ba = x.Bindings[i] as MemberAssignment;
						var bb = mb.Bindings[i] as MemberAssignment;
						if (ba == null || bb == null || ba.Member != bb.Member || !Compare(ba.Expression, bb.Expression))
							return false;
					}
					return true;
				default:
					return false;
			}
		}

		private bool CompareList(ReadOnlyCollection<Expression> a, ReadOnlyCollection<Expression> b)
		{
			if (a.Count != b.Count)
				return false;
			for (int i = 0; i < a.Count; i++)
			{
				if (!Compare(a[i], b[i]))
					return false;
			}
			return true;
		}
	}
}
