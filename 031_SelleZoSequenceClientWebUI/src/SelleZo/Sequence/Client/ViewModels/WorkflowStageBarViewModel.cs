using System.Collections.Generic;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.Views;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of the stage bar: the workflow's stages in order.
	/// </summary>
	public class WorkflowStageBarViewModel : ViewModel<IWorkflowStageBarUIView>
	{
		public WorkflowStageBarViewModel(IWorkflowStageBarUIView view)
			: base(view)
		{
			Stages = new List<StageData>();
		}

		public IList<StageData> Stages { get; set; }

		public bool HasStages
		{
			get { return Stages != null && Stages.Count > 0; }
		}
	}
}
