namespace SelleZo.Sequence.Jobs.Listeners.Email
{
    /// <summary>
    /// What the listener does with a message once its processing is acknowledged (the
    /// handlers of the different protocols name the move under three names).
    /// </summary>
    public enum EmailMessageInfo
    {
        Delete,
        Move,
        MoveToFolder = Move,
        MoveMessage = Move
    }
}
