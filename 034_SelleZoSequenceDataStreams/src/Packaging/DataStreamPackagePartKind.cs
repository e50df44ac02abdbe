/*
 * Kinds of package part, numbered implicitly from DataStream = 0 to DashboardFilter = 6.
 */
namespace SelleZo.Sequence.DataStreams.Packaging
{
    public enum DataStreamPackagePartKind
    {
        DataStream,
        DataModel,
        DataView,
        Dashboard,
        Visual,
        Policy,
        DashboardFilter
    }
}
