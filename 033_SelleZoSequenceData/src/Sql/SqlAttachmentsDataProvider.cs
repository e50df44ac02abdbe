/*
 * Reads, inserts, updates and deletes attachment records through SQL Server stored procedures,
 * with one procedure call per operation. Each method builds a stored-procedure command through the
 * inherited Provider, applies the configured database command timeout, binds typed parameters and
 * runs the command. Add and update bind the same eight parameters from an
 * AttachmentsTableParameters, so a new or renamed column has to be changed in both. The read path
 * copies the single returned row back into an AttachmentInfo.
 */
using System;
using System.Data;
using System.Data.Common;

using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data.Sql
{
	/// <summary>
	/// Provides SQL Server data provider for <see cref="SelleZo.Sequence.Forms.AttachmentsProvider"/>
	/// </summary>
	internal class SqlAttachmentsDataProvider : AttachmentsDataProvider
	{
        /// <summary>
        /// Gets the attachment.
        /// </summary>
        /// <param name="attachmentId">Attachment identifier.</param>
        /// <returns>Attachment</returns>
        internal override AttachmentInfo GetAttachment(Guid attachmentId)
		{
			// Stays null when the procedure returns no row, so an unknown id gives the caller null
			// rather than an exception.
			AttachmentInfo attachment = null;

			DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spRT_GetAttachment");
			// The timeout is read from configuration on every call, so a changed setting applies
			// from the next command on.
			command.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;
            command.AddInParameter("@attachmentId", DbType.Guid, attachmentId);
            // The reader is disposed at the end of the using block, after the row has been copied
            // into the object.
            using (IDataReader reader = Provider.ExecuteReader(command))
			{
				// Only the first row is read; any further rows the procedure returns are ignored.
				if (reader.Read())
				{
					attachment = new AttachmentInfo();
					// The id comes from the argument, not from a column of the row.
					attachment.AttachmentId = attachmentId;
					attachment.FileName = reader.Get<string>("fldFileName");
					attachment.Content = reader.Get<Byte[]>("fldContent");
					attachment.ContentLength = reader.Get<Int32>("fldContentLength");
					attachment.ContentType = reader.Get<string>("fldContentType");
					// AccessMode is read straight into the enum; AddAttachment and
					// UpdateAttachment write it as DbType.Byte.
					attachment.AccessMode = reader.Get<AttachmentAccessMode>("fldAccessMode");
					// Both instance links are nullable, so an attachment row can lack either one.
					attachment.ActivityInstanceId = reader.GetNullable<Int64>("fldIActId");
					attachment.MessageInstanceId = reader.GetNullable<Int64>("fldAIId");
				}
			}

			return attachment;
		}

        /// <summary>
        /// Adds the attachment to the data provider.
        /// </summary>
        /// <param name="parameters">The attachment parameters.</param>
        internal override void AddAttachment(AttachmentsTableParameters parameters)
		{
			// The caller supplies the Guid key, since nothing here generates it; what a duplicate
			// id does is up to the procedure.
			DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spRT_AddAttachment");
			command.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;
            command.AddInParameter("@attachmentId", DbType.Guid, parameters.AttachmentId);
            command.AddInParameter("@activityInstanceId", DbType.Int64, parameters.ActivityInstanceId);
            command.AddInParameter("@messageInstanceId", DbType.Int64, parameters.MessageInstanceId);
            command.AddInParameter("@fileName", DbType.String, parameters.FileName);
            command.AddInParameter("@contentType", DbType.String, parameters.ContentType);
            command.AddInParameter("@contentLength", DbType.Int32, parameters.ContentLength);
            command.AddInParameter("@content", DbType.Binary, parameters.Content);
            // The enum is bound as a single byte, which matches how GetAttachment reads it back.
            command.AddInParameter("@accessMode", DbType.Byte, parameters.AccessMode);

			Provider.ExecuteNonQuery(command);
		}

        /// <summary>
        /// Updates the attachment.
        /// </summary>
        /// <param name="parameters">The attachment parameters.</param>
        internal override void UpdateAttachment(AttachmentsTableParameters parameters)
		{
			// Binds the same parameter set as AddAttachment, with AttachmentId as the key; what
			// happens for an id with no row is up to the procedure.
			DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spRT_UpdateAttachment");
			command.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;
            command.AddInParameter("@attachmentId", DbType.Guid, parameters.AttachmentId);
            command.AddInParameter("@activityInstanceId", DbType.Int64, parameters.ActivityInstanceId);
            command.AddInParameter("@messageInstanceId", DbType.Int64, parameters.MessageInstanceId);
            command.AddInParameter("@fileName", DbType.String, parameters.FileName);
            command.AddInParameter("@contentType", DbType.String, parameters.ContentType);
            command.AddInParameter("@contentLength", DbType.Int32, parameters.ContentLength);
            command.AddInParameter("@content", DbType.Binary, parameters.Content);
            command.AddInParameter("@accessMode", DbType.Byte, parameters.AccessMode);

			Provider.ExecuteNonQuery(command);
		}

        /// <summary>
        /// Deletes the attachment.
        /// </summary>
        /// <param name="attachmentId">The attachment identifier.</param>
        internal override void DeleteAttachment(Guid attachmentId)
		{
			// Only the key is needed; the procedure decides what deleting an absent id does.
			DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spRT_DeleteAttachment");
			command.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;
            command.AddInParameter("@attachmentId", DbType.Guid, attachmentId);

			Provider.ExecuteNonQuery(command);
		}
	}
}
