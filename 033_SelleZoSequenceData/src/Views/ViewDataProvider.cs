using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Views.Data
{
	/// <summary>
	/// Base of the data providers behind views: holds the database provider built from the
	/// provider's configuration (Initialize must run before any query).
	/// </summary>
	public abstract class ViewDataProvider : IDataProvider
	{
		private DataProvider provider;

		protected DataProvider Provider
		{
			get { return provider; }
		}

		public virtual void Initialize(NameValueCollection config)
		{
			provider = DataProviderFactory.Create(config);
		}

		protected DbCommand CreateCommandByCommandType(CommandType commandType, string commandText)
		{
			return provider.CreateCommandByCommandType(commandType, commandText);
		}
	}
}
