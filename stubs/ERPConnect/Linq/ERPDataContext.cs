// Stand-in for ERPConnect's LINQ data context (see R3Connection.cs): the base of the generated SAP
// context classes, holding their connection.
using System;

namespace ERPConnect.Linq
{
	public abstract class ERPDataContext : IDisposable
	{
		private readonly R3Connection connection;

		protected ERPDataContext()
			: this(new R3Connection())
		{
		}

		protected ERPDataContext(string connectionString)
			: this(new R3Connection(connectionString))
		{
		}

		protected ERPDataContext(string host, int system, string username, string password, string language, string client)
			: this(new R3Connection { Host = host, SystemNumber = system, UserName = username, Password = password, Language = language, Client = client })
		{
		}

		/// <summary>
		/// Over HTTP (an ABAP web dispatcher): the URL's host is the application server.
		/// </summary>
		protected ERPDataContext(string httpUrl, string username, string password, string language, string client)
			: this(new R3Connection { Host = new Uri(httpUrl).Host, UserName = username, Password = password, Language = language, Client = client, Protocol = ClientProtocol.SOAP })
		{
		}

		private ERPDataContext(R3Connection connection)
		{
			this.connection = connection;
		}

		public R3Connection Connection
		{
			get { return connection; }
		}

		public void Dispose()
		{
			connection.Close();
		}
	}
}
