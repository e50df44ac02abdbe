namespace SelleZo.Sequence.Security.AccessControl
{
    public enum ResourceIdType
    {
        /// <summary>A resource such as a workflow space (<see cref="ResourceId{T}"/>).</summary>
        Resource,
        /// <summary>An instance inside a resource (<see cref="InstanceId{TResource, TInstance}"/>).</summary>
        Instance,
    }
}
