using System.Collections;
using System.Collections.Generic;

namespace SelleZo.Sequence.Linq
{
	/// <summary>
	/// The rows of a view as a plain sequence (what an expression sees of a view), taken as they
	/// are when the sequence is made.
	/// </summary>
	public sealed class EntityQueryViewEnumerable<T> : IEnumerable<T>
	{
		private readonly EntityQueryView<T> view;
		private readonly EntityQueryViewData<T> data;

		internal EntityQueryViewEnumerable(EntityQueryView<T> view, EntityQueryViewData<T> data)
		{
			this.view = view;
			this.data = data;
		}

		public IEnumerator<T> GetEnumerator()
		{
			return this.data.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
