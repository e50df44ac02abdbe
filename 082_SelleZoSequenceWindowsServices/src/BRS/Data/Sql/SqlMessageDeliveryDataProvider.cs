/*
 * Message delivery data access over stored procedures: it pages not-yet-sent message instances for
 * a service count and mod value, lists the delegate recipients of one message, records send status
 * and retry count by message instance or by activity instance, and loads a message template by
 * name and culture. Each call builds its own command through the inherited Provider, applies the
 * configured database timeout and disposes command and reader before returning, so results are
 * fully materialized collections or scalars.
 */
using System;
using System.Data;
using System.Data.Common;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.WindowsServices.BRS.Messaging;

namespace SelleZo.Sequence.WindowsServices.BRS.Data.Sql
{
    public sealed class SqlMessageDeliveryDataProvider : MessageDeliveryDataProvider
    {
        /// <summary>
        /// pageSize defaults to 0 and is passed through unchanged; how 0 is treated is decided by
        /// the procedure. Rows become items through CreateMessageDeliveryItem, one per row in
        /// reader order.
        /// </summary>
        public override MessageDeliveryItemCollection GetNotDeliveredMessages(int numOfServices, int modValue, int pageSize = 0)
        {
            MessageDeliveryItemCollection coll = new MessageDeliveryItemCollection();
            using (DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spBRS_GetNotSentMessageInstances"))
            {
                cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

                cmd.AddInParameter("@numOfServices", DbType.Int32, 4, numOfServices);
                cmd.AddInParameter("@modValue", DbType.Int32, 4, modValue);
                cmd.AddInParameter("@pageSize", DbType.Int32, 4, pageSize);

                using (IDataReader dr = Provider.ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        MessageDeliveryItem item = this.CreateMessageDeliveryItem(dr);
                        coll.Add(item);
                    }
                }
            }
            return coll;
        }
        /// <summary>
        /// Returns an empty collection when the message has no delegates; each row yields one item
        /// with an email and a name.
        /// </summary>
        public override MessageDelegateItemCollection GetDelegateEmails(Int64 messageInstanceId)
        {
            MessageDelegateItemCollection coll = new MessageDelegateItemCollection();
            using (DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spBRS_GetDelegateEmails"))
            {
                cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

                cmd.AddInParameter("@messageInstanceId", DbType.Int64, 4, messageInstanceId);

                using (IDataReader dr = Provider.ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        MessageDelegateItem item = CreateMessageDelegationItem(dr);
                        coll.Add(item);
                    }
                }
            }
            return coll;
        }

        /// <summary>
        /// Maps one reader row to a delegate item from its email and name columns; the reader must
        /// already be positioned on a row.
        /// </summary>
        private MessageDelegateItem CreateMessageDelegationItem(IDataReader dr)
        {
            MessageDelegateItem item = new MessageDelegateItem()
            {
                Email = dr.Get<string>("fldDelegateEmail"),
                Name = dr.Get<string>("fldDelegateEmpName"),
            };

            return item;
        }
        /// <summary>
        /// Writes the status as a byte together with the retry count supplied by the caller, so the
        /// procedure receives the enum's numeric value.
        /// </summary>
        public override void UpdateSendStatus(Int64 messageInstanceId, SendStatus status, int sendRetries)
        {
            using (DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spBRS_UpdateMessageInstanceSendStatus"))
            {
                cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

                cmd.AddInParameter("@messageInstanceId", DbType.Int64, messageInstanceId);
                cmd.AddInParameter("@sendStatus", DbType.Byte, status);
                cmd.AddInParameter("@sendRetries", DbType.Int32, sendRetries);

                Provider.ExecuteNonQuery(cmd);
            }
        }
        /// <summary>
        /// Same update as UpdateSendStatus, but the procedure receives an activity instance id and
        /// selects the message rows itself.
        /// </summary>
        public override void UpdateSendStatusByActivityInstance(Int64 activityInstanceId, SendStatus status, int sendRetries)
        {
            using (DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spBRS_UpdateMessageInstanceSendStatusByActivityInstance"))
            {
                cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

                cmd.AddInParameter("@activityInstanceId", DbType.Int64, activityInstanceId);
                cmd.AddInParameter("@sendStatus", DbType.Byte, status);
                cmd.AddInParameter("@sendRetries", DbType.Int32, sendRetries);
                
                Provider.ExecuteNonQuery(cmd);
            }
        }

        public override string GetMessageTemplate(string name, System.Globalization.CultureInfo culture)
        {
            using (DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spBRS_GetMessageTemplate"))
            {
                cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

                cmd.AddInParameter("@name", DbType.String, name);
                // Sends culture.Name, so culture must not be null; a null culture throws before
                // the command executes.
                cmd.AddInParameter("@culture", DbType.String, culture.Name);
                
                var scalar = Provider.ExecuteScalar(cmd);
                // Both null (no row) and DBNull (a row with a null value) count as a missing
                // template and throw with the template name; any other value is returned through
                // ToString.
                if (DBNull.Value.Equals(scalar) || scalar == null)
                {
                    throw new Exception(String.Format(
                        "The message template '{0}' does not exist.", 
                        name));
                }
                return scalar.ToString();
            }
        }
    }
}
