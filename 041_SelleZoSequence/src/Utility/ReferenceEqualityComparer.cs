/*
 * Keys hashed collections by identity. Equality uses ReferenceEquals and hashing uses
 * RuntimeHelpers.GetHashCode, which ignores GetHashCode overrides, so the two always agree. The
 * comparer holds no state, so one shared Instance serves all callers.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SelleZo.Sequence.Utility
{
	/// <summary>
	/// Compares by reference, whatever Equals the type defines.
	/// </summary>
	internal sealed class ReferenceEqualityComparer<T> : IEqualityComparer<T> where T : class
	{
		internal static readonly ReferenceEqualityComparer<T> Instance = new ReferenceEqualityComparer<T>();

		private ReferenceEqualityComparer()
		{
		}

		public bool Equals(T x, T y)
		{
			return ReferenceEquals(x, y);
		}

		public int GetHashCode(T obj)
		{
			return RuntimeHelpers.GetHashCode(obj);
		}
	}
}
