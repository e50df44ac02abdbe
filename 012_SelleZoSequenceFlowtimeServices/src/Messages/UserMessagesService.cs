using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Flowtime.Services.Messages;
using SelleZo.Sequence.Flowtime.Services.Utility;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.Flowtime.Services.Views.Export;
using SelleZo.Sequence.Flowtime.Services.Views.Messages;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.ServiceModel.Security;
using SelleZo.Sequence.UI.Commands;

namespace SelleZo.Sequence.Flowtime.Services.Messages
{
    using Messages = SelleZo.Sequence.Flowtime.Services.Views.Messages;

    /// <summary>
    /// WCF service behind the user's message list: single and bulk task actions, reminders and
    /// Excel export.
    /// </summary>
    public class UserMessagesService : FilterableService, IUserMessagesService, IGridService
    {
        protected IMessagingService MessagingService
        {
            // Resolved from the engine on every access, so each call picks up whatever messaging
            // service the engine currently provides.
            get { return WorkflowRuntime.Engine.GetService<IMessagingService>(); }
        }

        [XsrfTokenOperationBehavior]
        public ViewResponse GetData(Messages.MessagesViewRequest request)
        {
            // The default filter must be applied before the view service is built, otherwise the
            // grid would show rows the same filter would hide in the bulk actions.
            AddDefualtFilterToRequest(request);
            return new Messages.MessagesViewService(this, request).GetData();
        }

