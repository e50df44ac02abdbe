/*
 * Wraps an IQueryable<T> and forwards enumeration, ElementType, Expression and Provider to it
 * unchanged, so queries built on the wrapper run on the wrapped provider. Last returns the final
 * element, or the default when the sequence is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.Linq
{
	[ExpressionDefaultMember("Last")]
	public sealed class EntityQueryViewQueryable<T> : IQueryable<T>
	{
		/// <summary>
		/// The wrapped query, set once by the constructor.
		/// </summary>
		private IQueryable<T> scope;

		internal EntityQueryViewQueryable(IQueryable<T> scope)
		{
			this.scope = scope;
		}

		[EntityPropertyExpressionNormalizer]
		public IEnumerable<object> Select(string propertyName)
		{
			return null;
		}

		internal object Last()
		{
			return scope.LastOrDefault();
		}

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return scope.GetEnumerator();
		}

		#endregion

		#region IEnumerable<T> Members

		public IEnumerator<T> GetEnumerator()
		{
			return scope.GetEnumerator();
		}

		#endregion

		#region IQueryable Members

		Type IQueryable.ElementType
		{
			get
			{
				return scope.ElementType;
			}
		}

		Expression IQueryable.Expression
		{
			get
			{
				return scope.Expression;
			}
		}

		IQueryProvider IQueryable.Provider
		{
			get
			{
				return scope.Provider;
			}
		}

		#endregion
	}
}
