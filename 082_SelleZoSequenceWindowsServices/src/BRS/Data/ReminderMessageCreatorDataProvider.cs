/*
 * Declares reminder data access: one call fetches task reminders for a numOfServices/modValue
 * pair, and another records, per task instance and user, the message created and its status.
 * Initialize must run first, because it builds the DataProvider that subclasses use.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.Common;

namespace SelleZo.Sequence.WindowsServices.BRS.Data
{
    public abstract class ReminderMessageCreatorDataProvider : Providers.IReminderMessageCreatorDataProvider
    {
        private DataProvider provider;

        protected DataProvider Provider
        {
            get { return this.provider; }
        }

        public void Initialize(NameValueCollection config)
        {
            this.provider = DataProviderFactory.Create(config);
        }

        public abstract IList<Messaging.Reminder> GetTaskReminders(Int32 numOfServices, Int32 modValue);
        public abstract void UpdateTaskReminder(Int64 taskInstanceId, Int32 userId, Int64 messageInstanceId, TaskReminderStatus status);
    }
}
