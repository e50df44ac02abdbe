/*
 * Decides whether a SetStageActivity's Stage expression is a fixed value, by parsing it as a
 * string expression and checking whether the body is a constant node. A missing Stage counts as
 * constant, and any parse failure counts as not constant, so the method never throws from parsing.
 */
using System.Linq.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Extensions.Expressions;
using SelleZo.Sequence.Xrm;
using SelleZo.Sequence.Xrm.Configuration;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Extensions.Data.Modeling;
using SelleZo.Sequence.Utils.Expressions;
using SelleZo.Sequence.Utils;

namespace SelleZo.Sequence.Activities
{
	public static class SetStageActivityExtension
	{
		internal static bool IsStageConstantValue(this SetStageActivity activity)
		{
			var e = activity.Stage;
			bool isConstant = false;
			// A null Stage has nothing to evaluate and is reported as constant.
			if (e == null)
				isConstant = true;
			else
				try
				{
					var expr = e.Parse<string>(activity).Body;
					isConstant = expr.NodeType == ExpressionType.Constant;
				}
				catch
				{
					// Any exception from Parse is swallowed and the stage is treated as a
					// non-constant expression.
					isConstant = false;
				}

			return isConstant;
		}
	}
}
