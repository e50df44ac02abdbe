using System.Collections.Specialized;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Provides method for initialization of data provider
	/// </summary>
	public interface IDataProvider
	{
		/// <summary>
		/// Receives provider settings as name and value pairs.
		/// </summary>
		void Initialize(NameValueCollection config);
	}
}
