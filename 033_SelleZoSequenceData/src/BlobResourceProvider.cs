using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using SelleZo.Sequence.Providers;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Class BlobResourceProvider is the abstract base class that represents the data access methods for 
    /// <see cref="BlobResource">BlobResources</see>.
    /// Implements the <see cref="SelleZo.Sequence.Providers.IBlobResourceProvider" />
    /// </summary>
    /// <seealso cref="SelleZo.Sequence.Providers.IBlobResourceProvider" />
    internal abstract class BlobResourceProvider : IBlobResourceProvider, IDataProvider
    {
        private DataProvider provider;

        /// <summary>
        /// Gets the <see cref="DataProvider" /> associated with this instance.
        /// </summary>
        /// <value>The <see cref="DataProvider" /> associated with this instance.</value>
        protected DataProvider Provider
        {
            get { return provider; }
        }

        /// <summary>
        /// Gets the resources from the data storage.
        /// </summary>
        /// <returns>A collection of <see cref="BlobResource">BlobResources</see>.</returns>
        public abstract IEnumerable<BlobResource> GetResources();

        /// <summary>
        /// Gets the resource by the specified resource identifier.
        /// </summary>
        /// <param name="resourceId">The resource identifier.</param>
        /// <returns>An instance of <see cref="BlobResource"/>.</returns>
        public abstract BlobResource GetResource(Guid resourceId);

        /// <summary>
        /// Adds the resource to the data storage.
        /// </summary>
        /// <param name="blobResource">The <see cref="BlobResource"/> resource.</param>
        public abstract void AddResource(BlobResource blobResource);

        /// <summary>
        /// Updates the resource in the data storage.
        /// </summary>
        /// <param name="blobResource">The <see cref="BlobResource"/> resource.</param>
        public abstract void UpdateResource(BlobResource blobResource);

        /// <summary>
        /// Deletes the resource from the data storage.
        /// </summary>
        /// <param name="resourceId">The resource identifier.</param>
        public abstract void DeleteResource(Guid resourceId);

        /// <summary>
        /// Tests if a resource exists in the data storage based on its identifier.
        /// </summary>
        /// <param name="resourceId">The resource identifier.</param>
        /// <returns>A value indicating if resource exists.</returns>
        public abstract bool ResourceExists(Guid resourceId);

        /// <summary>
        /// Initialize the DataProvider.
        /// </summary>
        /// <param name="config">Configuration parameters.</param>
        public void Initialize(NameValueCollection config)
        {
            // Each call replaces the current provider with a new one built from configuration.
            provider = DataProviderFactory.Create(config);
        }

        /// <summary>
        /// Tests if a resource exists based on the returned value from the database level.
        /// </summary>
        /// <remarks>
        /// This base implementation tries to convert the passed result to an Int32 value
        /// and assumes that a resource exists if the value is larger than 0.
        /// </remarks>
        /// <param name="result">The resulted returned from database.</param>
        /// <returns>A value indicating if resource exists.</returns>
        protected virtual bool ResourceExistsFromObject(object result)
        {
            int count;
            // The result is parsed from its text, so numeric types and numeric strings both work;
            // a null result throws NullReferenceException, and a non-numeric value or a count of 0
            // means the resource does not exist.
            return Int32.TryParse(result.ToString(), out count) && count > 0;
        }
    }
}
