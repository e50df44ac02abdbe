/*
 * Builds the models of the explorer's dialogs from the open message or activity.
 * CreateDialogViewModel picks the dialog by the view's interface, fills its texts from the global
 * resources, and wires Submit to a closure over the model. When Submit runs, that closure reads
 * whatever the view has put into the model by then. SetDialogCommands adds the buttons and catches
 * submit failures, GetRecipientsTree feeds the recipient picker, and the message and delegation
 * dialogs have their own builders with their own commands.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Activities.Operations;
using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Client.Web
{
	/// <summary>
	/// The models of the explorer's dialogs. Their Submit does the dialog's work through the
	/// executor of the message activity (reassign, recall, send) or the delegation service; a
	/// failed submit sets IsSubmitFaulted and the error the view shows.
	/// </summary>
	public partial class AspWorkflowExplorerApplication
	{
		private void CreateDialogViewModel(IUIView view, ActivityController activityController, MessageController messageController)
		{
			MessageInstance message = messageController == null ? null : messageController.MessageInstance;
			// An open message wins: its activity instance is used, and the activity controller's
			// instance only when no message is open.
			ActivityInstance activityInstance = message != null ? message.ActivityInstance : activityController == null ? null : activityController.ActivityInstance;
			// The dialogs that act on the message activity need this executor; when it is null
			// they are skipped and the view is left without a model.
			IMessageActivityExecutor executor = GetMessageExecutor(activityInstance);

			// Branches are tried in order, and the first whose interface and preconditions match
			// builds the model; a view matching none gets no model.
			if (view is IReassignMessageRecipientsUIView && message != null && executor != null)
			{
				var model = new ReassignMessageRecipientsViewModel((IReassignMessageRecipientsUIView)view)
				{
					ActivityInstance = activityInstance,
					MessageInstance = message,
					WindowTitleText = Resources.GetResourceString("ReassignRecipients"),
					ChooseRecipientImageUrl = "ChooseRecipients.png",
					ChooseRecipientsButtonText = Resources.GetResourceString("ChooseRecipients"),
					RemovedRecpientsTextBoxLabel = Resources.GetResourceString("From"),
					AddedRecpientsTextBoxLabel = Resources.GetResourceString("To"),
					RequiredRemoveErrorMessage = Resources.GetResourceString("ChooseRecipientValidationMessage"),
					RequiredAddErrorMessage = Resources.GetResourceString("ChooseRecipientValidationMessage")
				};
				// The closure reads RemovedRecipients and AddedRecipients when Submit runs, not
				// now, so it sees the recipients chosen in the dialog.
				SetDialogCommands(model, () => executor.ReassignMessage(model.RemovedRecipients, model.AddedRecipients));
			}
			else if (view is IRecallMessageRecipientsUIView && message != null && executor != null)
			{
				var model = new RecallMessageRecipientsViewModel((IRecallMessageRecipientsUIView)view)
				{
					MessageInstanceId = message.Id,
					WindowTitleText = Resources.GetResourceString("RecallRecipients"),
					ChooseRecipientImageUrl = "ChooseRecipients.png",
					ChooseRecipientsButtonText = Resources.GetResourceString("ChooseRecipients"),
					RecipientTextBoxLabel = Resources.GetResourceString("To"),
					RequiredErrorMessage = Resources.GetResourceString("ChooseRecipientValidationMessage")
				};
				SetDialogCommands(model, () => executor.RecallMessage(model.RecalledRecipients));
			}
			else if (view is IAddMessageRecipientsUIView && activityInstance != null && executor != null)
			{
				var model = new AddMessageRecipientsViewModel((IAddMessageRecipientsUIView)view)
				{
					ActivityInstance = activityInstance,
					WindowTitleText = Resources.GetResourceString("AddRecipients"),
					TitleImage = "ChooseRecipients.png",
					ChooseRecipientsToolTip = Resources.GetResourceString("ChooseRecipients"),
					RecipientTextBoxLabel = Resources.GetResourceString("To"),
					RequiredErrorMessage = Resources.GetResourceString("ChooseRecipientValidationMessage")
				};
				SetDialogCommands(model, () => executor.SendMessage(model.Recipients));
			}
			else if (view is IMessageRecipientsTreeUIView && activityInstance != null)
			{
				var model = new MessageRecipientsTreeViewModel((IMessageRecipientsTreeUIView)view)
				{
					AllRecipientsName = Resources.GetResourceString("AllRecipients"),
					AllRecipientsCheckedValidationMessage = Resources.GetResourceString("AllRecipientsChecked"),
					WindowTitleText = Resources.GetResourceString("ChooseRecipients"),
					RootItem = GetRecipientsTree(activityInstance)
				};
				// The picker has no work of its own, so only the button texts are set and Submit
				// stays unset.
				SetDialogCommands(model, null);
			}
			else if (view is ICreateMessageUIView && activityInstance != null && executor != null)
			{
				CreateMessageViewModel((ICreateMessageUIView)view, activityInstance, executor);
			}
			else if (view is IDelegationStartConfirmationUIView && message != null)
			{
				CreateDelegationStartViewModel((IDelegationStartConfirmationUIView)view, message);
			}
		}

		/// <summary>
		/// The buttons' texts, and Submit, which runs the work and keeps its failure on the model.
		/// </summary>
		private void SetDialogCommands<TView>(RecipientsDialogViewModel<TView> model, Action submit) where TView : IUIView
		{
			model.SubmitButtonText = Resources.GetResourceString("Submit");
			model.CancelButtonText = Resources.GetResourceString("Cancel");
			if (submit == null)
				return;

			model.Submit = this.GetService<IDelegateCommandFactory>().CreateCommand(p =>
			{
				// Cleared before each run so a fault from an earlier submit does not stay on the
				// model after a success.
				model.IsSubmitFaulted = false;
				model.SubmitError = null;
				try
				{
					submit();
				}
				catch (Exception ex)
				{
					model.IsSubmitFaulted = true;
					// Only one level is unwrapped: for a wrapped exception the view shows the
					// inner exception's message, otherwise the exception's own.
					model.SubmitError = (ex.InnerException ?? ex).Message;
				}
			}, null);
		}

		/// <summary>
		/// The recipients of the activity instance's messages: the "all recipients" node ("A"),
		/// with a group node ("G" + organization id) for the messages sent to a group and a node
		/// for each message ("M" + message instance id).
		/// </summary>
		private HierarchyItem GetRecipientsTree(ActivityInstance activityInstance)
		{
			var all = new HierarchyItem { Title = Resources.GetResourceString("AllRecipients"), Value = "A" };
			// Groups come in the order in which each organization id first appears among the
			// messages.
			foreach (IGrouping<int, MessageInstance> group in activityInstance.MessagesInstances.Cast<MessageInstance>().GroupBy(m => m.OrganizationId))
			{
				HierarchyItem parent = all;
				// Messages with organization id 0 get no group node and hang straight under the
				// all node. For example, messages 11 (org 0), 12 and 13 (org 5) give A with
				// children M11 and G5, and G5 with children M12 and M13.
				if (group.Key != 0)
				{
					// The title formats the id for the current culture, while the value uses the
					// invariant culture so it reads the same under any server culture.
					parent = new HierarchyItem { Title = Resources.GetResourceString("Group") + " " + group.Key.ToString(CultureInfo.CurrentCulture), Value = "G" + group.Key.ToString(CultureInfo.InvariantCulture) };
					all.Nodes.Add(parent);
				}
				foreach (MessageInstance message in group)
				{
					// A message with no To user is titled by its e-mail address; the node's Tag
					// keeps the message instance itself.
					parent.Nodes.Add(new HierarchyItem { Title = message.To == null ? message.Email : message.To.DisplayName, Value = "M" + message.Id.ToString(CultureInfo.InvariantCulture), Tag = message });
				}
			}

			// The returned root is an untitled item whose only child is the all node.
			var root = new HierarchyItem();
			root.Nodes.Add(all);
			return root;
		}

		/// <summary>
		/// A new message (a task when the activity sends tasks) of the message activity, sent by
		/// Submit through the activity's executor to the chosen recipients.
		/// </summary>
		private void CreateMessageViewModel(ICreateMessageUIView view, ActivityInstance activityInstance, IMessageActivityExecutor executor)
		{
			// The activity must implement IMessageActivity, or the cast throws; its message serves
			// only as a template for IsTask and Format.
			Message template = ((IMessageActivity)activityInstance.Activity).Message;
			var model = new CreateMessageViewModel(view)
			{
				ActivityInstanceId = activityInstance.Id,
				WorkflowInstanceId = activityInstance.WorkflowInstanceId,
				IsTask = template is Task,
				Format = template.Format,
				Title = activityInstance.Activity.Name,
				RecipientsTitle = Resources.GetResourceString("To"),
				SubjectTitle = Resources.GetResourceString("Subject"),
				BodyTitle = Resources.GetResourceString("Body"),
				DueDateTitle = Resources.GetResourceString("DueDate"),
				ModeTitle = Resources.GetResourceString("Mode"),
				SendButtonText = Resources.GetResourceString("Send"),
				SendAnotherButtonText = Resources.GetResourceString("SendAnother"),
				ResetButtonText = Resources.GetResourceString("Reset"),
				ChooseRecipientValidationMessage = Resources.GetResourceString("ChooseRecipientValidationMessage")
			};
			var commands = this.GetService<IDelegateCommandFactory>();
			// Each send asks the executor for a new message, sets the subject and body as string
			// expressions, and replaces its recipients with one set holding exactly the chosen
			// recipients.
			model.Submit = commands.CreateCommand(p =>
			{
				Message message = executor.CreateMessage();
				message.Subject = SqExpression.String(model.Subject);
				message.Body = SqExpression.String(model.Body);
				// Clearing first drops any recipients the created message already carries, so only
				// those chosen in the dialog receive it.
				message.Recipients.Clear();
				var recipients = new RecipientSet();
				foreach (Recipient recipient in model.Recipients)
					recipients.Recipients.Add(recipient);
				message.Recipients.Add(recipients);
				executor.SendMessage(message);
				// Unless the user asked to send another, the activity instance is opened again
				// after sending; with SendAnother set, the dialog stays open for the next message.
				if (!model.SendAnother)
					OpenActivityInstance(activityInstance.Id);
			}, null);
			// Reset clears only the subject, body and recipients; every other field of the model
			// is kept.
			model.Reset = commands.CreateCommand(p =>
			{
				model.Subject = null;
				model.Body = null;
				model.Recipients.Clear();
			}, null);
		}

		/// <summary>
		/// The offer to a delegate to act for the message's recipient: StartDelegation makes the
		/// current user that recipient's delegate and opens the message again.
		/// </summary>
		private void CreateDelegationStartViewModel(IDelegationStartConfirmationUIView view, MessageInstance message)
		{
			var model = new DelegationStartConfirmationViewModel(view)
			{
				Request = new WorkflowRequest(new StateRequest(message.WorkflowInstanceId ?? 0, 0, message.Id, null)),
				OriginalRecipientUserId = message.ToId,
				OriginalRecipientDisplayName = message.To == null ? null : message.To.DisplayName,
				MessageType = message.MessageType,
				CancelReason = Resources.GetResourceString("MessageOfDelegator"),
				DelegationStartConfirmationText = Resources.GetResourceString("DelegationStartConfirmation"),
				StartDelegationButtonText = Resources.GetResourceString("StartDelegation")
			};
			model.StartDelegation = this.GetService<IDelegateCommandFactory>().CreateCommand(p =>
			{
				IWorkflowEngine engine = WorkflowRuntime.Engine;
				// The delegate is set for the user looked up by the original recipient's id before
				// the request is processed, so the message is reopened with the delegation already
				// in place.
				engine.GetService<IDelegationService>().SetDelegate(engine.GetService<IObsService>().GetUserByUserId(model.OriginalRecipientUserId));
				ProcessRequest(model.Request);
			}, null);
		}
	}
}
