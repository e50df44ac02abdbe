namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// An instance inside a resource (a workflow instance in its space), optionally narrowed to the
    /// assignments made by one step or for one user.
    /// </summary>
    public class InstanceId<TResource, TInstance> : ResourceId
    {
        public InstanceId(TResource resourceId, TInstance id)
            : this(resourceId, id, null, null)
        {
        }

        public InstanceId(TResource resourceId, TInstance id, long? activityInstanceId, int? userId)
        {
            ResourceId = resourceId;
            Id = id;
            ActivityInstanceId = activityInstanceId;
            UserId = userId;
        }

        public TResource ResourceId { get; private set; }

        public TInstance Id { get; private set; }

        public long? ActivityInstanceId { get; private set; }

        public int? UserId { get; private set; }

        public override ResourceIdType IdentityType
        {
            get { return ResourceIdType.Instance; }
        }

        public override string ToString()
        {
            return ResourceId + "/" + Id;
        }
    }
}
