/*
 * Looks up a message template definition by name for a specific culture.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace SelleZo.Sequence.Messaging
{
	public interface IMessageTemplateProvider
	{
		MessageTemplateDefinition GetMessageTemplate(string messageTemplateName, CultureInfo culture);
	}
}
