/*
 * Filtered message list request carrying a view and item type, search text split into from,
 * subject and body, a period, a date range and a workflow space.
 */
using SelleZo.Sequence.Messaging;
using System;
using System.Runtime.Serialization;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Flowtime.Services.Views.Messages
{
    [DataContract]
    public class MessagesViewRequest : FilteredListViewRequest
    {
        public MessagesViewRequest()
            : base()
        {
            // With no upper bound given, the range runs up to DateTime.MaxValue.
            ToDate = DateTime.MaxValue;
        }

        [DataMember]
        public MessageInstanceViewType MessageInstanceViewType { get; set; }

        [DataMember]
        public MessageInstanceViewItemType MessageInstanceViewItemType { get; set; }

        [DataMember]
        public string SearchString { get; set; }

        [DataMember]
        public string SearchFrom { get; set; }

        [DataMember]
        public string SearchSubject { get; set; }

        [DataMember]
        public string SearchBody { get; set; }

        [DataMember]
        public ViewSettingsPeriod Period { get; set; }

        [DataMember]
        public DateTime ToDate { get; set; }

        /// <summary>
        /// The default lower bound is 1900-01-01, so a request built with no dates covers
        /// 1900-01-01 through DateTime.MaxValue.
        /// </summary>
        private DateTime fromDate = DateTime.Parse("1900-01-01 00:00:00");

        [DataMember]
        public DateTime FromDate { get { return fromDate; } set { fromDate = value; } }

        [DataMember]
        public Guid WorkflowSpaceId { get; set; }
    }
}
