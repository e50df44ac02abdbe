/*
 * Declares compiled-expression delegates that take zero to four typed arguments, then a list of
 * objects named cargs as the last parameter, and return TResult.
 */
using System.Collections.Generic;

namespace SelleZo.Sequence.Linq.Expressions;

delegate TResult CompiledExpressionFunc<TResult>(List<object> cargs);
delegate TResult CompiledExpressionFunc<T, TResult>(T arg, List<object> cargs);
delegate TResult CompiledExpressionFunc<T1, T2, TResult>(T1 arg1, T2 arg2, List<object> cargs);
delegate TResult CompiledExpressionFunc<T1, T2, T3, TResult>(T1 arg1, T2 arg2, T3 arg3, List<object> cargs);
delegate TResult CompiledExpressionFunc<T1, T2, T3, T4, TResult>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, List<object> cargs);
