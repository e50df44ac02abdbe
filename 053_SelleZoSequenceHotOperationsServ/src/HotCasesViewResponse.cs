using System.Runtime.Serialization;

namespace SelleZo.Sequence.HotOperations.Services
{
    /// <summary>
    /// With DataContract, only members marked DataMember are serialized.
    /// </summary>
    [DataContract]
    sealed class HotCasesViewResponse : Flowtime.Services.Views.BasedColumnsViewResponse
    {
        /// <summary>
        /// Being internal, only this assembly can construct the response; both arguments go to the
        /// base class.
        /// </summary>
        internal HotCasesViewResponse(Flowtime.Services.ConfigurableService owner, string contextMenuId)
            : base(owner, contextMenuId)
        {
        }

        /// <summary>
        /// Metadata is sent with the response and stays null unless set.
        /// </summary>
        [DataMember]
        public TeamCasesMetadata Metadata { get; set; }
    }
}
