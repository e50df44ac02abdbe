namespace SelleZo.Sequence.Internal
{
    /// <summary>
    /// Marks a collection whose elements are stored as records of their own; they become owners
    /// when added.
    /// </summary>
    interface IPersistedWorkflowElementCollection : IWorkflowElementCollection
    {
    }
}
