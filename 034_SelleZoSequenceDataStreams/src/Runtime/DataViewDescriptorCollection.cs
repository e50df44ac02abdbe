/*
 * A lazily built lookup from data view id to DataViewDescriptor for one stream descriptor. The
 * first indexer access or enumeration builds the whole dictionary from the stream's DataViews
 * under a lock and publishes it once, after which all reads use it without locking. Unknown ids
 * give null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public sealed class DataViewDescriptorCollection : IEnumerable<DataViewDescriptor>
    {
        private readonly IDataStreamDescriptor dataStreamDescriptor;
        /// <summary>
        /// Null until the first access; after it is set it is never replaced.
        /// </summary>
        private Dictionary<Guid, DataViewDescriptor> dataViewDescriptors;
        private readonly object dataViewDescriptorsLockObject = new object();

        internal DataViewDescriptorCollection(IDataStreamDescriptor dataStreamDescriptor)
        {
            this.dataStreamDescriptor = dataStreamDescriptor;
        }

        #region Public Members.

        public DataViewDescriptor this[Guid id]
        {
            get
            {
                // Returns null for an unknown id, which DataHandler reports as NotFound and
                // DataViewHandlerFactory turns into an exception.
                this.EnsureDataViewDescriptors();
                DataViewDescriptor descriptor;
                this.dataViewDescriptors.TryGetValue(id, out descriptor);
                return descriptor;
            }
        }

        #endregion

        #region IEnumerable Members

        public IEnumerator<DataViewDescriptor> GetEnumerator()
        {
            this.EnsureDataViewDescriptors();
            return this.dataViewDescriptors.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        #region Helpers

        private void EnsureDataViewDescriptors()
        {
            if (this.dataViewDescriptors == null)
            {
                lock (dataViewDescriptorsLockObject)
                {
                    // Checked again inside the lock so only one thread builds the dictionary.
                    if (this.dataViewDescriptors == null)
                    {
                        var dataStream = this.dataStreamDescriptor.DataStream;
                        var configuration = this.dataStreamDescriptor.Configuration;
                        var dataViewDescriptors = new Dictionary<Guid, DataViewDescriptor>();

                        foreach (var dataView in dataStream.DataViews)
                        {
                            // Assignment by indexer, so with two views sharing an id the later one
                            // replaces the earlier.
                            dataViewDescriptors[dataView.Id] = new DataViewDescriptor(dataView, this.dataStreamDescriptor);
                        }

                        // Assigned only after it is fully filled, so threads reading without the
                        // lock never see a partial dictionary.
                        this.dataViewDescriptors = dataViewDescriptors;
                    }
                }
            }
        }

        private static IList<ParameterDescriptor> CreateParameterDescriptors(ParameterCollection coll, IDataStreamConfiguration configuration)
        {
            // Projects each parameter into a ParameterDescriptor with the same configuration and
            // materializes the result as a list.
            return coll.Select(p => new ParameterDescriptor(p, configuration)).ToList();
        }

        #endregion
    }
}
