/*
 * Turns the return value of an invoked method into readers that expression code can walk, and
 * evaluates member names or braced expressions against the current item. CreateReader first
 * normalizes the return value, can then drill into an inner data source read from the first item,
 * and installs each reader it builds as the runtime expression's data source. Braced expressions
 * are compiled once into a dictionary shared by every binder of the same MethodDefinition, then
 * invoked against this binder's runtime expression.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic.Data
{
	internal sealed class MethodBinder
	{
		/// <summary>
		/// Two keys match when the expression text is ordinally equal and both types are the same,
		/// so one text used with different reader or instance types gets separate cache entries.
		/// </summary>
		class BinderCacheKey
		{
			private Type readerType;
			private Type type;
			private string expression;

			internal BinderCacheKey(Type readerType, Type type, string expression)
			{
				this.readerType = readerType;
				this.type = type;
				this.expression = expression;
			}

			public override bool Equals(object obj)
			{
				var key = obj as BinderCacheKey;

				if (key == null) return false;
				if (String.CompareOrdinal(this.expression, key.expression) != 0) return false;
				if (this.type != key.type) return false;
				if (this.readerType != key.readerType) return false;

				return true;
			}

			public override int GetHashCode() => readerType.GetHashCode() ^ type.GetHashCode() ^ expression.GetHashCode();
        }

		/// <summary>
		/// Two null keys are equal, a null and a non-null key are not, and a null key hashes to 0.
		/// </summary>
		class BinderCacheKeyComparer : IEqualityComparer<BinderCacheKey>
		{
			private BinderCacheKeyComparer() { }
			
			bool IEqualityComparer<BinderCacheKey>.Equals(BinderCacheKey x, BinderCacheKey y)
			{
				if (x != null)
				{
					return y != null && x.Equals(y);
				}
				// ReSharper disable once ConvertIfStatementToReturnStatement
				if (y != null) return false;

				return true;
			}

			int IEqualityComparer<BinderCacheKey>.GetHashCode(BinderCacheKey obj) => obj?.GetHashCode() ?? 0;

            internal static readonly BinderCacheKeyComparer Instance = new BinderCacheKeyComparer();
		}

		private MethodDataSourceDefinition definition;
		private RuntimeExpression runtimeExpression;
		private ExpressionParseContext parseContext;
		private IDictionary<BinderCacheKey, SqExpression> cache;
		private MethodInstance methodInstance;

		internal MethodBinder(MethodDataSourceDefinition definition, MethodInstance methodInstance, RuntimeExpression rt)
		{
			Guard.ArgumentNotNull(nameof(definition), definition);
			Guard.ArgumentNotNull(nameof(methodInstance), methodInstance);
			Guard.ArgumentNotNull(nameof(rt), rt);

			this.definition = definition;
			this.methodInstance = methodInstance;
			this.runtimeExpression = rt;
		}

		internal MethodDefinition MethodDefinition => definition.Method;

		internal MethodInstance MethodInstance => methodInstance;

		internal object GetMemberValue(IMethodDataReader reader, string expression)
		{
			Guard.ArgumentNotNull(nameof(reader), reader);
			Guard.ArgumentNotNullOrEmpty(nameof(expression), expression);

			return GetMemberValue(reader.GetType(), reader.Item, expression);
		}

		internal object GetExpressionValue(IMethodDataReader reader, string expression)
		{
			Guard.ArgumentNotNull(nameof(reader), reader);
			Guard.ArgumentNotNullOrEmpty(nameof(expression), expression);

			if (expression[0] == '{' && expression[expression.Length - 1] == '}')
			{
				expression = expression.Remove(0, 1).Remove(expression.Length - 2);
			}

			// typeof(void) stands in for the instance type because no item is involved, which
			// keeps these entries apart from GetMemberValue's entries for real item types.
			return GetExpressionValue(reader.GetType(), typeof(void), expression);
		}

		internal IMethodDataReader CreateReader()
		{
			object returnValue = NormalizeReturnValue(methodInstance.ReturnValue);
			IMethodDataReader reader = null;

			// The outer value is only used to reach the inner source: the member is read from its
			// first item alone, and an empty outer value yields an empty reader.
			if (returnValue != null && !String.IsNullOrEmpty(definition.InternalDataSource))
			{
				reader = CreateReaderInstance(returnValue);

				if(reader.MoveNext())
				{
					runtimeExpression.SetDataSource(reader);
					object ds = GetMemberValue(reader, definition.InternalDataSource);
					reader = CreateReaderInstance(ds);
				}
				else
				{
					reader = CreateReaderInstance(null);
				}

				runtimeExpression.SetDataSource(reader);
			}
			else
			{
				reader = CreateReaderInstance(returnValue);
			}

			return reader;
		}

		/// <summary>
		/// Only a return parameter carrying an ExpressionNormalizerAttribute changes the value: it
		/// is wrapped with its ParameterInfo, made the data source, and ds.ReturnValue is evaluated
		/// so the wrapper's normalizer can reshape it.
		/// </summary>
		private object NormalizeReturnValue(object returnValue)
		{
			if (returnValue != null)
			{
				ParameterInfo pi = methodInstance.MethodInfo.ReturnParameter;

				if (pi.IsDefined(typeof(ExpressionNormalizerAttribute), true))
				{
					MethodDataReturnValueWrapper ds = new MethodDataReturnValueWrapper(this.MethodDefinition, pi, returnValue);
					runtimeExpression.SetDataSource(ds);
					returnValue = GetExpressionValue(typeof(MethodDataReturnValueWrapper), returnValue.GetType(), "ds.ReturnValue");
				}
			}

			return returnValue;
		}

		/// <summary>
		/// A null value gives an empty MethodDataReader&lt;object, object&gt;; a non-primitive
		/// enumerable such as List&lt;int&gt; gives MethodDataReader&lt;List&lt;int&gt;, int&gt;
		/// over its elements; anything else gives a reader over a one-element array holding the
		/// value.
		/// </summary>
		private IMethodDataReader CreateReaderInstance(object data)
		{
			if (data == null)
			{
				return new MethodDataReader<object, object>(null, null, this);
			}

			Type readerType = data.GetType();
			IEnumerable ds;

			if (!TypeUtil.IsPrimitiveType(readerType) && TypeUtil.IsEnumerable(readerType))
			{
				readerType = typeof(MethodDataReader<,>).MakeGenericType(readerType, TypeUtil.GetEnumerableElementType(readerType));
				ds = (IEnumerable)data;
			}
			else
			{
				readerType = typeof(MethodDataReader<,>).MakeGenericType(readerType, readerType);
				ds = new object[] { data };
			}

			// The non-public constructor taking owner, IEnumerable and MethodBinder is used, so
			// the reader keeps this binder for later member lookups.
			IMethodDataReader instance = (IMethodDataReader)readerType
				.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { data.GetType(), typeof(IEnumerable), typeof(MethodBinder) }, null)
				.Invoke(new object[] { data, ds, this });

			// Each new reader replaces the data source, so the last reader built is what later
			// expressions see.
			runtimeExpression.SetDataSource(instance);

			return instance;
		}

		private object GetMemberValue(Type readerType, object instance, string expression)
		{
			if (instance == null) return null;

			// For "{a.b}" (length 5), Remove(0, 1) gives "a.b}" and Remove(3), using the original
			// length, gives "a.b".
			if (expression[0] == '{' && expression[expression.Length - 1] == '}')
			{
				expression = expression.Remove(0, 1).Remove(expression.Length - 2);
				return GetExpressionValue(readerType, instance.GetType(), expression);
			}
			else
			{
				// Plain names resolve on the item's runtime type, and an unknown name throws.
				MemberInfo mi = TypeUtil.GetPropertyOrField(instance.GetType(), expression);

				if (mi == null)
				{
					throw ThrowUtil.UnknownPropertyOrField(expression);
				}

				return TypeUtil.GetPropertyOrFieldValue(mi, instance);
			}
		}

		private object GetExpressionValue(Type readerType, Type instanceType, string expression)
		{
			EnsureCache();
			SqExpression exp = null;
			BinderCacheKey key = new BinderCacheKey(readerType, instanceType, expression);

			// Checked again under the lock so two threads never compile and Add the same key; the
			// first read is unlocked for speed, which the concurrent dictionary allows while another
			// thread adds.
			if (!cache.TryGetValue(key, out exp))
			{
				lock (cache)
				{
					if (!cache.TryGetValue(key, out exp))
					{
						exp = CreateCompiledExpression(readerType, expression);
						cache.Add(key, exp);
					}
				}
			}

			// The compiled expression is shared, but each call reads this binder's runtime
			// expression and its current data source.
			return exp.Invoke(runtimeExpression);
		}

		private SqExpression CreateCompiledExpression(Type readerType, string expression)
		{
			EnsureParseContext();
			parseContext.WellKnownTypes.Add(readerType);

			SqExpression exp = SqExpression.Object(expression);
			exp.Compile(parseContext);

			return exp;
		}

		private void EnsureParseContext()
		{
			if (parseContext == null)
			{
				// Created once per binder on first compile, bound to the runtime expression and
				// filtered through the method factory's reflector.
				parseContext = ExpressionParseContext.Create(runtimeExpression);
				parseContext.WellKnownTypeFilters.Add(new MethodDefinitionWellKnownTypeFilter(definition.Method.Factory.Reflector));
			}
		}

		private void EnsureCache()
		{
			// Double-checked under the definition's SyncRoot so concurrent binders of one
			// MethodDefinition end up sharing a single dictionary.
			if (cache == null)
			{
				cache = this.MethodDefinition.CompiledMethodState[typeof(MethodBinder)] as ConcurrentDictionary<BinderCacheKey, SqExpression>;

				if (cache == null)
				{
					lock (this.MethodDefinition.SyncRoot)
					{
						cache = this.MethodDefinition.CompiledMethodState[typeof(MethodBinder)] as ConcurrentDictionary<BinderCacheKey, SqExpression>;

						if (cache == null)
						{
							cache = new ConcurrentDictionary<BinderCacheKey, SqExpression>(BinderCacheKeyComparer.Instance);
							this.MethodDefinition.CompiledMethodState[typeof(MethodBinder)] = cache;
						}
					}
				}
			}
		}
	}
}
