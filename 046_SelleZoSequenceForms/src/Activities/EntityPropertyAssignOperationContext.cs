namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// The operation context of assignments to entity properties (a one-click action's
    /// assignments): the data manager the entity values are written through.
    /// </summary>
    public sealed class EntityPropertyAssignOperationContext
    {
        public EntityPropertyAssignOperationContext(DataContextManager dataContextManager)
        {
            DataContextManager = dataContextManager;
        }

        public DataContextManager DataContextManager { get; }
    }
}
