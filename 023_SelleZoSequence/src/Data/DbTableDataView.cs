using System.Collections;
using System.Data;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// The persisted rows of a data-bound activity as seen by expressions; a null view has no rows.
	/// </summary>
	public class DbTableDataView : IEnumerable
	{
		private readonly DataView view;

		public DbTableDataView(DataView view)
		{
			this.view = view;
		}

		public int Count => view == null ? 0 : view.Count;

		public DataRowView this[int index] => view[index];

		public IEnumerator GetEnumerator()
		{
			return view == null ? new DataRowView[0].GetEnumerator() : view.GetEnumerator();
		}
	}
}
