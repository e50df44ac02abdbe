// Stand-in for ERPConnect's table reader (see R3Connection.cs). The stand-in system holds no
// data dictionary, so reading a table is answered as SAP answers for a table it lacks.
using System.Collections.Generic;
using System.Data;

namespace ERPConnect.Utils
{
	public class ReadTable
	{
		private readonly R3Connection connection;
		private readonly List<string> fields = new List<string>();

		public ReadTable(R3Connection connection)
		{
			this.connection = connection;
		}

		public string TableName { get; set; }

		public string WhereClause { get; set; }

		public DataTable Result { get; private set; }

		public void AddField(string name)
		{
			fields.Add(name);
		}

		public void Run()
		{
			connection.EnsureOpen();
			throw new ERPException("TABLE_NOT_AVAILABLE: table " + TableName + " does not exist in system " + StandInSystem.SystemId + ".");
		}
	}
}
