using System;
using System.Runtime.Serialization;
using SelleZo.Sequence.Internal;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// A source of data of a data stream; its data views read from it. Stored as a DataModel part.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class DataSource : DataStreamElement, IPersistedWorkflowElement
    {
        protected DataSource() { }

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
