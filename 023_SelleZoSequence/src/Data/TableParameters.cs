using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Column values of one table row, keyed by column name (case-insensitive), ready for a table
	/// executor's insert or update. Subclasses register every column in EnsureParametersKey.
	/// </summary>
	public abstract class TableParameters
	{
		private IDictionary<string, object> parameters;

		public IDictionary<string, object> Parameters
		{
			get
			{
				if (parameters == null)
				{
					parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
					EnsureParametersKey();
				}
				return parameters;
			}
		}

		protected abstract void EnsureParametersKey();
	}
}
