/*
 * Shared helpers for event-log error reporting, flat XML building, date parsing and formatting,
 * and mapping SQL type names to DbType. LogError, FormatDateIn and FormatDateOut swallow their own
 * exceptions and hand back a fallback or nothing instead.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Data;
using System.Xml;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Configuration;
using System.Globalization;
using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Monitoring
{
	public static class Util
	{
		/// <summary>
		/// Writes to the event source named by the EventSourceName app setting with event id 110; a
		/// failure while logging is swallowed.
		/// </summary>
		internal static void LogError(Exception ex, string Class, string Method)
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("Sequence Log Listener has encountered an exception. \n");
				sb.AppendFormat("Exception was thrown from class: {0}\n", Class);
				sb.AppendFormat("By method: {0}\n", Method);
				sb.AppendFormat("Description: {0}\n", ex.Message);
				sb.AppendFormat("Source:{0}\n", ex.Source);

				EventLog.WriteEntry(ConfigurationSettings.AppSettings["EventSourceName"], sb.ToString(), EventLogEntryType.Error, 110);
			}
			catch { }
		}

		/// <summary>
		/// Builds a root element with one nodes child per row, where row i's string y becomes
		/// element elemName[y]. Each row needs at least elemName.Length entries. Example: Titles,
		/// Title, {Text, Language} and row {Hi, 3} give Titles holding one Title with Text Hi and
		/// Language 3.
		/// </summary>
		public static string CreateXml(string root, string nodes, string[] elemName, List<List<string>> value)
		{
			XmlDataDocument xmlDoc = new XmlDataDocument();
			XmlElement xmlElement = xmlDoc.CreateElement(root);
			xmlDoc.AppendChild(xmlElement);
			XmlNode mainNode = xmlDoc.FirstChild;

			for (int i = 0; i < value.Count; i++)
			{
				xmlElement = xmlDoc.CreateElement(nodes);

				for (int y = 0; y < elemName.Length; y++)
				{
					// Null values are skipped only under a Charts root; any other root still gets
					// an element for them.
					if (value[i][y] != null || root != "Charts")
					{
						XmlElement el = xmlDoc.CreateElement(elemName[y]);
						el.InnerText = value[i][y];
						xmlElement.AppendChild(el);
					}
				}

				mainNode.AppendChild(xmlElement);
			}

			return xmlDoc.InnerXml;
		}

		/// <summary>
		/// The format is the current globalization date format, plus " HH:mm" when withTime is set.
		/// Unparsable input returns 1/1/0001, so callers must test for that value.
		/// </summary>
		public static DateTime FormatDateIn(string crtDate, Boolean withTime)
		{
			DateTime crt = new DateTime(1, 1, 1);
			string format = GlobalizationInfo.Current.DateFormat;

			try
			{
				if (withTime)
				{
					format += " HH:mm";
				}

				crt = DateTime.ParseExact(
					crtDate,
					format,
					GlobalizationInfo.Current.Culture,
					DateTimeStyles.AssumeLocal);
			}
			catch { }

			return crt;
		}

		public static string FormatDateOut(DateTime crtDate, Boolean withTime)
		{
			String crt = String.Empty;

			try
			{
				// This uses the thread culture's short date pattern, not GlobalizationInfo.
				crt = crtDate.ToShortDateString();

				if (withTime)
				{
					crt += (" " + crtDate.ToString("HH:mm"));
				}
			}
			catch {}

			return crt;
		}

		#region "SqlDAAB"

		/// <summary>
		/// The lowercased name is tested by substring in order, and the first hit wins. For
		/// example, bigint and tinyint give Int32, smalldatetime gives DateTime, and an unmatched
		/// name falls back to String.
		/// </summary>
		internal static DbType GetDbType( string type )
		{
			string extractedType = type.ToLower();

			if( extractedType.IndexOf( "int" ) != -1 )
				return DbType.Int32;

			if( extractedType.IndexOf( "binary" ) != -1 )
				return DbType.Binary;

			if( extractedType.IndexOf( "bit" ) != -1 )
				return DbType.Byte;

			if( extractedType.IndexOf( "char" ) != -1 || extractedType.IndexOf( "text" ) != -1 )
				return DbType.String;

			if( extractedType.IndexOf( "xml" ) != -1 )
				return DbType.Xml;

			if( extractedType.IndexOf( "date" ) != -1 || extractedType.IndexOf( "time" ) != -1 )
				return DbType.DateTime;

			if( extractedType.IndexOf( "uniqueidentifier" ) != -1 )
				return DbType.Guid;

			if( extractedType.IndexOf( "decimal" ) != -1 || extractedType.IndexOf( "float" ) != -1 ||
				extractedType.IndexOf( "numeric" ) != -1 || extractedType.IndexOf( "real" ) != -1 )
				return DbType.Decimal;

			if( extractedType.IndexOf( "money" ) != -1 )
				return DbType.Double;

			return DbType.String;
		}

		#endregion

	}
}
