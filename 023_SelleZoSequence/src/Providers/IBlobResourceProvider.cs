/*
 * Declares a Guid-keyed store of blob resources with list-all, single fetch, add, update, delete
 * and a boolean existence check.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data;


namespace SelleZo.Sequence.Providers
{
    internal interface IBlobResourceProvider : IDataProvider
    {
        IEnumerable<BlobResource> GetResources();

        BlobResource GetResource(Guid resourceId);

        void AddResource(BlobResource blobResource);

        void UpdateResource(BlobResource blobResource);

        void DeleteResource(Guid resourceId);

        bool ResourceExists(Guid resourceId);
    }
}
