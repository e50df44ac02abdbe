/*
 * Converts AsyncFileUploadClientState to and from the plain dictionaries that JavaScriptSerializer
 * works with. Deserialize and Serialize use the same five field names and write numbers and ids as
 * invariant-culture text, so what one side writes, the other reads back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Web.Script.Serialization;
using SelleZo.Sequence.Forms.Web.UI.Controls.AsyncUpload;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    /// <summary>
    /// Reads the client state of an AsyncFileUpload: each entry of "UploadedFiles" becomes an
    /// <see cref="UploadedFileInfo"/>, with its fields read one by one as text, so no entry is
    /// read as a nested dictionary of another file.
    /// </summary>
    internal class AsyncFileUploadClientStateConverter : JavaScriptConverter
    {
        public override IEnumerable<Type> SupportedTypes
        {
            // The serializer routes only the client state type to this converter, not
            // UploadedFileInfo on its own.
            get { return new[] { typeof(AsyncFileUploadClientState) }; }
        }

        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            var state = new AsyncFileUploadClientState();
            var files = new List<UploadedFileInfo>();
            object value;
            // A missing or non-enumerable "UploadedFiles" yields an empty array, not null.
            if (dictionary.TryGetValue("UploadedFiles", out value) && value is IEnumerable)
            {
                foreach (object item in (IEnumerable)value)
                {
                    // Entries that are not JSON objects are skipped without error.
                    var fields = item as IDictionary<string, object>;
                    if (fields == null)
                    {
                        continue;
                    }
                    var info = new UploadedFileInfo();
                    info.FileName = GetText(fields, "FileName");
                    info.ContentType = GetText(fields, "ContentType");
                    info.TempFileName = GetText(fields, "TempFileName");
                    string length = GetText(fields, "ContentLength");
                    // A missing or empty length gives 0. Any other text must parse as an invariant
                    // long, so "1024" becomes 1024; anything else makes long.Parse throw.
                    info.ContentLength = string.IsNullOrEmpty(length) ? 0 : long.Parse(length, CultureInfo.InvariantCulture);
                    string fileId = GetText(fields, "FileId");
                    // new Guid throws on text that is not a Guid, which fails the whole
                    // deserialization.
                    info.FileId = string.IsNullOrEmpty(fileId) ? Guid.Empty : new Guid(fileId);
                    files.Add(info);
                }
            }
            state.UploadedFiles = files.ToArray();
            return state;
        }

        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            var state = (AsyncFileUploadClientState)obj;
            var files = new List<object>();
            // A null UploadedFiles array is written as an empty list.
            foreach (UploadedFileInfo info in state.UploadedFiles ?? new UploadedFileInfo[0])
            {
                files.Add(new Dictionary<string, object>
                {
                    { "FileName", info.FileName },
                    { "ContentType", info.ContentType },
                    { "ContentLength", info.ContentLength.ToString(CultureInfo.InvariantCulture) },
                    { "TempFileName", info.TempFileName },
                    { "FileId", info.FileId.ToString("D") }
                });
            }
            return new Dictionary<string, object> { { "UploadedFiles", files } };
        }

        private static string GetText(IDictionary<string, object> fields, string name)
        {
            object value;
            // Any non-null value becomes text through Convert, so a JSON number 1024 reaches
            // long.Parse as "1024".
            return fields.TryGetValue(name, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
        }
    }
}
