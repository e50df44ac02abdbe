using System;
using System.Collections;
using System.Collections.Generic;

namespace SelleZo.Sequence.Views
{
	/// <summary>
	/// The records a view of engine data returns, read once in order.
	/// </summary>
	public class ObjectDataReader : IEnumerable<ObjectDataRecord>, IDisposable
	{
		private IEnumerable<ObjectDataRecord> records;

		public ObjectDataReader(IEnumerable<ObjectDataRecord> records)
		{
			this.records = records;
		}

		public IEnumerator<ObjectDataRecord> GetEnumerator()
		{
			if (records == null)
				throw new ObjectDisposedException(GetType().Name);

			return records.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Dispose()
		{
			var disposable = records as IDisposable;
			if (disposable != null)
				disposable.Dispose();
			records = null;
		}
	}

	/// <summary>
	/// One record of a view: its field values by field name.
	/// </summary>
	public partial class ObjectDataRecord
	{
		private readonly IDictionary<string, object> values;

		public ObjectDataRecord(IDictionary<string, object> values)
		{
			this.values = values;
		}

		/// <summary>
		/// The field's value; null when the record has no such field.
		/// </summary>
		public object this[string name]
		{
			get
			{
				object value;
				return values.TryGetValue(name, out value) ? value : null;
			}
		}

		/// <summary>
		/// The field's value as T: the default of T when the record has no such field or it is a
		/// database null (the designer's grids read their columns so).
		/// </summary>
		public T GetValue<T>(string name)
		{
			object value = this[name];
			if (value == null || Convert.IsDBNull(value))
				return default(T);
			return (T)value;
		}
	}
}
