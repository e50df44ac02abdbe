using System.Data;
using System.Data.Common;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Administration.Data.Sql
{
	/// <summary>
	/// The provider builds parameters and reads their values in the form
	/// <c>Provider.AddInParameter(command, ...)</c>; the data layer holds these on the command itself
	/// (<see cref="DataProviderExtensions"/>) and on the parameter (<see cref="DbExtensions"/>).
	/// </summary>
	internal static class DataProviderCommandExtensions
	{
		public static void AddInParameter(this DataProvider provider, DbCommand command, string name, DbType dbType, object value)
		{
			command.AddInParameter(name, dbType, value);
		}

		public static void AddInParameter(this DataProvider provider, DbCommand command, string name, DbType dbType, int size, object value)
		{
			command.AddInParameter(name, dbType, size, value);
		}

		public static void AddParameter(this DataProvider provider, DbCommand command, string name, DbType dbType, int size, ParameterDirection direction,
		                                string sourceColumn, DataRowVersion sourceVersion, object value)
		{
			command.AddParameter(name, dbType, size, direction, sourceColumn, sourceVersion, value);
		}

		public static T GetValue<T>(this DataProvider provider, IDataParameter parameter)
		{
			return parameter.GetValue<T>();
		}
	}
}
