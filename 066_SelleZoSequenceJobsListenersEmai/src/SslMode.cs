namespace SelleZo.Sequence.Jobs.Listeners.Email
{
    /// <summary>
    /// How the listener secures its connection to the mail server.
    /// </summary>
    public enum SslMode
    {
        None,
        Implicit,
        Explicit
    }
}
