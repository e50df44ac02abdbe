/*
 * Holds the named parameter values of an EntityQuery in a dictionary with a read-only switch. The
 * short constructor makes a case-insensitive dictionary, and AsReadOnly wraps that same dictionary
 * again with the switch on, so later writes through the writable wrapper still show through the
 * read-only one. Every mutating member calls ValidateState first; lookups, counts, copying and
 * enumeration go straight to the inner dictionary.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Collections.Generic;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Linq
{
	[SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface", Justification = "Because it implements two overloads of the IEnumerable<T> interface.")]
	[DebuggerDisplay("Count = {Count}")]
	[DebuggerTypeProxy(typeof(StringObjectDictionaryDebugView))]
	internal sealed class EntityQueryParametersDictionary : IDictionary<string, object>
	{
		/// <summary>
		/// This dictionary may be shared by several wrappers, so a write through any writable one
		/// is seen by all of them.
		/// </summary>
		private IDictionary<string, object> innerDictionary;
		private bool isReadOnly;
		private EntityQuery queryType;

		/// <summary>
		/// Keys compare with OrdinalIgnoreCase, so "Name" and "name" are one parameter, and Add
		/// with the second throws ArgumentException.
		/// </summary>
		internal EntityQueryParametersDictionary(EntityQuery queryType)
			: this(
				queryType,
				new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase),
				false/*isReadOnly*/)
		{
		}

		internal EntityQueryParametersDictionary(EntityQuery queryType, IDictionary<string, object> innerDictionary, bool isReadOnly)
		{
			this.queryType = queryType;
			// The given dictionary is stored as it is, not copied, and its own key comparison
			// applies.
			this.innerDictionary = innerDictionary;
			this.isReadOnly = isReadOnly;
		}

		internal EntityQuery QueryType
		{
			get
			{
				return this.queryType;
			}
		}

		internal EntityQueryParametersDictionary AsReadOnly()
		{
			// Only the flag differs; queryType and innerDictionary are the same references as this
			// wrapper's.
			return new EntityQueryParametersDictionary(this.queryType, this.innerDictionary, true/*isReadOnly*/);
		}

		public void Add(string key, object value)
		{
			this.ValidateState();
			this.innerDictionary.Add(key, value);
		}

		public bool ContainsKey(string key)
		{
			return this.innerDictionary.ContainsKey(key);
		}

		public ICollection<string> Keys
		{
			get
			{
				// Keys and Values come straight from the inner dictionary without the read-only
				// check.
				return this.innerDictionary.Keys;
			}
		}

		public bool Remove(string key)
		{
			this.ValidateState();
			return this.innerDictionary.Remove(key);
		}

		public bool TryGetValue(string key, out object value)
		{
			return this.innerDictionary.TryGetValue(key, out value);
		}

		public ICollection<object> Values
		{
			get
			{
				return this.innerDictionary.Values;
			}
		}

		public object this[string key]
		{
			[EntityQueryParameterExpressionNormalizer]
			get
			{
				// A missing key throws KeyNotFoundException from the default inner dictionary;
				// TryGetValue avoids that.
				return this.innerDictionary[key];
			}
			set
			{
				this.ValidateState();
				// The indexer adds a new key or overwrites an existing one, unlike Add, which
				// rejects duplicates.
				this.innerDictionary[key] = value;
			}
		}

		public void Add(KeyValuePair<string, object> item)
		{
			this.ValidateState();
			this.innerDictionary.Add(item);
		}

		public void Clear()
		{
			this.ValidateState();
			this.innerDictionary.Clear();
		}

		public bool Contains(KeyValuePair<string, object> item)
		{
			return this.innerDictionary.Contains(item);
		}

		public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
		{
			this.innerDictionary.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get
			{
				return this.innerDictionary.Count;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return this.isReadOnly;
			}
		}

		public bool Remove(KeyValuePair<string, object> item)
		{
			this.ValidateState();
			return this.innerDictionary.Remove(item);
		}

		public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
		{
			return this.innerDictionary.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.innerDictionary.GetEnumerator();
		}

		private void ValidateState()
		{
			// Mutators call this before touching the inner dictionary; for a read-only wrapper it
			// defers to ThrowUtil.OperationOnReadOnlyItem.
			if (this.isReadOnly)
			{
				ThrowUtil.OperationOnReadOnlyItem();
			}
		}
	}
}
