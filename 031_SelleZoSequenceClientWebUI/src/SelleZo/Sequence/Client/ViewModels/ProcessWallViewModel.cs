using System;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of the process wall: the workflow instance whose activity log it shows, the
	/// user's current time the "today"/"yesterday" texts are measured from, and the texts.
	/// </summary>
	public class ProcessWallViewModel : ViewModel<IProcessWallUIView>
	{
		public ProcessWallViewModel(IProcessWallUIView view, WorkflowInstance workflowInstance, IGlobalResourceProvider resourceProvider)
			: base(view)
		{
			WorkflowInstance = workflowInstance;
			GlobalResourceProvider = resourceProvider;
			CurrentUserTime = DateTime.Now;
		}

		public WorkflowInstance WorkflowInstance { get; }

		public IGlobalResourceProvider GlobalResourceProvider { get; }

		public DateTime CurrentUserTime { get; set; }

		public string WindowTitleText => GlobalResourceProvider.GetResourceString("ProcessWall");

		public string PrintText => GlobalResourceProvider.GetResourceString("Print");

		public string CloseText => GlobalResourceProvider.GetResourceString("Close");

		/// <summary>
		/// "{0} on behalf of {1}": the original executor, then the executor.
		/// </summary>
		public string ByOnBehalfText => GlobalResourceProvider.GetResourceString("ByOnBehalf");

		public string TodayAtText => GlobalResourceProvider.GetResourceString("TodayAt");

		public string YesterdayAtText => GlobalResourceProvider.GetResourceString("YesterdayAt");

		public string DaysAgoText => GlobalResourceProvider.GetResourceString("DaysAgo");

		/// <summary>
		/// The logged actions of the instance from the engine's activity log view; empty when the
		/// engine has no such view.
		/// </summary>
		public ObjectDataReader GetProcessWallData(long workflowInstanceId)
		{
			var viewService = WorkflowRuntime.Engine.GetService<IWorkflowActivityLogViewService>();
			if (viewService == null)
				return new ObjectDataReader(new ObjectDataRecord[0]);

			var settings = viewService.CreateViewSettings();
			settings.WorkflowInstanceId = workflowInstanceId;
			return viewService.GetView(settings);
		}
	}
}
