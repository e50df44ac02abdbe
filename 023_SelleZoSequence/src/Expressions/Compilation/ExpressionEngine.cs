/*
 * Turns expression text into LINQ expression trees and then into callable functions that take an
 * object array and return an object. Parse picks a parser by format, ParseLambda wraps the parsed
 * body in a lambda over the context's parameters, and CompileExpression or CompileLambda compiles
 * the tree. After compiling, the delegate's Func type arguments choose one of the generic
 * CompileLambda factories, which the static constructor finds by reflection and stores by arity in
 * a shared table. The chosen factory wraps the delegate in a strongly typed CompiledExpression.
 * Each call to the returned function converts the raw arguments through SqExpressionParameters and
 * casts them before a direct invocation.
 */
namespace SelleZo.Sequence.Expressions.Compilation
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;

    /// <summary>
    /// The only state is the static methods table, which the static constructor fills once and
    /// nothing else writes afterward.
    /// </summary>
    internal static class ExpressionEngine
    {
        /// <summary>
        /// Common shape for every wrapper, so CompileLambda can return the same Invoke signature
        /// whatever the delegate's arity or types.
        /// </summary>
        private interface ICompiledExpression
        {
            object Invoke(object[] args);
        }

        /// <summary>
        /// Fallback wrapper for delegates too wide for the typed table. It calls through
        /// DynamicInvoke, which binds the arguments by reflection on every call instead of through
        /// a typed signature.
        /// </summary>
        private class CompiledExpression : ICompiledExpression
        {
            private Delegate func;

            public CompiledExpression(Delegate func)
            {
                this.func = func;
            }

            public object Invoke(object[] args)
            {
                // The converted Values array is passed whole, so its length and element types must
                // match the compiled lambda's parameters exactly, or DynamicInvoke throws.
                var p = SqExpressionParameters.Create(args);
                return func.DynamicInvoke(p.Values);
            }
        }

        /// <summary>
        /// Wrapper for lambdas with no arguments besides the RuntimeExpression. It reads that
        /// property directly instead of indexing Values.
        /// </summary>
        private class CompiledExpression<TResult> : ICompiledExpression
        {
            Func<RuntimeExpression, TResult> func;

            internal CompiledExpression(Func<RuntimeExpression, TResult> func)
            {
                this.func = func;
            }

            public object Invoke(object[] args)
            {
                return func.Invoke(SqExpressionParameters.Create(args).RuntimeExpression);
            }
        }

        /// <summary>
        /// Typed wrapper for one argument after the RuntimeExpression. The larger variants below
        /// follow the same pattern, adding one type argument each, up to nine arguments.
        /// </summary>
        private class CompiledExpression<TArg1, TResult> : ICompiledExpression
        {
            Func<RuntimeExpression, TArg1, TResult> func;

            internal CompiledExpression(Func<RuntimeExpression, TArg1, TResult> func)
            {
                this.func = func;
            }

            public object Invoke(object[] args)
            {
                // Values is expected to hold the RuntimeExpression at index 0, followed by the
                // lambda's other arguments in order. For example, a Func<RuntimeExpression, int,
                // TResult> expects [runtime, 5].
                var argValues = SqExpressionParameters.Create(args).Values;
                // Each cast unboxes or reference-converts one slot. A wrongly typed slot throws
                // InvalidCastException, and a null slot for a value type throws
                // NullReferenceException, both at call time rather than at compile time.
                return func.Invoke((RuntimeExpression)argValues[0], (TArg1)argValues[1]);
            }
        }

        private class CompiledExpression<TArg1, TArg2, TResult> : ICompiledExpression
        {
            Func<RuntimeExpression, TArg1, TArg2, TResult> func;

            internal CompiledExpression(Func<RuntimeExpression, TArg1, TArg2, TResult> func)
            {
                this.func = func;
            }

            public object Invoke(object[] args)
            {
                var argValues = SqExpressionParameters.Create(args).Values;
                return func.Invoke((RuntimeExpression)argValues[0], (TArg1)argValues[1], (TArg2)argValues[2]);
            }
        }

        private class CompiledExpression<TArg1, TArg2, TArg3, TResult> : ICompiledExpression
        {
            Func<RuntimeExpression, TArg1, TArg2, TArg3, TResult> func;

            internal CompiledExpression(Func<RuntimeExpression, TArg1, TArg2, TArg3, TResult> func)
            {
                this.func = func;
            }

            public object Invoke(object[] args)
            {
                var argValues = SqExpressionParameters.Create(args).Values;
                return func.Invoke((RuntimeExpression)argValues[0], (TArg1)argValues[1], (TArg2)argValues[2], (TArg3)argValues[3]);
            }
        }

        private class CompiledExpression<TArg1, TArg2, TArg3, TArg4, TResult> : ICompiledExpression
        {
            Func<RuntimeExpression, TArg1, TArg2, TArg3, TArg4, TResult> func;

            internal CompiledExpression(Func<RuntimeExpression, TArg1, TArg2, TArg3, TArg4, TResult> func)
            {
                this.func = func;
            }

            public object Invoke(object[] args)
            {
                var argValues = SqExpressionParameters.Create(args).Values;
                return func.Invoke((RuntimeExpression)argValues[0], (TArg1)argValues[1], (TArg2)argValues[2], (TArg3)argValues[3], (TArg4)argValues[4]);
            }
        }

        private class CompiledExpression<TArg1, TArg2, TArg3, TArg4, TArg5, TResult> : ICompiledExpression
        {
            Func<RuntimeExpression, TArg1, TArg2, TArg3, TArg4, TArg5, TResult> func;

            internal CompiledExpression(Func<RuntimeExpression, TArg1, TArg2, TArg3, TArg4, TArg5, TResult> func)
            {
                this.func = func;
            }

            public object Invoke(object[] args)
            {
                var argValues = SqExpressionParameters.Create(args).Values;
                return func.Invoke((RuntimeExpression)argValues[0], (TArg1)argValues[1], (TArg2)argValues[2], (TArg3)argValues[3], (TArg4)argValues[4], (TArg5)argValues[5]);
            }
        }

        private class CompiledExpression<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TResult> : ICompiledExpression
        {
            Func<RuntimeExpression, TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TResult> func;

            internal CompiledExpression(Func<RuntimeExpression, TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TResult> func)
            {
                this.func = func;
            }

            public object Invoke(object[] args)
            {
                var argValues = SqExpressionParameters.Create(args).Values;
                return func.Invoke((RuntimeExpression)argValues[0], (TArg1)argValues[1], (TArg2)argValues[2], (TArg3)argValues[3], (TArg4)argValues[4], (TArg5)argValues[5], (TArg6)argValues[6]);
            }
        }

        private class CompiledExpression<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TResult> : ICompiledExpression
        {
            Func<RuntimeExpression, TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TResult> func;

            internal CompiledExpression(Func<RuntimeExpression, TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TResult> func)
            {
                this.func = func;
            }

            public object Invoke(object[] args)
            {
                var argValues = SqExpressionParameters.Create(args).Values;
                return func.Invoke((RuntimeExpression)argValues[0], (TArg1)argValues[1], (TArg2)argValues[2], (TArg3)argValues[3], (TArg4)argValues[4], (TArg5)argValues[5], (TArg6)argValues[6], (TArg7)argValues[7]);
            }
        }

        private class CompiledExpression<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TResult> : ICompiledExpression
        {
            Func<RuntimeExpression, TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TResult> func;

            internal CompiledExpression(Func<RuntimeExpression, TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TResult> func)
            {
                this.func = func;
            }

            public object Invoke(object[] args)
            {
                var argValues = SqExpressionParameters.Create(args).Values;
                return func.Invoke((RuntimeExpression)argValues[0], (TArg1)argValues[1], (TArg2)argValues[2], (TArg3)argValues[3], (TArg4)argValues[4], (TArg5)argValues[5], (TArg6)argValues[6], (TArg7)argValues[7], (TArg8)argValues[8]);
            }
        }

        private class CompiledExpression<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TArg9, TResult> : ICompiledExpression
        {
            Func<RuntimeExpression, TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TArg9, TResult> func;

            internal CompiledExpression(Func<RuntimeExpression, TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TArg9, TResult> func)
            {
                this.func = func;
            }

            public object Invoke(object[] args)
            {
                var argValues = SqExpressionParameters.Create(args).Values;
                return func.Invoke((RuntimeExpression)argValues[0], (TArg1)argValues[1], (TArg2)argValues[2], (TArg3)argValues[3], (TArg4)argValues[4], (TArg5)argValues[5], (TArg6)argValues[6], (TArg7)argValues[7], (TArg8)argValues[8], (TArg9)argValues[9]);
            }
        }

        /// <summary>
        /// Indexed by generic parameter count minus one. Slot 0 holds CompileLambda&lt;TResult&gt;,
        /// and slot 9 holds the overload with nine arguments besides the RuntimeExpression.
        /// </summary>
        static MethodInfo[] methods = new MethodInfo[10];

        static ExpressionEngine()
        {

            // The generic factories are found by name, so renaming them or changing their return
            // type drops them from the table and leaves null slots.
            foreach (MethodInfo method in typeof(ExpressionEngine).GetMethods(BindingFlags.NonPublic | BindingFlags.Static))
            {
                // The generic-definition and return-type checks exclude the non-generic
                // CompileLambda(LambdaExpression, ...) overload, which shares the name but returns
                // a Func.
                if (method.Name == "CompileLambda" && method.IsGenericMethodDefinition && method.ReturnType == typeof(ICompiledExpression))
                {
                    var args = method.GetGenericArguments();
                    // Each overload has a distinct generic parameter count, so each one lands in
                    // its own slot without overwriting another.
                    methods[args.Length - 1] = method;
                }
            }
        }

        /// <summary>
        /// The lambda's parameter list and order come from context.Parameters, not from the
        /// expression text.
        /// </summary>
        internal static LambdaExpression ParseLambda(Type resultType, string expression, SqExpressionFormat format, ExpressionParseContext context)
        {
            return Expression.Lambda(Parse(resultType, expression, format, context), context.Parameters);
        }

        internal static Func<object[], object> CompileLambda(LambdaExpression lambda, ExpressionParseContext context)
        {
            // The tree is compiled once here, and the returned function reuses this delegate on
            // every call.
            Delegate func = lambda.Compile();
            // For a Func delegate the type arguments are the parameter types followed by the
            // result type. For example, Func<RuntimeExpression, int, string> yields
            // [RuntimeExpression, int, string].
            var types = lambda.Type.GetGenericArguments();
            // When this count exceeds the table's length, the untyped DynamicInvoke wrapper is
            // used instead of a typed factory.
            if (types.Length - 1 > methods.Length)
            {
                return new CompiledExpression(func).Invoke;
            }
            else
            {
                // Drops the leading RuntimeExpression type and keeps the argument types plus the
                // result type as the factory's generic arguments. In the example above,
                // compiledTypes is [int, string] with length 2, which selects slot 1,
                // CompileLambda<TArg1, TResult>.
                var compiledTypes = new Type[types.Length - 1];
                for (int i = 1; i < types.Length; i++)
                {
                    compiledTypes[i-1] = types[i];
                }
                // Reflection is used only once per compilation, to close and call the factory; the
                // returned Invoke then calls the typed delegate directly. This relies on the
                // lambda's first parameter being RuntimeExpression, because the factory's Func
                // parameter requires it and the reflective call throws otherwise.
                return ((ICompiledExpression)methods[compiledTypes.Length - 1].MakeGenericMethod(compiledTypes).Invoke(null, new object[] { func })).Invoke;
            }
        }

        /// <summary>
        /// Accepts either a ready lambda or a bare body. A bare body is closed over
        /// context.Parameters just as ParseLambda does, so both paths produce the same parameter
        /// list.
        /// </summary>
        internal static Func<object[], object> CompileExpression(Expression e, ExpressionParseContext context)
        {
            if (e.NodeType == ExpressionType.Lambda)
            {
                return CompileLambda((LambdaExpression)e, context);
            }
            else
            {
                return CompileLambda(Expression.Lambda(e, context.Parameters), context);
            }
        }

        /// <summary>
        /// These factories are the methods the static constructor collects. Each one only fixes the
        /// generic types, so a reflective call can construct the matching typed wrapper.
        /// </summary>
        static ICompiledExpression CompileLambda<TResult>(Func<RuntimeExpression, TResult> func)
        {
            return new CompiledExpression<TResult>(func);
        }

        static ICompiledExpression CompileLambda<TArg1, TResult>(Func<RuntimeExpression, TArg1, TResult> func)
        {
            return new CompiledExpression<TArg1, TResult>(func);
        }

        static ICompiledExpression CompileLambda<TArg1, TArg2, TResult>(Func<RuntimeExpression, TArg1, TArg2, TResult> func)
        {
            return new CompiledExpression<TArg1, TArg2, TResult>(func);
        }

        static ICompiledExpression CompileLambda<TArg1, TArg2, TArg3, TResult>(Func<RuntimeExpression, TArg1, TArg2, TArg3, TResult> func)
        {
            return new CompiledExpression<TArg1, TArg2, TArg3, TResult>(func);
        }

        static ICompiledExpression CompileLambda<TArg1, TArg2, TArg3, TArg4, TResult>(Func<RuntimeExpression, TArg1, TArg2, TArg3, TArg4, TResult> func)
        {
            return new CompiledExpression<TArg1, TArg2, TArg3, TArg4, TResult>(func);
        }

        static ICompiledExpression CompileLambda<TArg1, TArg2, TArg3, TArg4, TArg5, TResult>(Func<RuntimeExpression, TArg1, TArg2, TArg3, TArg4, TArg5, TResult> func)
        {
            return new CompiledExpression<TArg1, TArg2, TArg3, TArg4, TArg5, TResult>(func);
        }

        static ICompiledExpression CompileLambda<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TResult>(Func<RuntimeExpression, TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TResult> func)
        {
            return new CompiledExpression<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TResult>(func);
        }

        static ICompiledExpression CompileLambda<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TResult>(Func<RuntimeExpression, TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TResult> func)
        {
            return new CompiledExpression<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TResult>(func);
        }

        static ICompiledExpression CompileLambda<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TResult>(Func<RuntimeExpression, TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TResult> func)
        {
            return new CompiledExpression<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TResult>(func);
        }

        static ICompiledExpression CompileLambda<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TArg9, TResult>(Func<RuntimeExpression, TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TArg9, TResult> func)
        {
            return new CompiledExpression<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TArg9, TResult>(func);
        }

        /// <summary>
        /// Selects the parser by format. The four string formats share StringExpressionParser,
        /// differ only in the StringExpressionFormat passed, and do not receive resultType. Any
        /// other format goes to ExpressionParser, which does receive it.
        /// </summary>
        static Expression Parse(Type resultType, string expression, SqExpressionFormat format, ExpressionParseContext context)
        {
            switch (format)
            {
                case SqExpressionFormat.String:
                    StringExpressionParser sp = new StringExpressionParser(expression, context, StringExpressionFormat.String);
                    return sp.Parse();

                case SqExpressionFormat.XmlString:
                    StringExpressionParser xp = new StringExpressionParser(expression, context, StringExpressionFormat.Xml);
                    return xp.Parse();

                case SqExpressionFormat.HtmlString:
                    StringExpressionParser hp = new StringExpressionParser(expression, context, StringExpressionFormat.Html);
                    return hp.Parse();

                case SqExpressionFormat.JsonString:
                    StringExpressionParser jp = new StringExpressionParser(expression, context, StringExpressionFormat.Json);
                    return jp.Parse();

                // Any SqExpressionFormat value not listed above falls through to the general
                // parser, which parses toward resultType.
                default:
                    ExpressionParser p = new ExpressionParser(context);
                    return p.Parse(expression, resultType);
            }
        }
    }
}
