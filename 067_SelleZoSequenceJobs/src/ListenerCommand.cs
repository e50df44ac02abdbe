/*
 * Abstract command that adds two serialized flags, duplicate detection and acknowledgement, and
 * keeps both at true unless data sets them.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs
{
    [DataContract]
    public abstract class ListenerCommand : Command
    {
        /// <summary>
        /// Both flags default to true, and are set to true again before deserialization sets
        /// any values.
        /// </summary>
        bool requiresDuplicateDetection = true;
        bool requiresAcknowledgement = true;

        protected ListenerCommand() { }

        /// <summary>
        /// DataContractSerializer runs no constructors or field initializers. Without this hook,
        /// data lacking these members would leave both flags false. The hook sets true before
        /// values are read.
        /// </summary>
        [OnDeserializing]
        void SetDefaultsOnDeserializing(StreamingContext context)
        {
            this.requiresDuplicateDetection = true;
            this.requiresAcknowledgement = true;
        }

        [DataMember]
        public virtual bool RequiresDuplicateDetection
        {
            get { return this.requiresDuplicateDetection; }
            set { this.requiresDuplicateDetection = value; }
        }

        [DataMember]
        public virtual bool RequiresAcknowledgement
        {
            get { return this.requiresAcknowledgement; }
            set { this.requiresAcknowledgement = value; }
        }
    }
}
