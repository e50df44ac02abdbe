namespace SelleZo.Sequence.Jobs.Listeners.Email
{
    /// <summary>
    /// The protocol an e-mail listener job reads its mailbox with (read by the
    /// handler factory and the command's designer).
    /// </summary>
    public enum EmailProtocol
    {
        Imap,
        Pop3,
        Ews,
        Graph
    }
}
