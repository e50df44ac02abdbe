/*
 * Resolves message template definitions by name through an injected service provider. The
 * delivery-item overload reads the item's template name and language and forwards them to the
 * public overload. That overload returns whatever TryGetMessageTemplate writes to its out
 * parameter.
 */
using System.Collections.Concurrent;
using System.Globalization;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.WindowsServices.BRS.Messaging
{
    internal class MessageTemplateProvider : IMessageTemplateProvider
    {
        static ConcurrentDictionary<Pair<string, string>, string> TemplatesCache = new ConcurrentDictionary<Pair<string, string>, string>();

        private IServiceProviderEx serviceProvider;

        public MessageTemplateProvider(IServiceProviderEx serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        internal MessageTemplateDefinition GetMessageTemplate(MessageDeliveryItem item)
        {
            // A null item throws a NullReferenceException here.
            return GetMessageTemplate(item.MessageTemplateName, item.Language);
        }

        public MessageTemplateDefinition GetMessageTemplate(string messageTemplateName, CultureInfo culture)
        {
            // culture.Name is read here, so a null culture throws before any lookup happens.
            var key = new Pair<string, string>(messageTemplateName, culture.Name);

            MessageTemplateDefinition messageTemplateDefinition = null;

            MessageTemplateDefinition.TryGetMessageTemplate(serviceProvider, messageTemplateName, out messageTemplateDefinition);

            return messageTemplateDefinition;
        }
    }
}
