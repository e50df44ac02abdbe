/*
 * Supports a control that carries several uploaded files. AsyncUploadedFile keeps the FileId from
 * the posted file info and opens its stream once. BatchAsyncFileUpload lifts the single-file limit
 * and exposes only the file whose FileId equals UniqueFileId. Its content, name and validation
 * look that file up again on each call instead of reusing an earlier result.
 */
using System;
using System.Security.Permissions;
using System.Web.UI;

using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web.UI.AsyncUpload;
using SelleZo.Sequence.Forms.Web.UI.Controls.AsyncUpload;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
	internal class AsyncUploadedFile : SelleZo.Rad.Web.UI.AsyncUploadedFile
	{
		public AsyncUploadedFile(RadAsyncUpload asyncUpload, UploadedFileInfo fileInfo)
			: base(asyncUpload, fileInfo)
		{
			this.fileId = fileInfo.FileId;
		}

		private Guid fileId;
		public virtual Guid FileId
		{
			get { return fileId; }
		}

		private System.IO.Stream inputStream;

		/// <summary>
		/// GetStream is called on first access and the same stream is returned afterwards, so all
		/// readers share its position.
		/// </summary>
		public override System.IO.Stream InputStream
		{
			get
			{
				if (inputStream == null)
				{
					this.inputStream = GetStream();
				}
				return this.inputStream;
			}
		}
	}

	[BindableControlAdapter(typeof(SelleZo.Sequence.Forms.Web.UI.Controls.Adapters.FileUploadAdapter))]
	internal sealed class BatchAsyncFileUpload : AsyncFileUpload
	{
		#region Properties
		private Guid uniqueFileId;
		public string UniqueFileId
		{
			get { return uniqueFileId.ToString(); }
			// Guid.TryParse sets the id to Guid.Empty when the text is not a valid Guid.
			set { Guid.TryParse(value, out uniqueFileId); }
		}
		#endregion

		/// <summary>
		/// Gets the content of the uploaded file.
		/// </summary>
		internal override byte[] UploadedFileContent
		{
			get
			{
				UploadedFile uploadedFile = UploadedFiles.Count > 0 ? GetFileByGuid(UploadedFiles, uniqueFileId) : null;
				if (uploadedFile != null)
				{
					// Due to the fact that the byte array could be too large, we are not considering
					// the possibility of storing it as a member of the BatchAsyncFileUpload instance. 
					var inputStream = uploadedFile.InputStream;
					// Rewinds after reading so a later read of InputStream starts at the
					// beginning; when no file matches, an empty array is returned.
					byte[] bytes = new byte[inputStream.Length];
					inputStream.Read(bytes, 0, (int)inputStream.Length);
					this.uploadedFileContent = bytes;
					inputStream.Seek(0, System.IO.SeekOrigin.Begin);
				}
				else
				{
					this.uploadedFileContent = new byte[0];
				}

				return uploadedFileContent;
			}
		}

		private byte[] uploadedFileContent;

		private string uploadedFileName;
		public override string UploadedFileName
		{
			get
			{
				if (UploadedFiles.Count > 0)
				{
					UploadedFile uploadedFile = GetFileByGuid(UploadedFiles, uniqueFileId);
					if (uploadedFile != null)
					{
						this.uploadedFileName = System.IO.Path.GetFileName(uploadedFile.FileName);
					}
					else
					{
						this.uploadedFileName = String.Empty;
					}
				}
				else
				{
					this.uploadedFileName = String.Empty;
				}

				return uploadedFileName;
			}
		}

		/// <summary>
		/// Runs the same checks as the base Validate, but on the matched file; with no match,
		/// IsValid stays true.
		/// </summary>
		public override void Validate()
		{
			this.IsValid = true;

			UploadedFile file = null;

			if (UploadedFiles.Count > 0)
			{
				file = GetFileByGuid(UploadedFiles, uniqueFileId);
			}

			if (file != null)
			{
				this.IsValid = this.IsValidSize(file) && this.IsValidExtension(file) && this.IsValidMimeType(file);

				if (!this.IsValid && this.Page != null)
				{
					if (this.SetFocusOnError)
					{
						this.Page.SetFocus(this);
					}
				}
			}
		}

		public override int MaxFileInputsCount
		{
			get { return int.MaxValue; }
			set { /* Do nothing... */ }
		}

		/// <summary>
		/// Returns the first AsyncUploadedFile whose FileId equals the id, or null; files of any
		/// other type are skipped.
		/// </summary>
		private UploadedFile GetFileByGuid(UploadedFileCollection uploadedFiles, Guid uniqueFileId)
		{
			foreach (UploadedFile file in uploadedFiles)
			{
				AsyncUploadedFile asyncFile = file as AsyncUploadedFile;
				if ((asyncFile != null) && asyncFile.FileId == uniqueFileId)
				{
					return file;
				}
			}

			return null;
		}
	}
}
