/*
 * Identifies a secured resource. The abstract base exposes only the identity type. The generic
 * form wraps a typed id, always reports Resource, and prints as that id.
 */
namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Identifies a secured resource in the stored role assignments.
    /// </summary>
    public abstract class ResourceId
    {
        public abstract ResourceIdType IdentityType { get; }
    }

    public class ResourceId<T> : ResourceId
    {
        public ResourceId(T id)
        {
            Id = id;
        }

        public T Id { get; private set; }

        public override ResourceIdType IdentityType
        {
            get { return ResourceIdType.Resource; }
        }

        public override string ToString()
        {
            return Id.ToString();
        }
    }
}
