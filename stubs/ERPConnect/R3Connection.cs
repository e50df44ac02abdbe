// Stand-in for ERPConnect's R3Connection (the SAP client library part 074 calls; no registry serves
// it and no SAP system can be had). It reads the logon data of an ERPConnect connection string and
// opens a session with the stand-in system of StandInSystem.cs, which runs the function modules
// it holds in process.
using System;
using System.Collections.Generic;
using System.Text;

namespace ERPConnect
{
	public enum ClientProtocol
	{
		RFC,
		NWRFC,
		SOAP
	}

	public class R3Connection : IDisposable
	{
		private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private bool isOpen;

		public R3Connection()
		{
		}

		/// <summary>
		/// KEY=VALUE pairs separated by blanks (ASHOST, SYSNR, MSHOST, R3NAME, GROUP, USER, PASSWD,
		/// LANG, CLIENT); a value may be quoted with " or "".
		/// </summary>
		public R3Connection(string connectionString)
		{
			Parse(connectionString ?? string.Empty);
		}

		public ClientProtocol Protocol { get; set; }

		public string Host { get { return Get("ASHOST"); } set { values["ASHOST"] = value; } }

		public int SystemNumber
		{
			get { int number; return int.TryParse(Get("SYSNR"), out number) ? number : 0; }
			set { values["SYSNR"] = value.ToString("00"); }
		}

		public string MessageServer { get { return Get("MSHOST"); } set { values["MSHOST"] = value; } }

		public string UserName { get { return Get("USER"); } set { values["USER"] = value; } }

		public string Password { get { return Get("PASSWD"); } set { values["PASSWD"] = value; } }

		public string Language { get { return Get("LANG"); } set { values["LANG"] = value; } }

		public string Client { get { return Get("CLIENT"); } set { values["CLIENT"] = value; } }

		public bool IsOpen
		{
			get { return isOpen; }
		}

		/// <summary>
		/// Logs on: an application server or a message server, a user and a client are needed, as
		/// an SAP system asks for them.
		/// </summary>
		public void Open()
		{
			if (string.IsNullOrEmpty(Host) && string.IsNullOrEmpty(MessageServer))
				throw new ERPException("Partner host not specified: set ASHOST or MSHOST.");
			if (string.IsNullOrEmpty(UserName))
				throw new ERPException("Logon failed: no user name given.");
			if (string.IsNullOrEmpty(Client))
				throw new ERPException("Logon failed: no client given.");

			isOpen = true;
		}

		public void Open(bool loadBalancing)
		{
			Open();
		}

		public bool Ping()
		{
			return isOpen;
		}

		public void Close()
		{
			isOpen = false;
		}

		public void Dispose()
		{
			Close();
		}

		/// <summary>
		/// The function module's interface as the system declares it; an unknown name raises
		/// FU_NOT_FOUND.
		/// </summary>
		public RFCFunction CreateFunction(string name)
		{
			EnsureOpen();
			return StandInSystem.CreateFunction(this, name);
		}

		internal void EnsureOpen()
		{
			if (!isOpen)
				throw new ERPException("The connection is not open.");
		}

		private string Get(string key)
		{
			string value;
			return values.TryGetValue(key, out value) ? value : string.Empty;
		}

		private void Parse(string connectionString)
		{
			int i = 0;
			while (i < connectionString.Length)
			{
				while (i < connectionString.Length && char.IsWhiteSpace(connectionString[i]))
					i++;
				int equals = connectionString.IndexOf('=', i);
				if (equals < 0)
					break;

				string key = connectionString.Substring(i, equals - i).Trim();
				i = equals + 1;
				var value = new StringBuilder();
				if (i < connectionString.Length && connectionString[i] == '"')
				{
					while (i < connectionString.Length && connectionString[i] == '"')
						i++;
					while (i < connectionString.Length && connectionString[i] != '"')
						value.Append(connectionString[i++]);
					while (i < connectionString.Length && connectionString[i] == '"')
						i++;
				}
				else
				{
					while (i < connectionString.Length && !char.IsWhiteSpace(connectionString[i]))
						value.Append(connectionString[i++]);
				}

				if (key.Length > 0)
					values[key] = value.ToString();
			}
		}
	}

	public class ERPException : Exception
	{
		public ERPException(string message)
			: base(message)
		{
		}

		public ERPException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	/// <summary>
	/// The library's own licence: the serial number is kept, nothing is checked against it.
	/// </summary>
	public static class LIC
	{
		internal static string SerialNumber { get; private set; }

		public static void SetLic(string serialNumber)
		{
			SerialNumber = serialNumber;
		}
	}
}
