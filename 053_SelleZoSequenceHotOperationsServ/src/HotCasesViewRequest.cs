/*
 * Request contracts for the hot-cases grid. HotCasesViewRequest adds the view type, which defaults
 * to SingleTask, and a search string. HotCasesByTeamViewRequest adds TeamId; when it is 0,
 * HotCasesService applies no team filter and builds no team metadata.
 */
using System.Runtime.Serialization;

using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.Flowtime.Services.Utility;

namespace SelleZo.Sequence.HotOperations.Services
{
    /// <summary>
    /// request container for rendering cases list
    /// </summary>
    [DataContract]
    public class HotCasesViewRequest : HotOperationsViewRequest
    {
        public HotCasesViewRequest()
            : base()
        {
            this.HotCasesViewType = HotCasesViewType.SingleTask; //default value
        }

        /// <summary>
        /// Serialized with the request, so a value the client sends replaces the constructor
        /// default.
        /// </summary>
        [DataMember]
        public HotCasesViewType HotCasesViewType { get; set; }

        [DataMember]
        public string SearchString { get; set; }
    }

    [DataContract]
    public class HotCasesByTeamViewRequest : HotCasesViewRequest
    {
        public HotCasesByTeamViewRequest()
            : base()
        {
        }

        [DataMember]
        public int TeamId { get; set; }
    }
}
