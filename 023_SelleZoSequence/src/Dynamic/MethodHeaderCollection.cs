/*
 * Gives read access, by name, to the headers of a method call; the collection is built from a
 * dictionary keyed by string or by MemberInfo. MemberInfo keys are stored under the member's Name.
 * Names are compared case-sensitively with the invariant culture. The indexer returns the stored
 * value, or null when the name is absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Reflection;
using SelleZo.Sequence.Dynamic.Data;

#pragma warning disable 1591

namespace SelleZo.Sequence.Dynamic
{
	public sealed class MethodHeaderCollection : NameObjectCollectionBase
	{
		/// <summary>
		/// Case-sensitive, so "Id" and "ID" are separate headers.
		/// </summary>
		static readonly IEqualityComparer comparer = StringComparer.Create(CultureInfo.InvariantCulture, false);

		private string[] keys;

		internal MethodHeaderCollection(IDictionary<string, object> headers)
			: base(comparer)
		{
			foreach (var item in headers)
				base.BaseAdd(item.Key, item.Value);

			// Keeps a snapshot of the keys taken right after filling.
			this.keys = base.BaseGetAllKeys();
		}

		internal MethodHeaderCollection(IDictionary<MemberInfo, object> headers)
			: base(comparer)
		{
			foreach (var item in headers)
				base.BaseAdd(item.Key.Name, item.Value);

			this.keys = base.BaseGetAllKeys();
		}

        public object this[string name]
			{ [Expressions.Compilation.MethodDefinitionExpressionNormalizer] get { return this.Get(name); } }
		
		private object Get(int index)
			{ return base.BaseGet(index); }

		private object Get(string name)
			{ return base.BaseGet(name); }

		private string GetKey(int index)
			{ return base.BaseGetKey(index); }
	}
}
