/*
 * Catalogue of sequence operator signatures available to expressions over enumerables. Each member
 * carries an attribute nested in AggregateExpressionNormalizer that names the operation it stands
 * for. Several members share one attribute, so aliases collapse onto a single operation.
 * Predicates are typed bool and selectors object or a numeric type, so each argument is a plain
 * expression of that type rather than a delegate. The numeric overloads let a selector's type pick
 * the matching signature and therefore the result type.
 */
using System.Collections;
using System.Collections.Generic;
using SelleZo.Sequence.Expressions.Compilation;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Expressions
{
    public interface IExpressionEnumerable
    {
		/// <summary>
		/// The bool parameter is the per-element condition; SkipWhile and TakeWhile below have the
		/// same shape.
		/// </summary>
		[AggregateExpressionNormalizer.Where]
		IEnumerable Where(bool predicate);

		[AggregateExpressionNormalizer.SkipWhile]
		IEnumerable SkipWhile(bool predicate);

		[AggregateExpressionNormalizer.TakeWhile]
		IEnumerable TakeWhile(bool predicate);

		[AggregateExpressionNormalizer.Reverse]
		IEnumerable Reverse();

		/// <summary>
		/// The selector is typed object, so any projection type fits; SelectMany, OrderBy,
		/// OrderByDescending and GroupBy are declared the same way.
		/// </summary>
		[AggregateExpressionNormalizer.Select]
		IEnumerable Select(object selector);
		
		[AggregateExpressionNormalizer.SelectMany]
		IEnumerable SelectMany(object selector);

		[AggregateExpressionNormalizer.Distinct]
		IEnumerable Distinct();

		/// <summary>
		/// Skip and Take take an int count, unlike SkipWhile and TakeWhile, which take a bool
		/// condition.
		/// </summary>
		[AggregateExpressionNormalizer.Skip]
		IEnumerable Skip(int count);

		[AggregateExpressionNormalizer.Take]
		IEnumerable Take(int count);
		
		[AggregateExpressionNormalizer.OrderBy]
		IEnumerable OrderBy(object selector);

		[AggregateExpressionNormalizer.OrderByDescending]
		IEnumerable OrderByDescending(object selector);

		[AggregateExpressionNormalizer.GroupBy]
		IEnumerable GroupBy(object selector);
        
		/// <summary>
		/// ElementAt and the At alias below carry the same attribute, so both map to one element-at
		/// operation with an int index.
		/// </summary>
		[AggregateExpressionNormalizer.ElementAt]
		object ElementAt(int index);
		
        [AggregateExpressionNormalizer.ElementAt]
        object At(int index);

        /// <summary>
        /// All four Last and LastOrDefault forms, with or without a predicate, carry the
        /// LastOrDefault attribute, so Last is tagged exactly like LastOrDefault.
        /// </summary>
        [AggregateExpressionNormalizer.LastOrDefault]
		object Last();

		[AggregateExpressionNormalizer.LastOrDefault]
		object LastOrDefault();

		[AggregateExpressionNormalizer.LastOrDefault]
		object Last(bool predicate);

		[AggregateExpressionNormalizer.LastOrDefault]
		object LastOrDefault(bool predicate);

		/// <summary>
		/// Follows the same pattern as Last: First and FirstOrDefault, with and without a
		/// predicate, all carry the FirstOrDefault attribute.
		/// </summary>
		[AggregateExpressionNormalizer.FirstOrDefault]
		object First();

		[AggregateExpressionNormalizer.FirstOrDefault]
		object FirstOrDefault();

		[AggregateExpressionNormalizer.FirstOrDefault]
		object First(bool predicate);

		[AggregateExpressionNormalizer.FirstOrDefault]
		object FirstOrDefault(bool predicate);

		/// <summary>
		/// Returns object[], so the element type is not carried in the signature.
		/// </summary>
		[AggregateExpressionNormalizer.ToArray]
		object[] ToArray();

		/// <summary>
		/// Any and Count each come with and without a bool predicate, while All has only the
		/// predicate form.
		/// </summary>
		[AggregateExpressionNormalizer.Any]
		bool Any();

		[AggregateExpressionNormalizer.Any]
		bool Any(bool predicate);

		[AggregateExpressionNormalizer.All]
		bool All(bool predicate);

		[AggregateExpressionNormalizer.Count]
		int Count();

		[AggregateExpressionNormalizer.Count]
		int Count(bool predicate);

		[AggregateExpressionNormalizer.LongCount]
		int LongCount();

		[AggregateExpressionNormalizer.LongCount]
		int LongCount(bool predicate);

		/// <summary>
		/// The parameterless Min, Max, Sum and Average forms return object, because no selector
		/// fixes the result type.
		/// </summary>
		[AggregateExpressionNormalizer.Min]
		object Min();

		/// <summary>
		/// Each typed overload pairs a selector type with the same result type: an int? selector
		/// matches Min(int?) and yields int?, while a decimal selector yields decimal. Max, Sum and
		/// Average repeat this pairing across int, long, float, double and decimal, each in plain
		/// and nullable form.
		/// </summary>
		[AggregateExpressionNormalizer.Min]
		int Min(int selector);

		[AggregateExpressionNormalizer.Min]
		int? Min(int? selector);

		[AggregateExpressionNormalizer.Min]
		long Min(long selector);

		[AggregateExpressionNormalizer.Min]
		long? Min(long? selector);

		[AggregateExpressionNormalizer.Min]
		float Min(float selector);

		[AggregateExpressionNormalizer.Min]
		float? Min(float? selector);

		[AggregateExpressionNormalizer.Min]
		double Min(double selector);

		[AggregateExpressionNormalizer.Min]
		double? Min(double? selector);

		[AggregateExpressionNormalizer.Min]
		decimal Min(decimal selector);

		[AggregateExpressionNormalizer.Min]
		decimal? Min(decimal? selector);

		[AggregateExpressionNormalizer.Max]
		object Max();

		[AggregateExpressionNormalizer.Max]
		int Max(int selector);

		[AggregateExpressionNormalizer.Max]
		int? Max(int? selector);

		[AggregateExpressionNormalizer.Max]
		long Max(long selector);

		[AggregateExpressionNormalizer.Max]
		long? Max(long? selector);

		[AggregateExpressionNormalizer.Max]
		float Max(float selector);

		[AggregateExpressionNormalizer.Max]
		float? Max(float? selector);

		[AggregateExpressionNormalizer.Max]
		double Max(double selector);

		[AggregateExpressionNormalizer.Max]
		double? Max(double? selector);

		[AggregateExpressionNormalizer.Max]
		decimal Max(decimal selector);

		[AggregateExpressionNormalizer.Max]
		decimal? Max(decimal? selector);

		[AggregateExpressionNormalizer.Sum]
		object Sum();

		[AggregateExpressionNormalizer.Sum]
		int Sum(int selector);

		[AggregateExpressionNormalizer.Sum]
		int? Sum(int? selector);

		[AggregateExpressionNormalizer.Sum]
		long Sum(long selector);

		[AggregateExpressionNormalizer.Sum]
		long? Sum(long? selector);

		[AggregateExpressionNormalizer.Sum]
		float Sum(float selector);

		[AggregateExpressionNormalizer.Sum]
		float? Sum(float? selector);

		[AggregateExpressionNormalizer.Sum]
		double Sum(double selector);

		[AggregateExpressionNormalizer.Sum]
		double? Sum(double? selector);

		[AggregateExpressionNormalizer.Sum]
		decimal Sum(decimal selector);

		[AggregateExpressionNormalizer.Sum]
		decimal? Sum(decimal? selector);

		[AggregateExpressionNormalizer.Average]
		object Average();

		[AggregateExpressionNormalizer.Average]
		int Average(int selector);

		[AggregateExpressionNormalizer.Average]
		int? Average(int? selector);

		[AggregateExpressionNormalizer.Average]
		long Average(long selector);

		[AggregateExpressionNormalizer.Average]
		long? Average(long? selector);

		[AggregateExpressionNormalizer.Average]
		float Average(float selector);

		[AggregateExpressionNormalizer.Average]
		float? Average(float? selector);

		[AggregateExpressionNormalizer.Average]
		double Average(double selector);

		[AggregateExpressionNormalizer.Average]
		double? Average(double? selector);

		[AggregateExpressionNormalizer.Average]
		decimal Average(decimal selector);

		[AggregateExpressionNormalizer.Average]
		decimal? Average(decimal? selector);

		/// <summary>
		/// StDev, StDevP, Var and VarP break that pairing: every overload returns double? whatever
		/// the selector type, so StDev(int) also gives double?.
		/// </summary>
		[AggregateExpressionNormalizer.StDev]
		double? StDev();

		[AggregateExpressionNormalizer.StDev]
		double? StDev(decimal selector);

		[AggregateExpressionNormalizer.StDev]
		double? StDev(decimal? selector);

		[AggregateExpressionNormalizer.StDev]
		double? StDev(double selector);

		[AggregateExpressionNormalizer.StDev]
		double? StDev(double? selector);

		[AggregateExpressionNormalizer.StDev]
		double? StDev(float selector);

		[AggregateExpressionNormalizer.StDev]
		double? StDev(float? selector);

		[AggregateExpressionNormalizer.StDev]
		double? StDev(int selector);

		[AggregateExpressionNormalizer.StDev]
		double? StDev(int? selector);

		[AggregateExpressionNormalizer.StDev]
		double? StDev(long selector);

		[AggregateExpressionNormalizer.StDev]
		double? StDev(long? selector);

		/// <summary>
		/// Has the same eleven overload shapes as StDev: a parameterless form plus five numeric
		/// selector types, each in plain and nullable form.
		/// </summary>
		[AggregateExpressionNormalizer.StDevP]
		double? StDevP();

		[AggregateExpressionNormalizer.StDevP]
		double? StDevP(decimal selector);

		[AggregateExpressionNormalizer.StDevP]
		double? StDevP(decimal? selector);

		[AggregateExpressionNormalizer.StDevP]
		double? StDevP(double selector);

		[AggregateExpressionNormalizer.StDevP]
		double? StDevP(double? selector);

		[AggregateExpressionNormalizer.StDevP]
		double? StDevP(float selector);

		[AggregateExpressionNormalizer.StDevP]
		double? StDevP(float? selector);

		[AggregateExpressionNormalizer.StDevP]
		double? StDevP(int selector);

		[AggregateExpressionNormalizer.StDevP]
		double? StDevP(int? selector);

		[AggregateExpressionNormalizer.StDevP]
		double? StDevP(long selector);

		[AggregateExpressionNormalizer.StDevP]
		double? StDevP(long? selector);

		/// <summary>
		/// Has the same eleven shapes as StDev, all returning double?.
		/// </summary>
		[AggregateExpressionNormalizer.Var]
		double? Var();

		[AggregateExpressionNormalizer.Var]
		double? Var(decimal selector);

		[AggregateExpressionNormalizer.Var]
		double? Var(decimal? selector);

		[AggregateExpressionNormalizer.Var]
		double? Var(double selector);

		[AggregateExpressionNormalizer.Var]
		double? Var(double? selector);

		[AggregateExpressionNormalizer.Var]
		double? Var(float selector);

		[AggregateExpressionNormalizer.Var]
		double? Var(float? selector);

		[AggregateExpressionNormalizer.Var]
		double? Var(int selector);

		[AggregateExpressionNormalizer.Var]
		double? Var(int? selector);

		[AggregateExpressionNormalizer.Var]
		double? Var(long selector);

		[AggregateExpressionNormalizer.Var]
		double? Var(long? selector);

		/// <summary>
		/// Has the same eleven shapes as StDev, all returning double?.
		/// </summary>
		[AggregateExpressionNormalizer.VarP]
		double? VarP();

		[AggregateExpressionNormalizer.VarP]
		double? VarP(decimal selector);

		[AggregateExpressionNormalizer.VarP]
		double? VarP(decimal? selector);

		[AggregateExpressionNormalizer.VarP]
		double? VarP(double selector);

		[AggregateExpressionNormalizer.VarP]
		double? VarP(double? selector);

		[AggregateExpressionNormalizer.VarP]
		double? VarP(float selector);

		[AggregateExpressionNormalizer.VarP]
		double? VarP(float? selector);

		[AggregateExpressionNormalizer.VarP]
		double? VarP(int selector);

		[AggregateExpressionNormalizer.VarP]
		double? VarP(int? selector);

		[AggregateExpressionNormalizer.VarP]
		double? VarP(long selector);

		[AggregateExpressionNormalizer.VarP]
		double? VarP(long? selector);
	}
}
