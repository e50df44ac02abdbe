using System;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.SocialFeatures
{
	/// <summary>
	/// The comments and questions posted on a workflow instance, as the engine's social features
	/// service keeps them; none when the engine has no such service.
	/// </summary>
	public class SocialFeaturesExecutor
	{
		private readonly WorkflowInstance workflowInstance;

		public SocialFeaturesExecutor(WorkflowInstance workflowInstance)
		{
			if (workflowInstance == null)
				throw new ArgumentNullException("workflowInstance");

			this.workflowInstance = workflowInstance;
		}

		public int CommentsCount
		{
			get
			{
				var service = workflowInstance.Engine.GetService<ISocialFeaturesService>();
				return service == null ? 0 : service.GetCommentsCount(workflowInstance.Id);
			}
		}

		public int QuestionsCount
		{
			get
			{
				var service = workflowInstance.Engine.GetService<ISocialFeaturesService>();
				return service == null ? 0 : service.GetQuestionsCount(workflowInstance.Id);
			}
		}

		/// <summary>
		/// The instance's questions and their answers, one data row each (Id, AttachmentId, ...); empty without the
		/// social features service. The studio's file viewer (002) finds a question's attachment in it.
		/// </summary>
		public System.Collections.IEnumerable QuestionsAndAnswersView
		{
			get
			{
				var service = workflowInstance.Engine.GetService<ISocialFeaturesService>();
				return service == null ? (System.Collections.IEnumerable)new object[0] : service.GetQuestionsAndAnswers(workflowInstance.Id);
			}
		}
	}

	/// <summary>
	/// The engine's store of the comments and questions of workflow instances.
	/// </summary>
	public interface ISocialFeaturesService
	{
		int GetCommentsCount(long workflowInstanceId);

		int GetQuestionsCount(long workflowInstanceId);

		System.Collections.IEnumerable GetQuestionsAndAnswers(long workflowInstanceId);
	}
}
