/*
 * Keeps a delegate together with the constants list it reads, and calls it by casting the delegate
 * to the CompiledExpressionFunc shape that matches the overload's argument count and type
 * arguments.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Linq.Expressions
{
	/// <summary>
	/// A compiled lambda whose constants were lifted into a list: each Invoke passes the typed
	/// arguments and then that list (see <see cref="CompiledExpressionFunc{TResult}"/>).
	/// </summary>
	internal sealed class CompiledExpression
	{
		private readonly Delegate function;
		/// <summary>
		/// The same list object is handed to every call, so the delegate sees its entries as they
		/// stand when it is invoked.
		/// </summary>
		private readonly List<object> constants;

		internal CompiledExpression(Delegate function, List<object> constants)
		{
			this.function = function;
			this.constants = constants;
		}

		internal TResult Invoke<TResult>()
		{
			// The cast throws unless the stored delegate is of the CompiledExpressionFunc type
			// these type arguments name, so callers must use the overload the delegate was built
			// for.
			return ((CompiledExpressionFunc<TResult>)this.function)(this.constants);
		}

		internal TResult Invoke<T1, TResult>(T1 arg1)
		{
			return ((CompiledExpressionFunc<T1, TResult>)this.function)(arg1, this.constants);
		}

		internal TResult Invoke<T1, T2, TResult>(T1 arg1, T2 arg2)
		{
			return ((CompiledExpressionFunc<T1, T2, TResult>)this.function)(arg1, arg2, this.constants);
		}

		internal TResult Invoke<T1, T2, T3, TResult>(T1 arg1, T2 arg2, T3 arg3)
		{
			return ((CompiledExpressionFunc<T1, T2, T3, TResult>)this.function)(arg1, arg2, arg3, this.constants);
		}

		internal TResult Invoke<T1, T2, T3, T4, TResult>(T1 arg1, T2 arg2, T3 arg3, T4 arg4)
		{
			return ((CompiledExpressionFunc<T1, T2, T3, T4, TResult>)this.function)(arg1, arg2, arg3, arg4, this.constants);
		}
	}
}
