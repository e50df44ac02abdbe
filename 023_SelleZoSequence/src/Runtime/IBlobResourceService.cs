/*
 * Declares storage of blob resources. Single-item lookups, deletes and existence checks are keyed
 * by a BlobResourceType and a Guid, and listing filters by type alone.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Runtime
{
    public interface IBlobResourceService
    {
        IEnumerable<BlobResource> GetResources(BlobResourceType blobType);
        BlobResource GetResource(BlobResourceType blobType, Guid resourceId);
        void AddResource(BlobResource blobResource);
        void UpdateResource(BlobResource blobResource);
        void DeleteResource(BlobResourceType blobType, Guid resourceId);
        bool ResourceExists(BlobResourceType blobType, Guid resourceId);
    }
}
