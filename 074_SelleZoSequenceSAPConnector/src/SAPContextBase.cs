namespace SelleZo.Sequence.SAPConnector {
	using ERPConnect.Linq;


	/// <summary>
	/// Provides a base class for generated code.
	/// </summary>
	[System.CLSCompliant(false)]
	public abstract class SAPContextBase : ERPDataContext {
		/// <summary>
		/// Creates a new SAPContextBase instance.
		/// </summary>
		public SAPContextBase() {
		}


		/// <summary>
		/// Creates a new SAPContextBase instance.
		/// </summary>
		/// <param name="connectionString">The connection string.</param>
		public SAPContextBase(string connectionString)
			: base(connectionString) {
		}


		/// <summary>
		/// Initializes a new SAPContextBase instance.
		/// </summary>
		/// <param name="host">Specifies the SAP host.</param>
		/// <param name="system">Specifies the SAP system number.</param>
		/// <param name="username">Specifies the SAP username.</param>
		/// <param name="password">Specifies the SAP password.</param>
		/// <param name="language">Specifies the SAP logon language.</param>
		/// <param name="client">Specifies the SAP client number.</param>
		public SAPContextBase(string host, int system, string username, string password, string language, string client)
			: base(host, system, username, password, language, client) {
		}


		/// <summary>
		/// Initializes a new SAPContextBase instance with the specified communication via HTTP Web Services.
		/// </summary>
		/// <param name="httpUrl">Specifies the HTTP URL of the ABAP Web Dispatcher.</param>
		/// <param name="username">Specifies the SAP username.</param>
		/// <param name="password">Specifies the SAP password.</param>
		/// <param name="language">Specifies the SAP logon language.</param>
		/// <param name="client">Specifies the SAP client number.</param>
		public SAPContextBase(string httpUrl, string username, string password, string language, string client)
			: base(httpUrl, username, password, language, client) {
		}
	}
}
