using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Instance of a file upload field: Value holds the file name (main column) and AttachmentId
	/// the stored attachment (".value" column). AttachmentInfo holds a newly uploaded file until
	/// the data source stores it.
	/// </summary>
	[Serializable]
	public class FileUploadFieldInstance : InputFieldInstance
	{
		private Guid attachmentId;
		private AttachmentInfo attachmentInfo;

		public FileUploadFieldInstance(FileUploadField field)
			: base(field)
		{
		}

		public Guid AttachmentId
		{
			get { return attachmentId; }
			set { attachmentId = value; }
		}

		/// <summary>
		/// Setting a file also sets the value to its name; the id follows once the file is stored.
		/// </summary>
		public AttachmentInfo AttachmentInfo
		{
			get { return attachmentInfo; }
			set
			{
				attachmentInfo = value;
				Value = value == null ? string.Empty : value.FileName;
			}
		}

		protected override void Load(IDictionary<string, object> items)
		{
			base.Load(items);
			var field = Field as FileUploadField;
			object id;
			if (field != null && items.TryGetValue(field.DbSecondaryFieldName, out id))
				attachmentId = id is Guid ? (Guid)id : Guid.Empty;
		}

		protected override void Save(IDictionary<string, object> items)
		{
			base.Save(items);
			var field = Field as FileUploadField;
			if (field != null)
			{
				Guid id = attachmentInfo != null ? attachmentInfo.AttachmentId : attachmentId;
				items[field.DbSecondaryFieldName] = id == Guid.Empty ? (object)null : id;
			}
		}
	}
}
