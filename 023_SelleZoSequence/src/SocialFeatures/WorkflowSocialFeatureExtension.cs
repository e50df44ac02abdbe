using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.SocialFeatures
{
	/// <summary>
	/// The social features of a workflow: comments, questions and answers, and sharing of its
	/// instances; the messages that announce a question, an answer and a comment (their recipient
	/// pickers say whom they can go to).
	/// </summary>
	[WorkflowElementExtension("6b1c8e3a-5f2d-4c47-9a0e-7d3b2f81c5a4", DisplayName = "Social Features")]
	public sealed class WorkflowSocialFeatureExtension : WorkflowElementExtension<Workflow>
	{
		public bool EnableComments
		{
			get { return Get<bool>("EnableComments"); }
			set { Set("EnableComments", value); }
		}

		public bool EnableQuestionsAndAnswers
		{
			get { return Get<bool>("EnableQuestionsAndAnswers"); }
			set { Set("EnableQuestionsAndAnswers", value); }
		}

		public bool EnableSharing
		{
			get { return Get<bool>("EnableSharing"); }
			set { Set("EnableSharing", value); }
		}

		public Message Question
		{
			get { return Get<Message>("Question"); }
			set { Set("Question", value); }
		}

		public Message Answer
		{
			get { return Get<Message>("Answer"); }
			set { Set("Answer", value); }
		}

		public Message Comment
		{
			get { return Get<Message>("Comment"); }
			set { Set("Comment", value); }
		}
	}
}
