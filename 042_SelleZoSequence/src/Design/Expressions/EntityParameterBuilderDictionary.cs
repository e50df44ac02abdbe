using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Design.Web.UI.Extensions.DataModel;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Expressions
{
	/// <summary>
	/// Represents an dictionary of key/values that uses an EntityQueryTypeBuilder to run time expression optimizations.
	/// </summary>
	[Designer(typeof(EntityParameterBuilderExpressionTreeDesigner), typeof(IExpressionTreeDesigner))]
	public class EntityParameterBuilderDictionary : IDictionary<string, object>
	{
		private IDictionary<string, object> innerDictionary;
		private bool isReadonly;
		private ICollection<EntityParameterBuilder> parameters;
		private string queryName;

		public EntityParameterBuilderDictionary(ICollection<EntityParameterBuilder> parameters, string queryName)
			: this(new Dictionary<string, object>(), parameters, queryName)
		{
		}

		public EntityParameterBuilderDictionary(IDictionary<string, object> innerDictionary, ICollection<EntityParameterBuilder> parameters, string queryName)
		{
			this.queryName = queryName;
			this.parameters = parameters;

			this.innerDictionary = innerDictionary;
			// Both constructors leave the dictionary read-only, so every mutating member throws;
			// values can only come from the passed inner dictionary.
			this.isReadonly = true;
		}

		public ICollection<EntityParameterBuilder> Parameters => this.parameters;
		public string QueryName => this.queryName;

		#region IDictionary<String,Object> Members

		/// <summary>
		/// Adds an element with the specified key and value to the IDictionary<TKey, TValue> .
		/// </summary>
		/// <param name="key">The object to use as the key of the element to add.</param>
		/// <param name="value">The object to use as the value of the element to add.</param>
		public void Add(string key, object value)
		{
			// Every mutating member checks state first, so the inner dictionary is never changed
			// through this wrapper.
			ValidateState();
			innerDictionary.Add(key, value);
		}

		/// <summary>
		/// Determines whether the IDictionary<TKey, TValue> contains an element with the specified key.
		/// </summary>
		/// <param name="key">The key to locate in the IDictionary<TKey, TValue> .</param>
		/// <returns>true if the IDictionary<TKey, TValue> contains an element with the key; otherwise, false.</returns>
		public bool ContainsKey(string key)
		{
			return innerDictionary.ContainsKey(key);
		}

		/// <summary>
		/// Gets an ICollection<T> containing the keys of the IDictionary<TKey, TValue> .
		/// </summary>
		public ICollection<string> Keys => innerDictionary.Keys;

		/// <summary>
		/// Removes the element with the specified key from the IDictionary<TKey, TValue> .
		/// </summary>
		/// <param name="key">The key of the element to remove.</param>
		/// <returns>
		/// true if the element is successfully removed; otherwise, false.  This method also returns false if key was not found in the original IDictionary<TKey, TValue> .
		/// </returns>
		public bool Remove(string key)
		{
			ValidateState();
			return innerDictionary.Remove(key);
		}

		/// <summary>
		/// Gets the value associated with the specified key.
		/// </summary>
		/// <param name="key">The key whose value to get.</param>
		/// <param name="value">When this method returns, the value associated with the specified key, if the key is found; otherwise, the default value for the type of the value parameter. This parameter is passed uninitialized.</param>
		/// <returns>
		/// true if the object that implements IDictionary<TKey, TValue> contains an element with the specified key; otherwise, false.
		/// </returns>
		public bool TryGetValue(string key, out object value)
		{
			return innerDictionary.TryGetValue(key, out value);
		}

		/// <summary>
		/// Gets an ICollection<T> containing the values in the IDictionary<TKey, TValue> .
		/// </summary>
		public ICollection<object> Values => innerDictionary.Values;


		#endregion

		#region IDictionary<String,Object> Members

		public object this[string key]
		{
			// Runs when an expression indexes this dictionary; for example, p["Id"] with an Int32
			// parameter becomes a conversion to Int32.
			[EntityParameterBuilderExpressionNormalizer]
			get
			{
				return innerDictionary[key];
			}
			set
			{
				ValidateState();
				innerDictionary[key] = value;
			}
		}

		private class EntityParameterBuilderExpressionNormalizer : ExpressionNormalizerAttribute
		{
			public override Expression Normalize(Expression expression, ExpressionParseContext context)
			{
				// Without a runtime expression or a constant key, the expression is returned
				// unchanged.
				RuntimeExpression expr = context.RuntimeExpr;
				if (expr != null)
				{
					// The cast assumes the normalizer is attached only to this indexer getter,
					// which is always a method call.
					MethodCallExpression methodCallExpression = (MethodCallExpression)expression;
					ConstantExpression parameterExpression = methodCallExpression.Arguments[0] as ConstantExpression;
					if (parameterExpression != null)
					{
						EntityParameterBuilderDictionary input = expr.Input as EntityParameterBuilderDictionary;
						if (input != null)
						{
							Type parameterType = GetParameterType(parameterExpression, input);
							return Expression.Convert(expression, parameterType);
						}
					}
				}
				return expression;
			}

			private Type GetParameterType(ConstantExpression expression, EntityParameterBuilderDictionary input)
			{
				// A parameter name missing from the query throws instead of falling back to
				// object; a duplicate name also throws, because SingleOrDefault allows at most one
				// match.
				EntityParameterBuilder parameter = input.Parameters.SingleOrDefault(p => p.Name == expression.Value.ToString());
				if (parameter == null)
					throw new InvalidOperationException(string.Format("The query '{0}' does not contains a parameter named '{1}'.", input.QueryName, expression.Value.ToString()));
				// Nullable parameters map to nullable types, so the conversion keeps null values.
				return EntityTypeKindConverter.GetType(parameter.TypeKind, parameter.Nullable);
			}
		}

		#endregion

		#region ICollection<KeyValuePair<String,Object>> Members

		/// <summary>
		/// Adds an item to the <see cref="T:System.Collections.Generic.ICollection`1" />.
		/// </summary>
		/// <param name="item">The object to add to the <see cref="T:System.Collections.Generic.ICollection`1" />.</param>
		public void Add(KeyValuePair<string, object> item)
		{
			ValidateState();
			innerDictionary.Add(item);
		}

		/// <summary>
		/// Removes all items from the <see cref="T:System.Collections.Generic.ICollection`1" />.
		/// </summary>
		public void Clear()
		{
			ValidateState();
			innerDictionary.Clear();
		}

		/// <summary>
		/// Determines whether the <see cref="T:System.Collections.Generic.ICollection`1" /> contains a specific value.
		/// </summary>
		/// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.ICollection`1" />.</param>
		/// <returns>
		/// true if <paramref name="item" /> is found in the <see cref="T:System.Collections.Generic.ICollection`1" />; otherwise, false.
		/// </returns>
		public bool Contains(KeyValuePair<string, object> item)
		{
			return innerDictionary.Contains(item);
		}

		/// <summary>
		/// Copies to.
		/// </summary>
		/// <param name="array">The array.</param>
		/// <param name="arrayIndex">Index of the array.</param>
		public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
		{
			innerDictionary.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Gets the number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1" />.
		/// </summary>
		/// <returns>
		/// The number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1" />.
		/// </returns>
		public int Count => innerDictionary.Count;

		/// <summary>
		/// Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1" /> is read-only.
		/// </summary>
		/// <returns>
		/// true if the <see cref="T:System.Collections.Generic.ICollection`1" /> is read-only; otherwise, false.
		/// </returns>
		public bool IsReadOnly => isReadonly;

		/// <summary>
		/// Removes the first occurrence of a specific object from the <see cref="T:System.Collections.Generic.ICollection`1" />.
		/// </summary>
		/// <param name="item">The object to remove from the <see cref="T:System.Collections.Generic.ICollection`1" />.</param>
		/// <returns>
		/// true if <paramref name="item" /> was successfully removed from the <see cref="T:System.Collections.Generic.ICollection`1" />; otherwise, false. This method also returns false if <paramref name="item" /> is not found in the original <see cref="T:System.Collections.Generic.ICollection`1" />.
		/// </returns>
		public bool Remove(KeyValuePair<string, object> item)
		{
			ValidateState();
			return innerDictionary.Remove(item);
		}

		#endregion

		#region IEnumerable<KeyValuePair<String,Object>> Members

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Collections.Generic.IEnumerator`1" /> that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
		{
			return innerDictionary.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return innerDictionary.GetEnumerator();
		}

		#endregion


		/// <summary>
		/// Throws through ThrowUtil when read-only.
		/// </summary>
		private void ValidateState()
		{
			if (isReadonly)
			{
				ThrowUtil.OperationOnReadOnlyItem();
			}
		}
	}
}
