/*
 * Holds the service container that descriptors and the runtime resolve shared services from; the
 * parameterless constructor gives it a new, empty container with no inner container.
 */
using System.ComponentModel.Design;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public class DataStreamConfiguration : IDataStreamConfiguration
    {
        private DataStreamCommonServices services;

        public DataStreamConfiguration() : this(new DataStreamCommonServices()) { /* delegate construction */ }

        public DataStreamConfiguration(DataStreamCommonServices services)
        {
            this.services = services;
        }

        public DataStreamCommonServices Services { get { return services; } }
    }
}
