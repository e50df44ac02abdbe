using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Runtime
{
	/// <summary>
	/// The engine's store of binary resources (images and other files the definitions refer to),
	/// kept by the blob resource data provider of the "persistence" section. The provider keys a
	/// resource by its id alone; this service adds the type, so the same id under another type
	/// names no resource.
	/// </summary>
	public sealed class BlobResourceService : WorkflowEngineService, IBlobResourceService
	{
		IBlobResourceProvider DataProvider
		{
			get { return Engine.GetDataProviderWithCheck<IBlobResourceProvider>(); }
		}

		public IEnumerable<BlobResource> GetResources(BlobResourceType blobType)
		{
			return DataProvider.GetResources().Where(r => r.BlobType == blobType).ToList();
		}

		/// <summary>
		/// The resource of the type with the id, or null.
		/// </summary>
		public BlobResource GetResource(BlobResourceType blobType, Guid resourceId)
		{
			BlobResource resource = DataProvider.GetResource(resourceId);
			return resource != null && resource.BlobType == blobType ? resource : null;
		}

		public void AddResource(BlobResource blobResource)
		{
			Guard.ArgumentNotNull("blobResource", blobResource);

			DataProvider.AddResource(blobResource);
		}

		public void UpdateResource(BlobResource blobResource)
		{
			Guard.ArgumentNotNull("blobResource", blobResource);

			DataProvider.UpdateResource(blobResource);
		}

		public void DeleteResource(BlobResourceType blobType, Guid resourceId)
		{
			if (ResourceExists(blobType, resourceId))
			{
				DataProvider.DeleteResource(resourceId);
			}
		}

		public bool ResourceExists(BlobResourceType blobType, Guid resourceId)
		{
			return GetResource(blobType, resourceId) != null;
		}
	}
}
