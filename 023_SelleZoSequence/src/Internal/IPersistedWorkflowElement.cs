namespace SelleZo.Sequence.Internal
{
    /// <summary>
    /// Marks a single workflow element value that is stored as a record of its own.
    /// </summary>
    interface IPersistedWorkflowElement
    {
    }
}
