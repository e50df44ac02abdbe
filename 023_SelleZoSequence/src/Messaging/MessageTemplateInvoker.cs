/*
 * Evaluates a message template for a culture by compiling that culture's template text into an
 * SqExpression once, caching it per CultureInfo, then invoking it with the message properties as
 * runtime input.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.Messaging
{
	[Serializable]
	sealed class MessageTemplateInvoker
	{
		private ConcurrentDictionary<CultureInfo, SqExpression> expressions;
		private XDocument templatesXml;

		public MessageTemplateInvoker(XDocument templatesXml)
		{
			this.templatesXml = templatesXml;
			expressions = new ConcurrentDictionary<CultureInfo, SqExpression>();
		}

		internal string Invoke(MessageTemplateExpressionProperties properties, CultureInfo culture, bool throwOnError)
		{
			// Picks the Template whose Culture equals the culture name exactly, then "en-US", then
			// the first Template; GetOrAdd may run this factory more than once under contention
			// but keeps one result.
			Func<CultureInfo, SqExpression> factory = k =>
				SqExpression.HtmlString((templatesXml?.Root.Elements("Template").FirstOrDefault(e => e.Attribute("Culture").Value == k.Name)
					?? templatesXml?.Root.Elements("Template").FirstOrDefault(e => e.Attribute("Culture").Value == "en-US")
					?? templatesXml?.Root.Element("Template"))
					?.Value);

			return expressions.GetOrAdd(culture, factory).Invoke<string>(throwOnError,
				RuntimeExpression.Create(properties));
		}
	}
}
