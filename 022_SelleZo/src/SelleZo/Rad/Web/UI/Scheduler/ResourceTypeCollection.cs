using System.Collections.ObjectModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The resource types of a scheduler.</summary>
    public class ResourceTypeCollection : Collection<ResourceType>
    {
    }
}
