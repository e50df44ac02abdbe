using System;
using System.Runtime.Serialization;
using SelleZo.Sequence.Internal;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// A check a request must pass before the data stream serves it. The request filter that makes
    /// the check is the policy type's IFilterRequestHandlerFactory component controller.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class AuthorizationPolicy : DataStreamElement, IPersistedWorkflowElement
    {
        protected AuthorizationPolicy() { }

        [DataMember]
        public Guid Id
        {
            get { return Get<Guid>("Id"); }
        }

        [DataMember]
        public string Name
        {
            get { return Get<string>("Name"); }
            set { Set<string>("Name", value); }
        }

        protected override void Init()
        {
            base.Init();

            if (Id == Guid.Empty)
            {
                Set("Id", Guid.NewGuid());
            }
        }
    }
}
