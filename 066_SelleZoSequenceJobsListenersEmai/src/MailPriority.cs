namespace SelleZo.Sequence.Jobs.Listeners.Email
{
    /// <summary>
    /// A received message's priority; its values are stored as numbers by the listener activity.
    /// </summary>
    public enum MailPriority
    {
        Normal,
        Low,
        High
    }
}
