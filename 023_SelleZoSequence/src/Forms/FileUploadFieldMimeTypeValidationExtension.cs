/*
 * Validation rule for file upload fields. It passes when there is no upload instance, no
 * attachment or no file name. It fails only when MimeTypes.IsAllowed rejects the name. On failure
 * it stores a localized message filled with the extension and the file name, for example ".exe"
 * and "report.exe". Message keeps the text from the last failed call.
 */
using SelleZo.Sequence.Net;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using System;
using System.IO;
using System.Text;

namespace SelleZo.Sequence.Forms
{
	public sealed class FileUploadFieldMimeTypeValidationExtension : FormFieldValidationExtension
	{
		private string message;

		public override Type FormFieldType
		{
			get { return typeof(FileUploadField); }
		}

		public override string Message
		{
			get { return this.message;  }
		}

		public override bool Validate(object fieldInstance)
		{
			FileUploadFieldInstance instance = fieldInstance as FileUploadFieldInstance;

			if (instance != null && instance.AttachmentInfo != null)
			{
				string fileName = instance.AttachmentInfo.FileName;

				if (!string.IsNullOrEmpty(fileName))
				{
					if (!MimeTypes.IsAllowed(fileName))
					{
						this.message = RsUtil.Format(WorkflowRuntime.Engine.GetService<IResourceManagerProvider>().GetGlobalResourceManager().GetString("MsgFileUploadFieldMimeTypeValidationExtensionMessage"), Path.GetExtension(fileName), fileName);
						return false;
					}
				}
			}
			return true;
		}
	}
}
