/*
 * Builds the assembly's exceptions from its resource texts without throwing them, so callers write
 * "throw WsThrowUtil.X()" and the compiler sees the throw. Most of them are
 * InvalidOperationExceptions for a missing service, data table or named item. Texts with
 * placeholders are filled through Format in the current culture. Discovery errors are gathered
 * into one multi-line message.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Web.Services.Discovery;

namespace SelleZo.Sequence.Web.Services.Utility
{
	/// <summary>
	/// The exceptions of the web services assembly, with the texts of its resources.
	/// </summary>
	internal static class WsThrowUtil
	{
		internal static Exception NotSupportedProtocol(string protocolName)
		{
			// The protocol name is appended after a colon instead of being formatted into the
			// text.
			return new NotSupportedException(Rs.ExNotSupportedProtocol + ": " + protocolName);
		}

		internal static Exception OperationOnReadOnlyItem()
		{
			return new InvalidOperationException(Rs.ExCommonOperationOnReadOnlyItem);
		}

		internal static Exception WorkflowDefinitionServiceRequired()
		{
			return new InvalidOperationException(Rs.ExWorkflowDefinitionServiceRequired);
		}

		internal static Exception SystemDataManagerRequired()
		{
			return new InvalidOperationException(Rs.ExSystemDataManagerRequired);
		}

		internal static Exception WebServiceConsumersDataTableRequired()
		{
			return new InvalidOperationException(Rs.ExWebServiceConsumersDataTableRequired);
		}

		internal static Exception WebServiceListenersDataTableRequired()
		{
			return new InvalidOperationException(Rs.ExWebServiceListenersDataTableRequired);
		}

		internal static Exception WebServiceConsumerDoesNotExist(string name)
		{
			// Format puts the consumer's name in place of {0} in the resource text.
			return new InvalidOperationException(Format(Rs.ExWebServiceConsumerDoesNotExist, name));
		}

		internal static Exception WebServiceListenerDoesNotExist(string name)
		{
			return new InvalidOperationException(Format(Rs.ExWebServiceListenerDoesNotExist, name));
		}

		/// <summary>
		/// The provider's name is not part of the message text, which names the web service only.
		/// </summary>
		internal static Exception WebServiceDoesNotExist(string providerName, string name)
		{
			return new InvalidOperationException(Format(Rs.ExWebServiceDoesNotExist, name));
		}

		internal static Exception WebServiceListenerDefinitionScopeIsRequired()
		{
			return new InvalidOperationException(Rs.ExWebServiceListenerDefinitionScopeIsRequired);
		}

		internal static Exception WebServiceListenerActivityInvocationHandlerRequiresProxy()
		{
			return new InvalidOperationException(Rs.ExWebServiceListenerActivityInvocationHandlerRequiresProxy);
		}

		internal static Exception WebServiceListenerActivityInvocationHandlerRequiresFactory()
		{
			return new InvalidOperationException(Rs.ExWebServiceListenerActivityInvocationHandlerRequiresFactory);
		}

		internal static Exception WebServiceListenerActivityInvocationHandlerRequiresListenerActivityHeader()
		{
			return new InvalidOperationException(Rs.ExWebServiceListenerActivityInvocationHandlerRequiresListenerActivityHeader);
		}

		internal static Exception WebServiceListenerActivityInvocationHandlerAccessDenied()
		{
			// No method name is passed, so the " '{0}' method" phrase and any remaining {0} are
			// removed from the text. The result is used as a plain message and is not formatted.
			return new UnauthorizedAccessException(Rs.ExWebServiceListenerActivityInvocationHandlerAccessDenied.Replace(" '{0}' method", string.Empty).Replace("{0}", string.Empty));
		}

		internal static Exception ActivityMetadataHeaderRequired()
		{
			return new InvalidOperationException(Rs.ExWebServiceListenerActivityMetadataHeaderRequired);
		}

		/// <summary>
		/// One line per document that could not be read: the error, then the document's location.
		/// </summary>
		internal static Exception WebServiceDiscoveryException(string discoveryUrl, DiscoveryExceptionDictionary errors)
		{
			var message = new StringBuilder();
			// Each entry of a DiscoveryExceptionDictionary maps a document's URL, the key, to the
			// exception raised while reading it.
			foreach (DictionaryEntry error in errors)
			{
				var exception = error.Value as Exception;
				// Arguments by position: {0} is the error message, or empty if the value isn't an
				// Exception, {1} is a line break and {2} is the document's URL.
				message.Append(Format(Rs.ExDiscoGeneralError, exception != null ? exception.Message : string.Empty, Environment.NewLine, error.Key));
				message.AppendLine();
			}
			// The closing warning gets an empty {0} and the discovery URL as {1}.
			message.Append(Format(Rs.ExDiscoWarning, string.Empty, discoveryUrl));

			return new WebServiceDiscoveryException(message.ToString());
		}

		private static string Format(string format, params object[] args)
		{
			// Uses the current culture, so numbers and dates in the arguments follow the user's
			// settings.
			return string.Format(CultureInfo.CurrentCulture, format, args);
		}
	}
}
