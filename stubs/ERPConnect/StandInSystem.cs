// The stand-in SAP system behind R3Connection (see R3Connection.cs): the function modules it holds
// run in process on the values of the call. It holds SAP's connection test module STFC_CONNECTION,
// which echoes the caller's text and reports who called, where and when.
using System;
using System.Globalization;

namespace ERPConnect
{
	internal static class StandInSystem
	{
		internal const string SystemId = "SQS";

		internal static RFCFunction CreateFunction(R3Connection connection, string name)
		{
			switch ((name ?? string.Empty).ToUpperInvariant())
			{
				case "STFC_CONNECTION":
					var function = new RFCFunction(connection, "STFC_CONNECTION", f => ConnectionTest(connection, f));
					function.Exports.Add("REQUTEXT", RFCTYPE.RFCTYPE_CHAR, 255, 0);
					function.Imports.Add("ECHOTEXT", RFCTYPE.RFCTYPE_CHAR, 255, 0);
					function.Imports.Add("RESPTEXT", RFCTYPE.RFCTYPE_CHAR, 255, 0);
					return function;

				default:
					throw new ERPException("FU_NOT_FOUND: function module " + name + " does not exist in system " + SystemId + ".");
			}
		}

		/// <summary>
		/// ECHOTEXT is REQUTEXT; RESPTEXT names the system, the date and time of the call and the
		/// caller's logon data.
		/// </summary>
		private static void ConnectionTest(R3Connection connection, RFCFunction function)
		{
			var request = function.Exports["REQUTEXT"].ParamValue as string ?? string.Empty;
			DateTime now = DateTime.Now;

			function.Imports["ECHOTEXT"].ParamValue = request;
			function.Imports["RESPTEXT"].ParamValue = string.Format(CultureInfo.InvariantCulture,
				"SAP R/3 Rel. stand-in   Sysid: {0}      Date: {1:yyyyMMdd}   Time: {1:HHmmss}   Logon_Data: {2}/{3}/{4}",
				SystemId, now, connection.Client, connection.UserName.ToUpperInvariant(), connection.Language.ToUpperInvariant());
		}
	}
}
