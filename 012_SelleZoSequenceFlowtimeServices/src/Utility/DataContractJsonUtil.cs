/*
 * Parses WCF JSON dates of the Date(ticks) form through DataContractJsonSerializer, with a regex
 * pre-check and an optional no-throw mode.
 */
using System;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Json;

namespace SelleZo.Sequence.Flowtime.Services.Utility
{
	public static class DataContractJsonUtil
	{
		internal static DateTime DataContractDateTimeParse(string date)
		{
			return DataContractJsonDeserializer<DateTime>(date);
		}

		public static bool CanConvertToDateTime(object date)
		{
			if (date == null)
			{
				return false;
			}

			// Matches Date( with an optional minus, exactly 13 digits, an optional -0000 and a
			// closing bracket, anywhere in the text; 1234567890123 passes, 123 does not.
			string pattern = "Date\\(-?\\d{13}(-0000)?\\)";
			
			return Regex.IsMatch(date.ToString(), pattern, RegexOptions.IgnoreCase);
		}

		public static bool TryDataContractDateTimeParse(object date, out DateTime dateTime)
		{
			dateTime = new DateTime();

			if (!CanConvertToDateTime(date))
			{
				return false;
			}

			dateTime = DataContractJsonDeserializer<DateTime>(date.ToString(), false);
			// Dropping the kind keeps the clock value as parsed but marks it Unspecified.
			dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified);

			// A swallowed parse failure returns default(DateTime), which equals MinValue and so
			// reports false.
			return (dateTime != DateTime.MinValue);
		}

		internal static T DataContractJsonDeserializer<T>(string stream)
		{
			return DataContractJsonDeserializer<T>(stream, true);
		}

		internal static T DataContractJsonDeserializer<T>(string stream, bool throwError)
		{
			// Null or empty input returns default(T) without creating a serializer.
			if (!string.IsNullOrEmpty(stream))
			{
				try
				{
					DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
					return (T)serializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(stream)));
				}
				catch(Exception ex)
				{
					// With throwError false, the exception is swallowed and default(T) is
					// returned.
					if (throwError)
					{
						SelleZo.Sequence.Diagnostics.DiagnosticUtility.EventLog.LogError(string.Format(Rs.ExErrorCastObject, typeof(T).Name), ex);
						throw;
					}
				}
			}

			return default(T);
		}
	}
}
