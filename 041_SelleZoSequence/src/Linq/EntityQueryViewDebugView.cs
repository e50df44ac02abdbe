using System.Diagnostics;
using System.Linq;

namespace SelleZo.Sequence.Linq
{
	/// <summary>
	/// Debugger view that shows the rows of a view as its entries.
	/// </summary>
	internal sealed class EntityQueryViewDebugView<T>
	{
		private readonly EntityQueryView<T> view;

		public EntityQueryViewDebugView(EntityQueryView<T> view)
		{
			this.view = view;
		}

		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		public T[] Items
		{
			get { return this.view.ToArray(); }
		}
	}
}
