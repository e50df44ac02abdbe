namespace SelleZo.Sequence.Jobs.Listeners.Email
{
    /// <summary>
    /// Whether a part of a received message is an attachment or a resource its HTML body links to.
    /// </summary>
    public enum AttachmentType : byte
    {
        Attachment,
        LinkedResource
    }
}
