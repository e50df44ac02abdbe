/*
 * Exposes the visuals of a data stream as descriptors that can be looked up by id or enumerated.
 * The id-to-descriptor dictionary is built once, on the first lookup or enumeration, from the data
 * stream's Visuals, and reused afterwards. Later changes to Visuals are therefore not reflected.
 */
using System.Collections;
using SelleZo.Sequence.DataStreams.Utility;
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    using SelleZo.Sequence.DataStreams.Extensibility.ServerSide;
    using System.Collections.Generic;

    public sealed class VisualDescriptorCollection : IEnumerable<VisualDescriptor>
    {
        private readonly DataStreamDescriptor dataStreamDescriptor;
        private Dictionary<Guid, VisualDescriptor> visualDescriptors;
        private readonly Object visualDescriptorsLockObject = new Object();

        internal VisualDescriptorCollection(DataStreamDescriptor dataStreamDescriptor)
        {
            this.dataStreamDescriptor = dataStreamDescriptor;
        }

        public VisualDescriptor this[Guid id]
        {
            get
            {
                EnsureVisualDescriptors();
                VisualDescriptor visualDescriptor;
                // An unknown id yields null rather than an exception.
                this.visualDescriptors.TryGetValue(id, out visualDescriptor);
                return visualDescriptor;
            }
        }

        public IEnumerator<VisualDescriptor> GetEnumerator()
        {
            EnsureVisualDescriptors();
            return this.visualDescriptors.Values.GetEnumerator();
        }

        private void EnsureVisualDescriptors()
        {
            // Double-checked: the unlocked test skips the lock once the dictionary is built, and
            // the second test inside the lock stops a thread that was waiting from building it
            // again.
            if (this.visualDescriptors == null)
            {
                lock (visualDescriptorsLockObject)
                {
                    if (visualDescriptors == null)
                    {
                        var descriptors = new Dictionary<Guid, VisualDescriptor>();
                        foreach (var visual in dataStreamDescriptor.DataStream.Visuals)
                        {
                            // Indexer assignment means a repeated visual id keeps the last
                            // descriptor instead of throwing.
                            descriptors[visual.Id] = new VisualDescriptor(visual, this.dataStreamDescriptor);
                        }
                        this.visualDescriptors = descriptors;
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
