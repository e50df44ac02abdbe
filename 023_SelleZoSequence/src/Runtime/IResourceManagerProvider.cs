/*
 * Hands out .NET ResourceManager instances, one global and others by base name and virtual path.
 */
namespace SelleZo.Sequence.Runtime
{
    using System;
    using System.Resources;

    public interface IResourceManagerProvider
    {
        ResourceManager GetGlobalResourceManager();
        ResourceManager GetResourceManager(String baseName, String virtualPath);
    }
}
