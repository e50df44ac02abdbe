using System;
using System.Collections.Generic;
using System.Data;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Stores, reads and removes attachments in the attachments system table.
	/// </summary>
	public sealed class AttachmentsManager
	{
		private readonly DbTableDataSourceDefinition attachmentsTable;

		public AttachmentsManager(DbTableDataSourceDefinition attachmentsTable)
		{
			this.attachmentsTable = attachmentsTable;
		}

		/// <summary>
		/// A manager for the attachments table registered with the context's data manager.
		/// </summary>
		public static AttachmentsManager Create(WorkflowContext context)
		{
			return new AttachmentsManager(context.SystemDataManager.GetDataSourceDefinition(DbSystemTableDataSourceDefinition.TableAttachments));
		}

		/// <summary>
		/// The attachment with the id, or null when there is none.
		/// </summary>
		public static AttachmentInfo GetAttachment(IWorkflowEngine engine, Guid attachmentId)
		{
			return engine.GetDataProviderWithCheck<IAttachmentsDataProvider>().GetAttachment(attachmentId);
		}

		/// <summary>
		/// As <see cref="GetAttachment(IWorkflowEngine, Guid)"/>, but a private attachment is given
		/// only to the activity instance it belongs to; for any other it is null.
		/// </summary>
		public static AttachmentInfo GetAttachment(IWorkflowEngine engine, Guid attachmentId, ActivityInstance activityInstance)
		{
			AttachmentInfo attachment = GetAttachment(engine, attachmentId);
			if (attachment != null && attachment.AccessMode == AttachmentAccessMode.Private
				&& attachment.ActivityInstanceId.HasValue && (activityInstance == null || attachment.ActivityInstanceId.Value != activityInstance.Id))
				return null;
			return attachment;
		}

		public AttachmentInfo GetAttachment(Guid attachmentId)
		{
			var table = new DataTable();
			Executor.LoadDataTable(table, KeyOf(attachmentId));
			if (table.Rows.Count == 0)
				return null;
			DataRow row = table.Rows[0];
			return new AttachmentInfo
			{
				AttachmentId = attachmentId,
				FileName = Value<string>(row, AttachmentsTableParameters.FieldFileName),
				ContentType = Value<string>(row, AttachmentsTableParameters.FieldContentType),
				ContentLength = Value<int>(row, AttachmentsTableParameters.FieldContentLength),
				Content = Value<byte[]>(row, AttachmentsTableParameters.FieldContent),
				AccessMode = (AttachmentAccessMode)Value<byte>(row, AttachmentsTableParameters.FieldAccessMode),
				ActivityInstanceId = Value<long?>(row, AttachmentsTableParameters.FieldActivityInstanceId),
				MessageInstanceId = Value<long?>(row, AttachmentsTableParameters.FieldMessageInstanceId)
			};
		}

		public void AddAttachment(AttachmentInfo attachment)
		{
			Executor.ExecuteInsert(new AttachmentsTableParameters(attachment).Parameters);
		}

		public void UpdateAttachment(AttachmentInfo attachment)
		{
			Executor.ExecuteUpdate(new AttachmentsTableParameters(attachment).Parameters, KeyOf(attachment.AttachmentId));
		}

		public void DeleteAttachment(Guid attachmentId)
		{
			Executor.ExecuteDelete(KeyOf(attachmentId));
		}

		/// <summary>
		/// Copies the attachment under a new id for the target activity instance; an attachment of
		/// another activity instance than the source is not copied and Guid.Empty is returned.
		/// </summary>
		public Guid DuplicateAttachment(Guid attachmentId, ActivityInstance sourceInstance, ActivityInstance targetInstance)
		{
			AttachmentInfo attachment = GetAttachment(attachmentId);
			if (attachment == null || (attachment.ActivityInstanceId.HasValue && attachment.ActivityInstanceId.Value != sourceInstance.Id))
				return Guid.Empty;
			attachment.AttachmentId = Guid.NewGuid();
			attachment.ActivityInstanceId = targetInstance.Id;
			AddAttachment(attachment);
			return attachment.AttachmentId;
		}

		private IDbTableDataSourceExecutor Executor => (IDbTableDataSourceExecutor)attachmentsTable.GetExecutor();

		private static IDictionary<string, object> KeyOf(Guid attachmentId)
		{
			return new Dictionary<string, object> { { AttachmentsTableParameters.FieldId, attachmentId } };
		}

		private static T Value<T>(DataRow row, string column)
		{
			if (!row.Table.Columns.Contains(column) || row[column] == DBNull.Value)
				return default(T);
			return (T)row[column];
		}
	}
}
