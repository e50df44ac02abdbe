using System.Collections.Generic;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Represents a provider of Database Fields
	/// </summary>
	public interface IDbDataFieldProvider
	{
		/// <summary>
		/// Gets the target DbFields
		/// </summary>
		/// <returns>Enumerator of DbFields</returns>
		IEnumerable<IDbDataField> GetFields();
	}
}
