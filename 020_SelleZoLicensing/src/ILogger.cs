/*
 * Logging contract with message, warning and exception levels; an exception can be logged as text,
 * as an object, or both.
 */
namespace SelleZo.Licensing
{
	using System;

    /// <summary>
    /// Represents a log mechanism.
    /// </summary>
    public interface ILogger
	{
		void LogMessage(string message);
		void LogWarning(string message);
		void LogException(string message);
		void LogException(Exception exception);
        void LogException(string message, Exception exception);
	}
}
