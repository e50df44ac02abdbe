using System;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Turns a resource into its <see cref="ResourceId"/>; modules derive from it for their own
    /// resources. The default takes a resource that already is a <see cref="ResourceId"/>, a bare
    /// <see cref="Guid"/> (the pages that ask for a space's or a dashboard suite's security by its id)
    /// as that id, and a workflow's step as its workflow (the design-time step pages check the step).
    /// </summary>
    public class DefaultResourceIdResolver
    {
        public virtual ResourceId Resolve(object resource)
        {
            var activity = resource as Activity;
            if (activity != null && activity.Workflow != null)
                return Resolve(activity.Workflow);
            if (resource is Guid)
                return new ResourceId<Guid>((Guid)resource);
            var resourceId = resource as ResourceId;
            if (resourceId == null)
                throw new NotSupportedException(string.Format("No resource id is known for '{0}'.", resource));
            return resourceId;
        }
    }
}
