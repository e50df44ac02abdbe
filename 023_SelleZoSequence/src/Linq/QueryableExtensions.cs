using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;

namespace SelleZo.Sequence.Linq
{
    /// <summary>
    /// Represents the set of extensions methods for <seealso cref="System.Linq.IQueryable&lt;T&gt;"/> generic interface.
    /// </summary>
    public static class QueryableExtensions
    {
        /// <summary>
        /// Calculates the standard deviation of a sequence of <seealso cref="System.Decimal" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Decimal" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDev(this IQueryable<Decimal> source)
        {
            // This runs before source.Provider is read on the next line. Without it, a null source
            // would fail on that dereference with a NullReferenceException instead of going
            // through the guard, which is given the parameter's name.
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // MethodBase.GetCurrentMethod() yields the MethodInfo of this very overload, StDev
            // over IQueryable<Decimal>, so the call node names exactly the method the caller
            // invoked and the provider can recognise it by that MethodInfo. The line has to stay
            // inside the method it stands for. Moved into a shared helper, it would capture the
            // helper instead, and the provider would be handed a call it has no mapping for.
            // Execute evaluates at once and returns the scalar, unlike query operators that hand
            // back a new IQueryable. The extension method itself never computes anything; the
            // value, or null, comes from the provider.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of a sequence of <seealso cref="System.Decimal" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Decimal" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDev(this IQueryable<Decimal?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // The element type is Decimal?, so this is a different MethodInfo from the Decimal
            // overload, and a provider has to recognise each one on its own. The nullable return
            // does not tell you whether null elements are skipped or counted; that is decided
            // where the call is translated.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of the sequence of <seealso cref="System.Decimal" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDev<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Decimal>> selector)
        {
            // Both guards must come before the return line, because that line dereferences source
            // and quotes selector in one expression.
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // Checked after source and before Expression.Quote, so a null selector is reported by
            // name here and never reaches the expression factory.
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // GetCurrentMethod returns the open generic definition StDev<TSource>, and
            // Expression.Call rejects a method that still has generic parameters.
            // MakeGenericMethod therefore closes it over the caller's TSource first. The argument
            // array must follow the parameter order, source and then selector, with matching
            // types, or Expression.Call throws. Expression.Quote wraps the lambda so the node's
            // type is the parameter's Expression<Func<TSource, Decimal>>. That keeps the
            // projection as a tree the provider can translate, rather than a compiled delegate it
            // cannot see into.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of the sequence of <seealso cref="System.Decimal" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDev<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Decimal?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // The same closing and quoting as the Decimal selector overload, but the lambda
            // returns Decimal?. The quoted node is an Expression<Func<TSource, Decimal?>>, which
            // only this overload's parameter accepts.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of a sequence of <seealso cref="System.Double" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Double" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDev(this IQueryable<Double> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // The Double overload passes source.Expression unchanged. Any Where or Select already
            // applied to the query is part of that tree, so the aggregate runs over the filtered
            // rows, not over the whole table.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of a sequence of <seealso cref="System.Double" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Double" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDev(this IQueryable<Double?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // For Double? elements the call node names the nullable overload. The result type
            // stays Double? whether or not any element is null.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of the sequence of <seealso cref="System.Double" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDev<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Double>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // The selector's body is handed to the provider as data, so it must use only members
            // and operations the provider can translate. A projection that calls arbitrary .NET
            // methods may be refused at Execute, not here.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of the sequence of <seealso cref="System.Double" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDev<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Double?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Closed over TSource and quoted like the other selector overloads. The selector
            // returns Double?, so it may yield null per element; what that does to the aggregate
            // is up to the provider.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of a sequence of <seealso cref="System.Single" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Single" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDev(this IQueryable<Single> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // Single inputs still return Double?. The declared result is wider than the element
            // type, so callers get a double even when every input is a float.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of a sequence of <seealso cref="System.Single" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Single" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDev(this IQueryable<Single?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // This overload takes Single? elements, so it is a separate MethodInfo from the Single
            // overload, while the result type stays Double?.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of the sequence of <seealso cref="System.Single" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDev<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Single>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // The selector returns Single. MakeGenericMethod fixes TSource from the caller's
            // query, and the quoted node's type must be Expression<Func<TSource, Single>> for
            // Expression.Call to accept it.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of the sequence of <seealso cref="System.Single" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDev<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Single?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // This selector returns Single?. The quoted expression has to keep that nullable
            // return type, because a Single selector would bind to the neighbouring overload
            // instead.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of a sequence of <seealso cref="System.Int32" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Int32" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDev(this IQueryable<Int32> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // Whole-number input still gives a fractional result, because the value is computed as
            // Double?. For 1 and 2 the mean is 1.5 and the squared deviations sum to 0.5. The
            // sample standard deviation is sqrt(0.5 / 1) ≈ 0.707.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of a sequence of <seealso cref="System.Int32" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Int32" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDev(this IQueryable<Int32?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // The nullable Int32 overload. The call node carries IQueryable<Int32?> as its
            // argument type, which is how a provider tells it apart from the Int32 overload.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of the sequence of <seealso cref="System.Int32" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDev<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Int32>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // The Int32 selector overload. Passing null as the instance is required, because the
            // target is static and Expression.Call throws when an instance is given for a static
            // method.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }

        /// <summary>
        /// Calculates the standard deviation of the sequence of <seealso cref="System.Int32" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDev<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Int32?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Closes StDev<TSource> and quotes a selector returning Int32?. The generic arguments
            // and the quoted lambda type together pick out this overload among the four Int32
            // variants.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of a sequence of <seealso cref="System.Int64" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Int64" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDev(this IQueryable<Int64> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // Int64 values go in and Double? comes out. A result large enough to exceed what a
            // double represents exactly is rounded to the nearest double.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of a sequence of <seealso cref="System.Int64" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Int64" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDev(this IQueryable<Int64?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // The nullable Int64 overload, a distinct MethodInfo. The provider receives the query
            // tree with IQueryable<Int64?> as its source.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of the sequence of <seealso cref="System.Int64" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDev<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Int64>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // The selector returns Int64. The same reflection pattern applies: MakeGenericMethod
            // with the caller's TSource, then the quoted lambda as the second argument.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of the sequence of <seealso cref="System.Int64" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDev<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Int64?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // The Int64? selector overload. The array lists source.Expression first because the
            // method's first parameter is the source.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of a sequence of population <seealso cref="System.Decimal" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Decimal" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDevP(this IQueryable<Decimal> source)
        {
            // The guard precedes the Provider access, as in every overload here. A null source
            // never reaches the provider.
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // StDevP asks for the population form, which divides the squared deviations by n
            // rather than n − 1. For 2, 4, 4, 4, 5, 5, 7, 9 the mean is 5 and the squared
            // deviations sum to 32. That gives sqrt(32 / 8) = 2, where StDev gives sqrt(32 / 7) ≈
            // 2.138.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of a sequence of population <seealso cref="System.Decimal" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Decimal" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDevP(this IQueryable<Decimal?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // The nullable Decimal population overload. GetCurrentMethod captures StDevP, not
            // StDev, so the provider can choose the population aggregate from the method alone.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of the sequence of population <seealso cref="System.Decimal" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDevP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Decimal>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Population standard deviation over a Decimal projection. MakeGenericMethod closes
            // StDevP<TSource>, and the quote keeps the selector translatable.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of the sequence of population <seealso cref="System.Decimal" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDevP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Decimal?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // The Decimal? projection variant of StDevP. The quoted lambda's return type decides
            // which of the two Decimal selector overloads this node matches.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of a sequence of population <seealso cref="System.Double" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Double" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDevP(this IQueryable<Double> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // Population form over Double. With a single value the population deviation is 0,
            // because the mean equals that value and n is 1.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of a sequence of population <seealso cref="System.Double" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Double" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDevP(this IQueryable<Double?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // The Double? overload of StDevP. The element type in the tree is Nullable<Double>, so
            // a provider mapping Double alone will not recognise this call.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of the sequence of population <seealso cref="System.Double" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDevP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Double>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // The projection returns Double. The call node is StDevP<TSource> over the source tree
            // and the quoted selector, in that order.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of the sequence of population <seealso cref="System.Double" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDevP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Double?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // The projection returns Double?. The result of Execute is typed Double? to match this
            // method's return type.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of a sequence of population <seealso cref="System.Single" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Single" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDevP(this IQueryable<Single> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // Population standard deviation of Single values. The result is widened to Double? by
            // the method's declared return type.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of a sequence of population <seealso cref="System.Single" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Single" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDevP(this IQueryable<Single?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // The Single? variant of StDevP, a separate MethodInfo that the provider must map on
            // its own.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of the sequence of population <seealso cref="System.Single" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDevP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Single>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Single projection, population form. The quoted node's type must equal the parameter
            // type exactly for Expression.Call to bind it.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of the sequence of population <seealso cref="System.Single" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDevP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Single?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Single? projection, population form. MakeGenericMethod is needed because
            // GetCurrentMethod returns the open StDevP<TSource>.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of a sequence of population <seealso cref="System.Int32" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Int32" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDevP(this IQueryable<Int32> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // Population form over Int32. For 1 and 2 the squared deviations from 1.5 sum to 0.5,
            // so the result is sqrt(0.5 / 2) = 0.5, against ≈ 0.707 from StDev.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of a sequence of population <seealso cref="System.Int32" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Int32" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDevP(this IQueryable<Int32?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // The Int32? variant of StDevP. Nullable elements give a distinct call signature in
            // the expression tree.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of the sequence of population <seealso cref="System.Int32" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDevP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Int32>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Int32 projection. The selector is sent as a quoted tree, so the provider sees which
            // column or expression it reads.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }

        /// <summary>
        /// Calculates the standard deviation of the sequence of population <seealso cref="System.Int32" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDevP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Int32?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Int32? projection, population form. The arguments are source then quoted selector,
            // matching the parameter order.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of a sequence of population <seealso cref="System.Int64" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Int64" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDevP(this IQueryable<Int64> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // Population form over Int64. Inputs are whole numbers, while the result is a Double?
            // that may be fractional.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of a sequence of population <seealso cref="System.Int64" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Int64" /> values to calculate the standard deviation of.</param>
        /// <returns>The standard deviation of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? StDevP(this IQueryable<Int64?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // The Int64? variant of StDevP, recognised by the provider through its own MethodInfo.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of the sequence of population <seealso cref="System.Int64" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDevP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Int64>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Int64 projection, population form, closed over the caller's TSource before the call
            // node is built.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the standard deviation of the sequence of population <seealso cref="System.Int64" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the standard deviation of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The standard deviation of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? StDevP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Int64?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Int64? projection, population form. The quoted lambda's Int64? return type binds
            // this overload.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of <seealso cref="System.Decimal" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Decimal" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? Var(this IQueryable<Decimal> source)
        {
            // The guard comes first so the dereference of source on the next line never meets
            // null.
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // Var asks for the sample variance, the square of StDev's result. For 2, 4, 4, 4, 5,
            // 5, 7, 9 that is 32 / 7 ≈ 4.571. GetCurrentMethod captures Var, so the provider sees
            // a different method than StDev even though the bodies match.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of <seealso cref="System.Decimal" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Decimal" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? Var(this IQueryable<Decimal?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // The Decimal? variant of Var. The result type is Double?, so a decimal input does not
            // come back as a decimal.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of the sequence of <seealso cref="System.Decimal" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? Var<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Decimal>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // Checked before Expression.Quote receives the selector.
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Decimal projection, sample variance. MakeGenericMethod closes Var<TSource>, which
            // Expression.Call requires before it accepts the method.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the variance of the sequence of <seealso cref="System.Decimal" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? Var<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Decimal?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Decimal? projection, sample variance. The quoted node carries the
            // Expression<Func<TSource, Decimal?>> type of this overload's parameter.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of <seealso cref="System.Double" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Double" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? Var(this IQueryable<Double> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // Sample variance over Double. It is in squared units: values in metres give a
            // variance in square metres, while StDev stays in metres.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of <seealso cref="System.Double" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Double" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? Var(this IQueryable<Double?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // The Double? variant of Var, with its own MethodInfo in the tree.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of the sequence of <seealso cref="System.Double" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? Var<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Double>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Double projection, sample variance. The selector stays an expression tree rather
            // than a delegate, so the provider can fold it into the aggregate.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the variance of the sequence of <seealso cref="System.Double" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? Var<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Double?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Double? projection, sample variance, closed over TSource and quoted like its
            // siblings.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of <seealso cref="System.Single" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Single" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? Var(this IQueryable<Single> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // Sample variance over Single, with the result declared as Double?.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of <seealso cref="System.Single" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Single" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? Var(this IQueryable<Single?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // The Single? variant of Var, matched by the provider through its nullable element
            // type.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of the sequence of <seealso cref="System.Single" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? Var<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Single>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Single projection, sample variance. The argument array order must follow
            // Var<TSource>(source, selector).
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the variance of the sequence of <seealso cref="System.Single" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? Var<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Single?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Single? projection, sample variance. The quoted lambda's nullable return type
            // decides between this overload and the Single one.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of <seealso cref="System.Int32" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Int32" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? Var(this IQueryable<Int32> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // Sample variance over Int32. For 1 and 2 it is 0.5 / 1 = 0.5, a fractional result
            // from whole-number input.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of <seealso cref="System.Int32" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Int32" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? Var(this IQueryable<Int32?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // The Int32? variant of Var. The call node's argument is IQueryable<Int32?>.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of the sequence of <seealso cref="System.Int32" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? Var<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Int32>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Int32 projection, sample variance. A null instance is passed because Var<TSource> is
            // static.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }

        /// <summary>
        /// Calculates the variance of the sequence of <seealso cref="System.Int32" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? Var<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Int32?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Int32? projection, sample variance, closed over the caller's TSource.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of <seealso cref="System.Int64" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Int64" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? Var(this IQueryable<Int64> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // Sample variance over Int64. Squared deviations of large Int64 values can exceed the
            // Int64 range, and the result is declared as Double?.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of <seealso cref="System.Int64" /> values.
        /// </summary>
        /// <param name="source">A sequence of <seealso cref="System.Int64" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? Var(this IQueryable<Int64?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // The Int64? variant of Var, a distinct MethodInfo for the provider to map.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of the sequence of <seealso cref="System.Int64" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? Var<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Int64>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Int64 projection, sample variance, built from the closed Var<TSource> and the quoted
            // selector.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the variance of the sequence of <seealso cref="System.Int64" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? Var<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Int64?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Int64? projection, sample variance. Execute returns the provider's Double?
            // unchanged.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of population <seealso cref="System.Decimal" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Decimal" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? VarP(this IQueryable<Decimal> source)
        {
            // The guard precedes the provider access so a null source is rejected before any tree
            // is built.
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // VarP asks for the population variance, the square of StDevP's result. For 2, 4, 4,
            // 4, 5, 5, 7, 9 that is 32 / 8 = 4, against ≈ 4.571 from Var. The name captured here
            // is VarP, which is all that separates the two calls in the tree.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of population <seealso cref="System.Decimal" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Decimal" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? VarP(this IQueryable<Decimal?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // The Decimal? variant of VarP. Nullable elements give it a separate MethodInfo.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of the sequence of population <seealso cref="System.Decimal" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? VarP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Decimal>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Decimal projection, population variance. MakeGenericMethod closes VarP<TSource>
            // first.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the variance of the sequence of population <seealso cref="System.Decimal" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? VarP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Decimal?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Decimal? projection, population variance. The quoted selector keeps its nullable
            // return type.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of population <seealso cref="System.Double" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Double" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? VarP(this IQueryable<Double> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // Population variance over Double. For one value it is 0, since n is 1 and the only
            // deviation is 0.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of population <seealso cref="System.Double" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Double" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? VarP(this IQueryable<Double?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // The Double? variant of VarP, matched through its Nullable<Double> element type.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of the sequence of population <seealso cref="System.Double" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? VarP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Double>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Double projection, population variance. The quote lets the provider read the
            // selector's body.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the variance of the sequence of population <seealso cref="System.Double" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? VarP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Double?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Double? projection, population variance, with source and selector in parameter
            // order.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of population <seealso cref="System.Single" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Single" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? VarP(this IQueryable<Single> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // Population variance over Single, returned as Double?.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of population <seealso cref="System.Single" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Single" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? VarP(this IQueryable<Single?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // The Single? variant of VarP, with its own MethodInfo in the call node.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of the sequence of population <seealso cref="System.Single" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? VarP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Single>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Single projection, population variance. The quoted node must match
            // Expression<Func<TSource, Single>> exactly.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the variance of the sequence of population <seealso cref="System.Single" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? VarP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Single?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Single? projection, population variance, closed over the caller's TSource.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of population <seealso cref="System.Int32" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Int32" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? VarP(this IQueryable<Int32> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // Population variance over Int32. For 1 and 2 it is 0.5 / 2 = 0.25, while Var gives
            // 0.5.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of population <seealso cref="System.Int32" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Int32" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? VarP(this IQueryable<Int32?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // The Int32? variant of VarP. The provider distinguishes it by the nullable source
            // type.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of the sequence of population <seealso cref="System.Int32" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? VarP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Int32>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Int32 projection, population variance. A null instance is passed because the target
            // method is static.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }

        /// <summary>
        /// Calculates the variance of the sequence of population <seealso cref="System.Int32" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? VarP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Int32?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Int32? projection, population variance. The quoted lambda's return type binds this
            // overload.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of population <seealso cref="System.Int64" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Int64" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? VarP(this IQueryable<Int64> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // Population variance over Int64. The result is a Double?, not an Int64.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of a sequence of population <seealso cref="System.Int64" /> values.
        /// </summary>
        /// <param name="source">A sequence of population <seealso cref="System.Int64" /> values to calculate the variance of.</param>
        /// <returns>The variance of the sequence of values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> is null.</exception>
        public static Double? VarP(this IQueryable<Int64?> source)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            // The Int64? variant of VarP, a separate MethodInfo from the Int64 overload.
            return source.Provider.Execute<Double?>(Expression.Call(null, MethodBase.GetCurrentMethod() as MethodInfo, new Expression[] { source.Expression }));
        }
        
        /// <summary>
        /// Calculates the variance of the sequence of population <seealso cref="System.Int64" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? VarP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Int64>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Int64 projection, population variance, built from the closed VarP<TSource>.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
        
        /// <summary>
        /// Calculates the variance of the sequence of population <seealso cref="System.Int64" /> values that is obtained by invoking a projection function on each element of the input sequence.
        /// </summary>
        /// <param name="source">A sequence of values to calculate the variance of.</param>
        /// <param name="selector">A projection function to apply to each element.</param>
        /// /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <returns>The variance of the projected values.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source" /> or <paramref name="selector" /> is null.</exception>
        public static Double? VarP<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, Int64?>> selector)
        {
            Utility.Guard.ArgumentNotNull(nameof(source), source);
            Utility.Guard.ArgumentNotNull(nameof(selector), selector);
            // Int64? projection, population variance. As in every overload here, the provider's
            // Double? result is returned unchanged, including null.
            return source.Provider.Execute<Double?>(Expression.Call(null, (MethodBase.GetCurrentMethod() as MethodInfo).MakeGenericMethod(new Type[] { typeof(TSource) }), new Expression[] { source.Expression, Expression.Quote(selector) }));
        }
    }
}
