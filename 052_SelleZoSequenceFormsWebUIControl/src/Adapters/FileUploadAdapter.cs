/*
 * Binds an attachment-typed entity property to a file upload control in both directions. SetValues
 * copies the stored attachment id and display name onto the control. When the page has a data
 * manager with an attachment URL format, it also builds a signed download link, which expires
 * unless the attachment is public. ExtractValues writes the key and display name back into the
 * dictionary: it keeps the stored file, clears it, stages a new upload, or stages a copy of a
 * default value, putting any new AttachmentEntity in Page.Items. The "IsDefault" attribute that
 * SetValues sets is what ExtractValues later reads to detect the copy case.
 */
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.Signing;
using SelleZo.Sequence.Net;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.UI.Adapters;
using System;
using System.Collections;
using System.IO;
using System.Security.Permissions;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Forms.Web.UI.Controls.Adapters
{
    /// <summary>
    /// Only properties whose TypeKind is Attachment are supported; both SetValues and ExtractValues
    /// throw InvalidOperationException for anything else.
    /// </summary>
    internal class FileUploadAdapter : BindableControlAdapter<IFileUploadControl>
    {
        /// <summary>
        /// Read once when the type is initialized and shared by every instance, so a changed app
        /// setting is not seen until the type is loaded again.
        /// </summary>
        private static readonly int attachmentUrlMinutesToExpiration = GetAttachmentExpirationFromConfiguration();

        public FileUploadAdapter(IFileUploadControl control)
            : base(control)
        {
        }
        protected internal override void SetValues(EntityProperty property, BindingContext bindingContext)
        {
            if (property.TypeKind == EntityTypeKind.Attachment)
            {
                // Only the first key member of the association is read, and it is cast to Guid
                // below, so that member must hold a Guid.
                BindingValue bindingValue = GetBindingValue(property.Association.KeyMembers[0], bindingContext);
                if (!bindingValue.IsEmpty)
                {
                    Guid attachmentId = (Guid)bindingValue.Value;
                    // Guid.Empty means no attachment, and the control is left as it was.
                    if (attachmentId != Guid.Empty)
                    {
                        // Set the content if any (used in edit forms if the attachment was uploaded by the process)
                        string attachmentName = (string)GetValue(property.Association.DisplayMember, bindingContext);
                        // Stored as bool.ToString(), i.e. "True" or "False"; ExtractValues
                        // compares against "True" to recognise a value that came from a default.
                        Control.Attributes["IsDefault"] = bindingValue.IsDefault.ToString();
                        Control.PersistedFileId = attachmentId;
                        Control.PersistedFileName = attachmentName;

                        DataManagerControl dataManagerControl = DataManagerControl.GetCurrent((System.Web.UI.Control)Control);
                        if (dataManagerControl != null && !String.IsNullOrEmpty(dataManagerControl.AttachmentUrlFormatString))
                        {
                            // Public attachments get a link with no expiry time; every other
                            // visibility gets one that expires after the configured number of
                            // minutes.
                            bool addExpiration = property.Association.AttachmentVisibility != EntityVisibilityKind.Public;
                            CreatedSignedUrl(attachmentId, dataManagerControl, addExpiration);
                        }
                    }
                }

            }
            else
            {
                throw new InvalidOperationException(String.Format("The member '{0}' must be attachment.", property.Name));
            }
        }

        protected internal override void ExtractValues(IDictionary dictionary, EntityProperty property, BindingContext bindingContext)
        {
            if (property.TypeKind == EntityTypeKind.Attachment)
            {
                // During binding the control's persisted id and name are returned as they are, and
                // no upload, removal or copy is processed.
                if (bindingContext.InBinding)
                {
                    dictionary[property.Association.KeyMembers[0].Name] = Control.PersistedFileId;
                    dictionary[property.Association.DisplayMember.Name] = Control.PersistedFileName;
                }
                else
                {
                    Guid attachmentId = Control.PersistedFileId;
                    // True only when SetValues marked the bound value as a default.
                    bool found = this.Control.Attributes["IsDefault"] != null && this.Control.Attributes["IsDefault"] == "True";

                    if (attachmentId != Guid.Empty)
                    {
                        // The checkbox is read from the raw posted form under the control's
                        // ClientID plus "RemoveFileCheckbox"; a checked HTML checkbox posts "on",
                        // which clears the key to Guid.Empty and the name to null.
                        if (Control.Page.Request.Form[Control.ClientID + "RemoveFileCheckbox"] == "on")
                        {
                            dictionary[property.Association.KeyMembers[0].Name] = Guid.Empty;
                            dictionary[property.Association.DisplayMember.Name] = null;
                        }
                        else
                        {
                            dictionary[property.Association.KeyMembers[0].Name] = attachmentId;
                            dictionary[property.Association.DisplayMember.Name] = Control.PersistedFileName;
                        }
                    }

                    // An upload overwrites the same dictionary keys set above, so it wins over
                    // both removal and keep. An existing id is reused, so new content replaces the
                    // old under that id; otherwise a fresh Guid is made.
                    if (this.Control.UploadedFiles.Count > 0)
                    {
                        if (attachmentId == Guid.Empty)
                        {
                            attachmentId = Guid.NewGuid();
                        }

                        // Keeps only the file-name part of the posted name, dropping any directory
                        // path; the content type is then looked up from that name.
                        string fileName = Path.GetFileName(Control.UploadedFileName);
                        string contentType = MimeTypes.GetContentType(fileName);
                        int contentLength = Control.UploadedFileContent.Length;
                        byte[] content = Control.UploadedFileContent;

                        var attachment = new AttachmentEntity()
                        {
                            Id = attachmentId,
                            FileName = fileName,
                            ContentType = contentType,
                            ContentLength = contentLength,
                            Content = content
                        };

                        dictionary[property.Association.KeyMembers[0].Name] = attachmentId;
                        dictionary[property.Association.DisplayMember.Name] = fileName;

                        if (Control.Page != null)
                        {
                            // The entity is not saved here; it is stored in Page.Items under its
                            // Guid, which lasts only for the current request.
                            Control.Page.Items[attachmentId] = attachment;
                        }
                    }
                    // This is the case for copy from
                    else if (found)
                    {
                        string fileName = Control.PersistedFileName;
                        // The copy gets a new Id, carries no content, and records the default
                        // attachment's id in DefaultValueId; the dictionary points at the new id,
                        // not the default one.
                        var attachment = new AttachmentEntity()
                        {
                            Id = Guid.NewGuid(),
                            DefaultValueId = attachmentId,
                            FileName = fileName
                        };

                        dictionary[property.Association.KeyMembers[0].Name] = attachment.Id;
                        dictionary[property.Association.DisplayMember.Name] = fileName;

                        if (Control.Page != null)
                        {
                            Control.Page.Items[attachment.Id] = attachment;
                        }
                    }
                    else
                    {
                        if (attachmentId == Guid.Empty)
                        {
                            dictionary[property.Association.KeyMembers[0].Name] = Guid.Empty;
                            dictionary[property.Association.DisplayMember.Name] = null;
                        }
                        else
                        {
                            // If Page.Items already holds an entity for this id in this request,
                            // the key and persisted name are written again, overriding what the
                            // block above set; otherwise those entries stand.
                            if (Control.Page.Items[attachmentId] != null)
                            {
                                dictionary[property.Association.KeyMembers[0].Name] = attachmentId;
                                dictionary[property.Association.DisplayMember.Name] = Control.PersistedFileName;
                            }
                        }
                    }
                }
            }
            else
            {
                throw new InvalidOperationException(String.Format("The member '{0}' must be attachment.", property.Name));
            }
        }

        private void CreatedSignedUrl(Guid attachmentId, DataManagerControl dm, bool addExpiration)
        {
            var url = new Uri(Control.Page.Request.Url.GetLeftPart(UriPartial.Authority) + String.Format(dm.AttachmentUrlFormatString, attachmentId));

            SignedUriBuilder builder = new SignedUriBuilder(url, SignedUriKey.Create());
            if (addExpiration)
            {
                // Expiry is counted from the workflow engine's time, not the web server clock.
                // With the default of 180 minutes, a link made at 10:00 engine time expires at
                // 13:00.
                builder.ExpiryTime = WorkflowRuntime.Engine.GetEngineTime().AddMinutes(attachmentUrlMinutesToExpiration);
            }
            builder.SigningComponents = SignedUriComponents.ExpiryTime;

            Control.PersistedFileUrl = builder.Uri.ToString();
        }

        private static int GetAttachmentExpirationFromConfiguration()
        {
            int attachmentExpirationInt;
            // A missing or non-integer setting falls back to 180 minutes; any integer that parses,
            // including zero or a negative one, is used as it is.
            if (ConfigurationManager.AppSettings["SelleZo.Sequence.Forms.AttachmentLinkExpiration"] != null && Int32.TryParse(ConfigurationManager.AppSettings["SelleZo.Sequence.Forms.AttachmentLinkExpiration"], out attachmentExpirationInt))
            {
                return attachmentExpirationInt;
            }
            return 180;
        }
    }
}