        [XsrfTokenOperationBehavior]
        public ViewResponse GetAggregatedData()
        {
            try
            {
                return new MessagesAggregationViewService(this, new ViewRequest()).GetData();
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public List<object> GetColumnValues(string columnName, Messages.MessagesViewRequest request)
        {
            // Applies the same default filter as GetData so column values, and the IDs taken from
            // them, match the rows shown in the grid.
            AddDefualtFilterToRequest(request);
            return new Messages.MessagesViewService(this, request).GetColumnValues(columnName);
        }
        
        [XsrfTokenOperationBehavior]
        public override ToolBar GetToolBar(string id)
        {
            try
            {
                return base.GetToolBar(id);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public ViewColumnsCollection GetColumns()
        {
            try
            {
                return Columns;
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// Export reads its request from the posted stream and carries no XSRF attribute, unlike
        /// the other operations.
        /// </summary>
        public Stream ExportToExcel(Stream data)
        {
            return ExcelExport.DownloadExcelFile<Messages.MessagesViewRequest>(this, data);
        }

        /// <summary>
        /// Failures are logged and returned as an error result rather than thrown, so a bulk caller
        /// can keep going after one bad message.
        /// </summary>
        [XsrfTokenOperationBehavior]
        public CommandResult FetchMessage(long messageInstanceId)
        {
            try
            {
                Guard.ArgumentNotNullOrEmpty("messageInstanceId", messageInstanceId);

                MessagingService.FetchTaskInstance(messageInstanceId);

                // The second argument false marks success; the message id is echoed back so the
                // client can match results to rows.
                return new CommandResult(messageInstanceId.ToString(), false);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                return new CommandResult(messageInstanceId.ToString(), true, ex.Message);
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult FetchMessages(IEnumerable<long> messagesInstanceId)
        {
            // Each id gets its own result; one failure does not stop the remaining ids, and an
            // empty input yields an empty result.
            var result = new MultipleItemsCommandResult();
            foreach (var m in messagesInstanceId)
            {
                result.Add(FetchMessage(m));
            }
            return result;
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult FetchAllMessages(Messages.MessagesViewRequest request, IEnumerable<long> ignoreMessages)
        {
            // Acts on every message the filtered view returns, minus the ids the user deselected
            // in the grid.
            var messagesInstanceId = GetIDsMessages(request, ignoreMessages);
            return FetchMessages(messagesInstanceId);
        }

        [XsrfTokenOperationBehavior]
        public CommandResult ReturnMessage(long messageInstanceId)
        {
            try
            {
                Guard.ArgumentNotNullOrEmpty("messageInstanceId", messageInstanceId);

                MessagingService.ReturnTaskInstance(messageInstanceId);

                return new CommandResult(messageInstanceId.ToString(), false);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                return new CommandResult(messageInstanceId.ToString(), true, ex.Message);
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult ReturnMessages(IEnumerable<long> messagesInstanceId)
        {
            var result = new MultipleItemsCommandResult();
            foreach (var m in messagesInstanceId)
            {
                result.Add(ReturnMessage(m));
            }
            return result;
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult ReturnAllMessages(Messages.MessagesViewRequest request, IEnumerable<long> ignoreMessages)
        {
            var messagesInstanceId = GetIDsMessages(request, ignoreMessages);
            return ReturnMessages(messagesInstanceId);
        }
        
        [XsrfTokenOperationBehavior]
        public CommandResult MoveMessageToClose(long messageInstanceId)
        {
            try
            {
                Guard.ArgumentNotNullOrEmpty("messageInstanceId", messageInstanceId);

                MessagingService.CloseMessageInstance(messageInstanceId);

                return new CommandResult(messageInstanceId.ToString(), false);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                return new CommandResult(messageInstanceId.ToString(), true, ex.Message);
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult MoveMessagesToClose(IEnumerable<long> messagesInstanceId)
        {
            var result = new MultipleItemsCommandResult();
            foreach (var m in messagesInstanceId)
            {
                result.Add(MoveMessageToClose(m));
            }
            return result;
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult MoveAllMessagesToClose(Messages.MessagesViewRequest request, IEnumerable<long> ignoreMessages)
        {
            var messagesInstanceId = GetIDsMessages(request, ignoreMessages);
            return MoveMessagesToClose(messagesInstanceId);
        }

        [XsrfTokenOperationBehavior]
        public CommandResult MarkMessageAsRead(long messageInstanceId)
        {
            try
            {
                Guard.ArgumentNotNullOrEmpty("messageInstanceId", messageInstanceId);

                MessagingService.MarkAsRead(messageInstanceId);

                return new CommandResult(messageInstanceId.ToString(), false);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                return new CommandResult(messageInstanceId.ToString(), true, ex.Message);
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult MarkMessagesAsRead(IEnumerable<long> messagesInstanceId)
        {
            var result = new MultipleItemsCommandResult();
            foreach (var m in messagesInstanceId)
            {
                result.Add(MarkMessageAsRead(m));
            }
            return result;
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult MarkAllMessagesAsRead(Messages.MessagesViewRequest request, IEnumerable<long> ignoreMessages)
        {
            var messagesInstanceId = GetIDsMessages(request, ignoreMessages);
            return MarkMessagesAsRead(messagesInstanceId);
        }

        [XsrfTokenOperationBehavior]
        public CommandResult MarkMessageAsUnread(long messageInstanceId)
        {
            try
            {
                Guard.ArgumentNotNullOrEmpty("messageInstanceId", messageInstanceId);

                MessagingService.MarkAsUnread(messageInstanceId);

                return new CommandResult(messageInstanceId.ToString(), false);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                return new CommandResult(messageInstanceId.ToString(), true, ex.Message);
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult MarkMessagesAsUnread(IEnumerable<long> messagesInstanceId)
        {
            var result = new MultipleItemsCommandResult();
            foreach (var m in messagesInstanceId)
            {
                result.Add(MarkMessageAsUnread(m));
            }
            return result;
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult MarkAllMessagesAsUnread(Messages.MessagesViewRequest request, IEnumerable<long> ignoreMessages)
        {
            var messagesInstanceId = GetIDsMessages(request, ignoreMessages);
            return MarkMessagesAsUnread(messagesInstanceId);
        }

        [XsrfTokenOperationBehavior]
        public void AddOrUpdateReminder(long taskInstanceId, DateTime reminderDate, TaskReminderMode mode)
        {
            // A missing id or a non-task message is ignored silently, with no error reported to
            // the caller.
            var taskInstance = MessagingService.GetMessageInstance(taskInstanceId) as TaskInstance;
            if (taskInstance != null)
            {
                var reminder = taskInstance.GetOrCreateUserDefinedReminder();
                // The client sends the date in the user's time zone; it is stored in engine time.
                reminder.DueDate = Engine.CurrentUserTimeToEngineTime(reminderDate);
                reminder.Mode = mode;
                reminder.Save();
            }
        }

        [XsrfTokenOperationBehavior]
        public CommandResult DeleteReminder(long taskInstanceId)
        {
            var taskInstance = MessagingService.GetMessageInstance(taskInstanceId) as TaskInstance;
            if (taskInstance != null)
            {
                var reminder = taskInstance.GetUserDefinedReminder();
                // Read-only or already deleted reminders count as failures, as do a missing task
                // and a task with no reminder.
                if (reminder != null && !reminder.IsReadOnly && reminder.Status != TaskReminderStatus.Deleted)
                {
                    reminder.Delete();
                    return new CommandResult(taskInstanceId.ToString(), false);
                }
            }
            return new CommandResult(taskInstanceId.ToString(), true);
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult DeleteReminders(IEnumerable<long> messagesInstanceId)
        {
            var result = new MultipleItemsCommandResult();
            foreach (var m in messagesInstanceId)
            {
                result.Add(DeleteReminder(m));
            }
            return result;
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult DeleteAllReminders(MessagesViewRequest request, IEnumerable<long> ignoreMessages)
        {
            var messagesInstanceId = GetIDsMessages(request, ignoreMessages);
            return DeleteReminders(messagesInstanceId);
        }
        
        [XsrfTokenOperationBehavior]
        public TaskReminderData GetReminderData(long messageInstanceId)
        {
            var messageInstance = MessagingService.GetMessageInstance(messageInstanceId);
            if (messageInstance != null)
            {
                TaskReminderInstance reminder = null;
                // Messages of this custom type are reminder messages themselves, so the reminder
                // is looked up by the message's own id.
                if (messageInstance.CustomType == new Guid("78EC444B-DA5E-4A3D-BDBF-179653C03BE4"))
                {
                    reminder = TaskReminderInstance.GetInstance(messageInstance.Id);
                }
                else if (messageInstance is TaskInstance taskInstance)
                {
                    // Ordinary tasks get a user-defined reminder created if none exists yet.
                    reminder = taskInstance.GetOrCreateUserDefinedReminder();
                }

                if (reminder != null)
                {
                    var data = new TaskReminderData();
                    // A removed reminder is reset to defaults, and its due date is returned
                    // without the user time conversion applied in the other branch.
                    if (reminder.Status ==  TaskReminderStatus.Activated)
                    {
                        reminder.InitializeWithDefaults();
                        data.DueDate = reminder.DueDate;
                    }
                    else
                    {
                        data.DueDate = Engine.EngineTimeToCurrentUserTime(reminder.DueDate);
                    }
                    data.Mode = reminder.Mode;
                    data.RelatedInstanceId = reminder.RelatedTaskInstanceId;
                    return data;
                }
            }
            // Null when the message does not exist or no reminder could be obtained.
            return null;
        }

        [XsrfTokenOperationBehavior]
        public long GetOriginalTaskIdByReminder(long reminderTaskInstanceId)
        {
            // The id must belong to a reminder message; the return dereferences the result without
            // a null check.
            var reminder = TaskReminderInstance.GetInstance(reminderTaskInstanceId);
            return reminder.RelatedTaskInstanceId;
        }

        ViewResponse IGridService.GetData(ListViewRequest request)
        {
            // Requests of any other type are answered with null instead of an error.
            var messagesRequest = request as Messages.MessagesViewRequest;
            if (messagesRequest == null)
                return null;
            return GetData(messagesRequest);
        }

        ViewColumnsCollection IGridService.GetColumns()
        {
            return GetColumns();
        }

        private IEnumerable<long> GetIDsMessages(Messages.MessagesViewRequest request, IEnumerable<long> ignoreMessages)
        {
            // Relies on the "Id" column holding long values; Cast throws on any other type.
            var messagesInstanceId = GetColumnValues("Id", request).Cast<long>();
            if (ignoreMessages != null)
            {
                // Except also removes duplicate ids, so each message is processed at most once.
                messagesInstanceId = messagesInstanceId.Except(ignoreMessages);
            }
            return messagesInstanceId;
        }
    }
}
