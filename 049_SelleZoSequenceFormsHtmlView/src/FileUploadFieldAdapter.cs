using System;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Forms.HtmlView
{
    /// <summary>
    /// Represents the FormField adapter to FileUpload Form Field, implements Save method. 
    /// </summary>
    public sealed class FileUploadFieldAdapter : InputFieldAdapter
    {
        /// <summary>
        /// Saves the value.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="row">The row.</param>
        public override void Save(HtmlFormDataReader reader, FormInstanceRow row)
        {
           // Precedence is a new upload first, then a cleared input, then a kept default; only the
           // first that applies changes the field.
           var field = row.Field<FileUploadFieldInstance>(this.Field);
            // save attachment
           AttachmentInfo attachment = reader.GetAttachment(InputFieldName);
           if (attachment != null)
           {
               // Returning here keeps the hidden default id below from overwriting a freshly
               // uploaded file.
               field.AttachmentInfo = attachment;
               return;
           }
            // calculate attachment id (old one)
           if (reader.HasValue(InputFieldName))
           {
               if (string.IsNullOrEmpty(reader.GetValue(InputFieldName) as string))
               {
                    // File was cleared
                    // remove old attachment
                   field.AttachmentInfo = null;
                    // Both the info and the id are reset so neither the object nor its id keeps
                    // the old attachment.
                    field.AttachmentId = Guid.Empty;
               }
               else
                {
                    string isdefault = reader.GetValue("isdefault" + InputFieldName) as string;
                    // Only a value of exactly "1" keeps the default; otherwise a non-empty input
                    // leaves the field unchanged.
                    if (isdefault == "1")
                    {
                        string hiddenValue = reader.GetValue("hidden" + InputFieldName) as string;
                        Guid attachmentid;
                        // An id that fails to parse is ignored, leaving the stored id as it was.
                        if (hiddenValue != null && GuidUtil.TryParse(hiddenValue, out attachmentid))
                       {
                            field.AttachmentId = attachmentid;
                       }
                    }
               }
           }
       }
    }
}
