/*
 * Reminder data access: it loads task reminders that have no message instance yet for a service
 * count and mod value, stamped with the workflow engine's current time, and updates a reminder
 * with the message instance created for it and a new status. Both use stored procedures through
 * the inherited Provider.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.DirectoryServices;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.WindowsServices.BRS;
using SelleZo.Sequence.WindowsServices.BRS.Messaging;

namespace SelleZo.Sequence.WindowsServices.BRS.Data.Sql
{
    public sealed class SqlReminderMessageCreatorDataProvider : ReminderMessageCreatorDataProvider
    {
        public override IList<Reminder> GetTaskReminders(int numOfServices, int modValue)
        {
            List<Reminder> reminders = new List<Reminder>();

            using (DbCommand cmd = Provider.CreateStoredProcCommand("spBRS_GetTaskRemindersWithNoMessageInstances"))
            {
                cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

                cmd.AddInParameter("@numOfServices", DbType.Int32, 4, numOfServices);
                cmd.AddInParameter("@modValue", DbType.Int32, 4, modValue);
                // The engine's clock, not the database server's, supplies @now, so the time the
                // procedure works with is engine time.
                cmd.AddInParameter("@now", DbType.DateTime, WorkflowRuntime.Engine.GetEngineTime());

                using (IDataReader dr = Provider.ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        // Columns map positionally to the Reminder constructor; fldAIId is read as
                        // a nullable long, so a reminder without that activity instance gets null
                        // rather than a read failure.
                        Reminder reminder = new Reminder(
                            dr.Get<long>("fldId"),
                            dr.Get<long>("fldIWfId"),
                            dr.Get<long>("fldRelatedAIId"),
                            dr.Get<int>("fldUserId"),
                            dr.Get<DateTime>("fldDate"),
                            dr.Get<TaskReminderMode>("fldMode"),
                            dr.GetNullable<long>("fldAIId"),
                            dr.Get<TaskReminderStatus>("fldStatus"),
                            dr.Get<DateTime>("fldCreatedAt"),
                            dr.Get<DateTime>("fldUpdatedAt"),
                            dr.Get<string>("fldSubject")
                            );

                        reminders.Add(reminder);
                    }

                    // Returning inside the using blocks still disposes reader and command; an
                    // empty list is returned when no row matches.
                    return reminders;
                }
            }
        }

        public override void UpdateTaskReminder(long taskInstanceId, int userId, long messageInstanceId, TaskReminderStatus status)
        {
            using (DbCommand cmd = Provider.CreateStoredProcCommand("spBRS_UpdateTaskReminder"))
            {
                cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

                cmd.AddInParameter("@taskInstanceId", DbType.Int64, taskInstanceId);
                cmd.AddInParameter("@userId", DbType.Int32, userId);
                cmd.AddInParameter("@messageInstanceId", DbType.Int64, messageInstanceId);
                // Status is sent as a one-byte value, so the enum's numeric values must fit in a
                // byte.
                cmd.AddInParameter("@status", DbType.Byte, 1, status);

                Provider.ExecuteNonQuery(cmd);
            }
        }
    }
}
