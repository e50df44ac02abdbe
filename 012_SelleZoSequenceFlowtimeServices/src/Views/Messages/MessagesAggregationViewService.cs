/*
 * Message aggregation view over a plain ViewRequest. IMessagesAggregationViewService supplies both
 * the settings and the row reader, and no request fields are copied into the settings.
 */
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Flowtime.Services.Views.Messages
{
    class MessagesAggregationViewService : ViewService<ViewRequest, ViewResponse>
    {
        public MessagesAggregationViewService(ConfigurableService owner, ViewRequest request)
            : base(owner, request)
        { }

        IMessagesAggregationViewService MessagesAggregationView
        {
            get { return this.Engine.GetService<IMessagesAggregationViewService>(); }
        }

        protected override ViewSettings CreateSettings()
        {
            // No cast is needed here because the service's settings type already converts to
            // ViewSettings.
            return MessagesAggregationView.CreateViewSettings();
        }

        protected override ObjectDataReader GetView()
        {
            return MessagesAggregationView.GetView(Settings) as ObjectDataReader;
        }
    }
}
