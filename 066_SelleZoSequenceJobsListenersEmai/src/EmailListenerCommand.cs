using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Listeners.Email
{
    /// <summary>
    /// The e-mail listener job's settings: the mailbox's server, protocol, credential and folder,
    /// and what is done with a message once it is processed.
    /// </summary>
    [DataContract]
    [JobHandler("SelleZo.Sequence.Jobs.Listeners.Email.EmailListenerJobHandlerFactory, SelleZo.Sequence.Jobs.Listeners.Email")]
    public sealed class EmailListenerCommand : ListenerCommand
    {
        [DataMember]
        public EmailProtocol? Protocol { get; set; }

        [DataMember]
        public string EmailServer { get; set; }

        [DataMember]
        public int Port { get; set; }

        [DataMember]
        public SslMode SslMode { get; set; }

        [DataMember]
        public string CredentialName { get; set; }

        [DataMember]
        public string Folder { get; set; }

        [DataMember]
        public EmailMessageInfo Action { get; set; }

        [DataMember]
        public string MoveTargetFolder { get; set; }

        [DataMember]
        public bool IncludeAttachmentsAndLinkedResources { get; set; }

        [DataMember]
        public bool IncludeMailContent { get; set; }

        /// <summary>
        /// The mailbox a Graph listener reads.
        /// </summary>
        [DataMember]
        public string SmtpAddress { get; set; }
    }
}
