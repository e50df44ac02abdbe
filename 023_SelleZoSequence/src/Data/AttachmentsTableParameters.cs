/*
 * Holds the parameter values for one row of the attachments table, keyed by the column names
 * declared as constants. EnsureParametersKey seeds every column with DBNull.Value. The second
 * constructor copies an AttachmentInfo, replacing null references with DBNull.Value so they can be
 * passed as database values. Every property reads and writes the shared Parameters entry of its
 * column, so the constructor and later assignments change the same stored values.
 */
using System;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Column values of one row of the attachments table.
	/// </summary>
	internal sealed class AttachmentsTableParameters : TableParameters
	{
		internal const string FieldId = "fldId";
		internal const string FieldActivityInstanceId = "fldIActId";
		internal const string FieldMessageInstanceId = "fldAIId";
		internal const string FieldFileName = "fldFileName";
		internal const string FieldContentType = "fldContentType";
		internal const string FieldContentLength = "fldContentLength";
		internal const string FieldContent = "fldContent";
		internal const string FieldAccessMode = "fldAccessMode";

		internal AttachmentsTableParameters()
		{
		}

		internal AttachmentsTableParameters(AttachmentInfo info)
		{
			AttachmentId = info.AttachmentId;
			// The cast to object lets ?? replace a null value with DBNull.Value whatever the
			// member's declared type is.
			ActivityInstanceId = (object)info.ActivityInstanceId ?? DBNull.Value;
			MessageInstanceId = (object)info.MessageInstanceId ?? DBNull.Value;
			FileName = (object)info.FileName ?? DBNull.Value;
			ContentType = (object)info.ContentType ?? DBNull.Value;
			// AttachmentId and ContentLength are copied as they are, with no DBNull.Value
			// substitution.
			ContentLength = info.ContentLength;
			Content = (object)info.Content ?? DBNull.Value;
			// The access mode is stored as its byte value, not as the enum.
			AccessMode = (byte)info.AccessMode;
		}

		internal object AttachmentId { get { return Parameters[FieldId]; } set { Parameters[FieldId] = value; } }
		internal object ActivityInstanceId { get { return Parameters[FieldActivityInstanceId]; } set { Parameters[FieldActivityInstanceId] = value; } }
		internal object MessageInstanceId { get { return Parameters[FieldMessageInstanceId]; } set { Parameters[FieldMessageInstanceId] = value; } }
		internal object FileName { get { return Parameters[FieldFileName]; } set { Parameters[FieldFileName] = value; } }
		internal object ContentType { get { return Parameters[FieldContentType]; } set { Parameters[FieldContentType] = value; } }
		internal object ContentLength { get { return Parameters[FieldContentLength]; } set { Parameters[FieldContentLength] = value; } }
		internal object Content { get { return Parameters[FieldContent]; } set { Parameters[FieldContent] = value; } }
		internal object AccessMode { get { return Parameters[FieldAccessMode]; } set { Parameters[FieldAccessMode] = value; } }

		protected override void EnsureParametersKey()
		{
			// Seeds the eight columns in the order of the constants, each one with DBNull.Value.
			foreach (string field in new[] { FieldId, FieldActivityInstanceId, FieldMessageInstanceId, FieldFileName, FieldContentType, FieldContentLength, FieldContent, FieldAccessMode })
				Parameters.Add(field, DBNull.Value);
		}
	}
}
