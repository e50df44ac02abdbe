using System;
using System.Linq.Expressions;

namespace SelleZo.Sequence.Linq
{
	/// <summary>
	/// Turns a query over a data context into a delegate that runs it for the context and
	/// arguments it is given.
	/// </summary>
	internal static class CompiledQuery
	{
		internal static Func<TContext, TResult> Compile<TContext, TResult>(Expression<Func<TContext, TResult>> query)
		{
			return query.Compile();
		}

		internal static Func<TContext, TArg, TResult> Compile<TContext, TArg, TResult>(Expression<Func<TContext, TArg, TResult>> query)
		{
			return query.Compile();
		}
	}
}
