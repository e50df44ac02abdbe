/*
 * Serves a message grid over the service layer: it returns rows, distinct column values and column
 * definitions, exports to Excel, and runs per-message commands such as fetch, return, close, mark
 * read or unread, and reminder maintenance. Each single-item command catches its own failure, logs
 * it and reports it in a CommandResult, so one bad id does not stop a batch. The plural variants
 * loop over a caller-supplied id list. The "All" variants first build that list from the same
 * filtered view the grid shows, minus any ids the caller excludes. The messaging service is
 * resolved from the workflow engine on every use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.Flowtime.Services.Views.Messages;
using System.ServiceModel;
using SelleZo.Sequence.Flowtime.Services.Utility;
using SelleZo.Sequence.ServiceModel.Security;
using SelleZo.Sequence.Flowtime.Services.Views.Export;
using System.IO;
using SelleZo.Sequence.Flowtime.Services.Views.Messages.Export;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml;
using SelleZo.Extensions;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Flowtime.Services.Messages
{
    public class GroupMessagesService : FilterableService, IGroupMessagesService, IGridService
    {
        /// <summary>
        /// Resolved from the running engine on each access rather than cached, so every command
        /// uses whatever service the engine currently holds.
        /// </summary>
        protected IMessagingService MessagingService
        {
            get { return Runtime.WorkflowRuntime.Engine.GetService<IMessagingService>(); }
        }

        [XsrfTokenOperationBehavior]
        public ViewResponse GetData(GroupMessagesViewRequest request)
        {
            // The default filter is applied before the view service is built, and GetIDsMessages
            // goes through GetColumnValues, which does the same, so bulk commands act on the rows
            // the user actually sees.
            AddDefualtFilterToRequest(request);
            return new GroupMessagesViewService(this, request).GetData();
        }

        [XsrfTokenOperationBehavior]
        public List<object> GetColumnValues(string columnName, GroupMessagesViewRequest request)
        {
            AddDefualtFilterToRequest(request);

            return new GroupMessagesViewService(this, request).GetColumnValues(columnName);
        }
        [XsrfTokenOperationBehavior]
        public ViewColumnsCollection GetColumns()
        {
            // A bare throw after logging keeps the original stack trace, so callers still get the
            // exception while the event log gets a record of it.
            try
            {
                return Columns;
            }
            catch (Exception exc)
            {
                DiagnosticUtility.EventLog.LogError(exc.Message, exc);
                throw;
            }
        }

        public Stream ExportToExcel(Stream data)
        {
            // The generic argument tells the export helper which request type to read from the
            // posted stream before it calls back into this service for data.
            return ExcelExport.DownloadExcelFile<GroupMessagesViewRequest>(this, data);
        }

        #region INTERFACE IGroupMessagesService

        [XsrfTokenOperationBehavior]
        public CommandResult FetchMessage(long messageInstanceId)
        {
            try
            {
                // On success the result carries the id as text and a false error flag. Any
                // exception, including one from the guard, becomes a flagged result with the
                // exception message instead of propagating.
                Guard.ArgumentNotNullOrEmpty("messageInstanceId", messageInstanceId);
                MessagingService.FetchTaskInstance(messageInstanceId);
                return new CommandResult(messageInstanceId.ToString(), false);
            }
            catch (Exception exc)
            {
                DiagnosticUtility.EventLog.LogError(exc.Message, exc);
                return new CommandResult(messageInstanceId.ToString(), true, exc.Message);
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult FetchMessages(IEnumerable<long> messagesInstanceId)
        {
            var results = new MultipleItemsCommandResult();
            // The id sequence is enumerated here, and each failure is captured inside
            // FetchMessage. For ids 1, 2 and 3 where 2 fails, the batch still holds three results,
            // and only the second is flagged as an error.
            foreach (var id in messagesInstanceId)
            {
                results.Add(FetchMessage(id));
            }
            return results;
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult FetchAllMessages(GroupMessagesViewRequest request, IEnumerable<long> ignoreMessages)
        {
            // The ids are produced lazily, so the view query runs when FetchMessages starts
            // enumerating them, not at this line.
            var IDs = GetIDsMessages(request, ignoreMessages);
            return FetchMessages(IDs);
        }

        #region Return Messages To Sender

        [XsrfTokenOperationBehavior]
        public CommandResult ReturnMessage(long messageInstanceId)
        {
            try
            {
                Guard.ArgumentNotNullOrEmpty("messageInstanceId", messageInstanceId);
                // Uses the same success and error result shape as FetchMessage, so the client can
                // handle every command's results the same way.
                MessagingService.ReturnTaskInstance(messageInstanceId);
                return new CommandResult(messageInstanceId.ToString(), false);
            }
            catch (Exception exc)
            {
                DiagnosticUtility.EventLog.LogError(exc.Message, exc);
                return new CommandResult(messageInstanceId.ToString(), true, exc.Message);
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult ReturnMessages(IEnumerable<long> messagesInstanceId)
        {
            var results = new MultipleItemsCommandResult();
            foreach (var id in messagesInstanceId)
            {
                // Runs one item at a time, so ids processed before a failing id stay returned.
                results.Add(ReturnMessage(id));
            }
            return results;
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult ReturnAllMessages(GroupMessagesViewRequest request, IEnumerable<long> ignoreMessages)
        {
            var IDs = GetIDsMessages(request, ignoreMessages);
            return ReturnMessages(IDs);
        }
        #endregion

        #region Close Messages / Tasks

        [XsrfTokenOperationBehavior]
        public CommandResult MoveMessageToClose(long messageInstanceId)
        {
            try
            {
                Guard.ArgumentNotNullOrEmpty("messageInstanceId", messageInstanceId);

                // Follows the same guard, call and result pattern as the other single-item
                // commands, with failures logged and reported rather than thrown.
                MessagingService.CloseMessageInstance(messageInstanceId);

                return new CommandResult(messageInstanceId.ToString(), false);
            }
            catch (Exception exc)
            {
                DiagnosticUtility.EventLog.LogError(exc.Message, exc);
                return new CommandResult(messageInstanceId.ToString(), true, exc.Message);
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult MoveMessagesToClose(IEnumerable<long> messagesInstanceId)
        {
            var results = new MultipleItemsCommandResult();
            foreach (var id in messagesInstanceId)
            {
                results.Add(MoveMessageToClose(id));
            }
            return results;
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult MoveAllMessagesToClose(GroupMessagesViewRequest request, IEnumerable<long> ignoreMessages)
        {
            var IDs = GetIDsMessages(request, ignoreMessages);
            return MoveMessagesToClose(IDs);
        }

        #endregion

        #region MarkMessages

        [XsrfTokenOperationBehavior]
        public CommandResult MarkMessageAsRead(long messageInstanceId)
        {
            try
            {
                Guard.ArgumentNotNullOrEmpty("messageInstanceId", messageInstanceId);

                // A failure to mark one message is logged and returned as a flagged result, so the
                // batch version below keeps going.
                MessagingService.MarkAsRead(messageInstanceId);

                return new CommandResult(messageInstanceId.ToString(), false);
            }
            catch (Exception exc)
            {
                DiagnosticUtility.EventLog.LogError(exc.Message, exc);
                return new CommandResult(messageInstanceId.ToString(), true, exc.Message);
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult MarkMessagesAsRead(IEnumerable<long> messagesInstanceId)
        {
            var results = new MultipleItemsCommandResult();
            foreach (var id in messagesInstanceId)
            {
                results.Add(MarkMessageAsRead(id));
            }
            return results;
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult MarkAllMessagesAsRead(GroupMessagesViewRequest request, IEnumerable<long> ignoreMessages)
        {
            var IDs = GetIDsMessages(request, ignoreMessages);
            return MarkMessagesAsRead(IDs);
        }

        [XsrfTokenOperationBehavior]
        public CommandResult MarkMessageAsUnread(long messageInstanceId)
        {
            try
            {
                Guard.ArgumentNotNullOrEmpty("messageInstanceId", messageInstanceId);

                // Works like MarkMessageAsRead, but calls MarkAsUnread on the messaging service.
                MessagingService.MarkAsUnread(messageInstanceId);

                return new CommandResult(messageInstanceId.ToString(), false);
            }
            catch (Exception exc)
            {
                DiagnosticUtility.EventLog.LogError(exc.Message, exc);
                return new CommandResult(messageInstanceId.ToString(), true, exc.Message);
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult MarkMessagesAsUnread(IEnumerable<long> messagesInstanceId)
        {
            var results = new MultipleItemsCommandResult();
            foreach (var id in messagesInstanceId)
            {
                results.Add(MarkMessageAsUnread(id));
            }
            return results;
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult MarkAllMessagesAsUnread(GroupMessagesViewRequest request, IEnumerable<long> ignoreMessages)
        {
            var IDs = GetIDsMessages(request, ignoreMessages);
            return MarkMessagesAsUnread(IDs);
        }

        #endregion

        #region ReminderTask

        [XsrfTokenOperationBehavior]
        public void AddOrUpdateReminder(long taskInstanceId, DateTime reminderDate, TaskReminderMode mode)
        {
            // Only task instances get a reminder. Any other message type, or an unknown id, is
            // skipped with no result, and exceptions are not caught here.
            var message = MessagingService.GetMessageInstance(taskInstanceId) as TaskInstance;
            if (message != null)
            {
                var reminder = message.GetOrCreateUserDefinedReminder();
                // The date arrives in the current user's time and is stored in engine time.
                // GetReminderData converts it back for display.
                reminder.DueDate = Engine.CurrentUserTimeToEngineTime(reminderDate);
                reminder.Mode = mode;
                reminder.Save();
            }
        }

        [XsrfTokenOperationBehavior]
        public CommandResult DeleteReminder(long taskInstanceId)
        {
            var message = MessagingService.GetMessageInstance(taskInstanceId) as TaskInstance;
            if (message != null)
            {
                var reminder = message.GetUserDefinedReminder();
                // A reminder is deleted only if it exists, is not read-only and is not already
                // deleted. In every other case the id comes back flagged as an error with no
                // message.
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
            var results = new MultipleItemsCommandResult();
            foreach (var id in messagesInstanceId)
            {
                // DeleteReminder has no try/catch, so an exception thrown while deleting one id
                // ends the whole batch.
                results.Add(DeleteReminder(id));
            }
            return results;
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult DeleteAllReminders(GroupMessagesViewRequest request, IEnumerable<long> ignoreMessages)
        {
            var IDs = GetIDsMessages(request, ignoreMessages);
            return DeleteReminders(IDs);
        }

        [XsrfTokenOperationBehavior]
        public TaskReminderData GetReminderData(long messageInstanceId)
        {
            // Any message type is accepted here, unlike AddOrUpdateReminder, because a reminder
            // can be reached in either of two ways below.
            var message = MessagingService.GetMessageInstance(messageInstanceId);
            if (message != null)
            {
                TaskReminderInstance reminder = null;
                // When the message has this fixed custom type, its own Id is used to load a
                // TaskReminderInstance directly. Otherwise a task instance gets its user-defined
                // reminder, which is created if missing.
                if (message.CustomType == new Guid("78EC444B-DA5E-4A3D-BDBF-179653C03BE4"))
                {
                    reminder = TaskReminderInstance.GetInstance(message.Id);
                }
                else if (message is TaskInstance)
                {
                    reminder = ((TaskInstance)message).GetOrCreateUserDefinedReminder();
                }

                if (reminder != null)
                {
                    var result = new TaskReminderData();
                    // An activated reminder is reset with InitializeWithDefaults, and its due date
                    // is returned without conversion. For every other status the stored engine
                    // time is converted to the current user's time.
                    if (reminder.Status == TaskReminderStatus.Activated)
                    {
                        reminder.InitializeWithDefaults();
                        result.DueDate = reminder.DueDate;
                    }
                    else
                    {
                        result.DueDate = Engine.EngineTimeToCurrentUserTime(reminder.DueDate);
                    }
                    result.Mode = reminder.Mode;
                    // The related id lets the client go from a reminder message back to the task
                    // it belongs to.
                    result.RelatedInstanceId = reminder.RelatedTaskInstanceId;
                    return result;
                }
            }

            // Null means the id matched no message, or the message was neither of the
            // reminder-bearing kinds.
            return null;
        }

        [XsrfTokenOperationBehavior]
        public long GetOriginalTaskIdByReminder(long reminderTaskInstanceId)
        {
            // Maps a reminder message id to the id of the task it refers to, using the same lookup
            // as the custom-type branch in GetReminderData.
            return TaskReminderInstance.GetInstance(reminderTaskInstanceId).RelatedTaskInstanceId;
        }

        #endregion

        #endregion

        #region INTERFACE IGridService

        /// <summary>
        /// This is the generic grid entry point used by shared grid code. A request of any other
        /// type, such as a plain ListViewRequest, gets null instead of an exception.
        /// </summary>
        ViewResponse IGridService.GetData(ListViewRequest request)
        {
            var data = request as GroupMessagesViewRequest;
            if (data == null)
            {
                return null;
            }
            return GetData(data);
        }

        ViewColumnsCollection IGridService.GetColumns()
        {
            // Delegates to the public method, so the grid path gets the same logging and rethrow.
            return GetColumns();
        }

        #endregion

        private IEnumerable<long> GetIDsMessages(GroupMessagesViewRequest request, IEnumerable<long> ignoreMessages)
        {
            // Cast<long> expects the Id column to come back as boxed longs. Except also removes
            // duplicates, so for ids 5, 7, 7 and 9 with 7 ignored, the result is 5 and 9.
            var IDs = GetColumnValues("Id", request).Cast<long>();
            if (ignoreMessages != null)
            {
                // A null ignore list means nothing is excluded, and the sequence stays deferred
                // until a caller enumerates it.
                IDs = IDs.Except(ignoreMessages);
            }
            return IDs;
        }
    }
}
