namespace SelleZo.Sequence.Jobs.Listeners.Email
{
    /// <summary>
    /// How the listener secures its connection to the mail server (written from its callers).
    /// </summary>
    public enum SslMode
    {
        None,
        Implicit,
        Explicit
    }
}
