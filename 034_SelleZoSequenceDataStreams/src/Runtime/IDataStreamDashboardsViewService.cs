using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.DataStreams.Runtime
{
	/// <summary>
	/// The engine's view of the dashboards of its data streams: one record per dashboard
	/// (ContainerName, DataStreamId, DataStreamName, DataStreamAlias, DashboardName, DashboardId).
	/// </summary>
	public interface IDataStreamDashboardsViewService : IViewService
	{
	}
}
