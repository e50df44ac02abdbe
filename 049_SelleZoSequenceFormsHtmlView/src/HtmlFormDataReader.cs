using System;
using System.IO;
using System.Web;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms.HtmlView.Utility;

namespace SelleZo.Sequence.Forms.HtmlView
{
    /// <summary>
    /// Reads the values an HTML form posted, one form row at a time, in the order the view renders
    /// them. A single form is one row, posted under the plain input names. In a multiple form
    /// each stored row has the id its row element carries (1 for the first key, 2 for the
    /// second...) and the appended new row has id 0; a row's inputs are posted as
    /// "name_id", e.g. "Amount_2".
    /// </summary>
    public sealed class HtmlFormDataReader
    {
        private readonly HttpRequest request;
        private readonly DataKey[] dataKeys;
        private readonly bool appendNewRow;
        private readonly bool isMultiple;
        private readonly int rowEventData;
        private int position = -1;

        /// <summary>
        /// dataKeys are the keys of the stored rows the page showed (null for none), appendNewRow
        /// adds a row to insert, and rowEventData is the id of the row the client marked for
        /// deletion (-1 for none).
        /// </summary>
        public HtmlFormDataReader(DataKey[] dataKeys, bool appendNewRow, bool isMultiple, int rowEventData)
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
            {
                throw ThrowUtil.HttpContextExpected();
            }

            this.request = context.Request;
            this.dataKeys = dataKeys ?? new DataKey[0];
            this.appendNewRow = appendNewRow;
            this.isMultiple = isMultiple;
            this.rowEventData = rowEventData;
        }

        private int RowCount
        {
            get
            {
                if (!isMultiple)
                {
                    return 1;
                }

                return dataKeys.Length + (appendNewRow ? 1 : 0);
            }
        }

        private bool IsNewRow
        {
            get { return isMultiple ? position >= dataKeys.Length : appendNewRow || dataKeys.Length == 0; }
        }

        /// <summary>
        /// Moves to the next posted row; false once every row has been read.
        /// </summary>
        internal bool Read()
        {
            if (position < RowCount)
            {
                position++;
            }

            return position < RowCount;
        }

        /// <summary>
        /// The key of the stored row the current row edits; null for a new row.
        /// </summary>
        internal DataKey DataKey
        {
            get { return IsNewRow ? null : dataKeys[position]; }
        }

        /// <summary>
        /// A new row is inserted, the stored row the client marked is deleted and any other stored
        /// row is updated.
        /// </summary>
        internal FormInstanceRowActionType ActionType
        {
            get
            {
                if (IsNewRow)
                {
                    return FormInstanceRowActionType.Insert;
                }

                return isMultiple && position + 1 == rowEventData ? FormInstanceRowActionType.Delete : FormInstanceRowActionType.Update;
            }
        }

        private string GetInputName(string name)
        {
            if (!isMultiple)
            {
                return name;
            }

            return name + "_" + (IsNewRow ? 0 : position + 1);
        }

        /// <summary>
        /// Whether the current row posted an input of that name.
        /// </summary>
        public bool HasValue(string name)
        {
            return request.Form[GetInputName(name)] != null;
        }

        /// <summary>
        /// The posted text of the input in the current row; null when it was not posted.
        /// </summary>
        public object GetValue(string name)
        {
            return request.Form[GetInputName(name)];
        }

        /// <summary>
        /// The file posted by the file input of the current row, read into memory; null when no
        /// file was chosen. The attachment id stays empty until the file is stored.
        /// </summary>
        public AttachmentInfo GetAttachment(string name)
        {
            HttpPostedFile file = request.Files[GetInputName(name)];
            if (file == null || String.IsNullOrEmpty(file.FileName))
            {
                return null;
            }

            Stream stream = file.InputStream;
            if (!stream.CanSeek)
            {
                throw ThrowUtil.AttachmentInfoContentStreamNotSeekable();
            }

            byte[] content = new byte[file.ContentLength];
            int read = 0;
            int count;
            stream.Seek(0, SeekOrigin.Begin);
            while (read < content.Length && (count = stream.Read(content, read, content.Length - read)) > 0)
            {
                read += count;
            }

            if (read < content.Length)
            {
                throw ThrowUtil.AttachmentInfoContentStreamLengthNotReached();
            }

            return new AttachmentInfo
            {
                // Some browsers post the full client path; only the file name is kept.
                FileName = Path.GetFileName(file.FileName),
                ContentType = file.ContentType,
                ContentLength = file.ContentLength,
                Content = content
            };
        }
    }
}
