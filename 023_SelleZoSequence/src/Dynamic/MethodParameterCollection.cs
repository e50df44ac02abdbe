/*
 * Holds named parameter values for one method call, built from a dictionary keyed by string or by
 * ParameterInfo. ParameterInfo keys are stored under the parameter's Name. Names are compared
 * case-sensitively with the invariant culture, and the values keep the order in which they were
 * added. ToArray returns the values in that order for positional use. The indexer looks up a value
 * by name and returns null when the name is absent. In the debugger, a proxy shows each entry as a
 * name and value pair instead of the base collection's internals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using SelleZo.Sequence.Dynamic.Data;

#pragma warning disable 1591

namespace SelleZo.Sequence.Dynamic
{
	[DebuggerTypeProxy(typeof(MethodParameterCollectionDebugView))]
	[DebuggerDisplay("Count = {Count}")]
	public sealed class MethodParameterCollection : NameObjectCollectionBase
	{
		/// <summary>
		/// Case-sensitive invariant comparison, so parameter names must match exactly, for example
		/// "count" does not find "Count".
		/// </summary>
		static readonly IEqualityComparer comparer = StringComparer.Create(CultureInfo.InvariantCulture, false);

		private string[] keys;

		internal MethodParameterCollection(IDictionary<string, object> parameters)
			: base(comparer)
		{
			foreach (var item in parameters)
				base.BaseAdd(item.Key, item.Value);

			this.keys = base.BaseGetAllKeys();
		}

		internal MethodParameterCollection(IDictionary<ParameterInfo, object> parameters)
			: base(comparer)
		{
			// Values are added in the order the dictionary enumerates them, and that order is what
			// ToArray later reproduces.
			foreach (var item in parameters)
				base.BaseAdd(item.Key.Name, item.Value);

			this.keys = base.BaseGetAllKeys();
		}

        public object this[string name]
			{ [Expressions.Compilation.MethodDefinitionExpressionNormalizer] get { return this.Get(name); } }

		/// <summary>
		/// Yields the values stored in the base collection, in insertion order; callers that
		/// need argument positions rely on that order matching the parameter order they added.
		/// </summary>
		internal object[] ToArray()
		{
			return base.BaseGetAllValues();
		}

		private object Get(int index)
			{ return base.BaseGet(index); }

		private object Get(string name)
			{ return base.BaseGet(name); }

		private string GetKey(int index)
			{ return base.BaseGetKey(index); }

        /// <summary>
        /// Registered as the debugger proxy; it presents the collection as a flat array of entries.
        /// </summary>
        internal class MethodParameterCollectionDebugView
		{
			private MethodParameterCollection dictionary;
			
			public MethodParameterCollectionDebugView(MethodParameterCollection dictionary)
				{ this.dictionary = dictionary; }
			
			[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
			public KeyValuePair[] Items
			{
				get
				{
					// The array is sized to Count, and each value is fetched by its key through
					// the public indexer.
					var entries = new KeyValuePair[this.dictionary.Count];

					for (int i = 0; i < this.dictionary.Keys.Count; i++)
					{
						var key = this.dictionary.Keys[i];
						entries[i] = new KeyValuePair(key, this.dictionary[key]); ;
					}
					return entries;
				}
			}
		
			/// <summary>
			/// Shows each entry as its value under a "[name]" label, with a blank type column.
			/// </summary>
			[DebuggerDisplay("{Value}", Name = "[{Name}]", Type = " ")]
            internal class KeyValuePair
			{
				private object name;
				private object value;
				
				public KeyValuePair(object name, object value)
				{
					this.value = value;
					this.name = name;
				}
				
				public object Name
					{ get { return this.name; } }
				
				public object Value
					{ get { return this.value; } }
			}
		}
	}
}
