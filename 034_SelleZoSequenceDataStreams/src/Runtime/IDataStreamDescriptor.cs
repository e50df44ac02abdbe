/*
 * Read-only view of a described data stream: its DataStream, names, configuration and request
 * handler, plus descriptor collections for its dashboards, data views and visuals.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    public interface IDataStreamDescriptor
    {
        IDataStreamConfiguration Configuration { get; }

        DashboardDescriptorCollection DashboardDescriptors { get; }

        DataStream DataStream { get; }

        DataViewDescriptorCollection DataViewsDescriptors { get; }

        string Name { get; }

        string QualifiedName { get; }

        IRequestHandler RequestHandler { get; }

        VisualDescriptorCollection VisualDescriptors { get; }
    }
}
