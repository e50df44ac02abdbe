/*
 * Binds an attachment property to a FileUpload control. The stored file's id, its name and a
 * default flag travel as HTML attributes on the control between binding and extraction. SetValues
 * fills those attributes from the binding context. Outside a binding pass, ExtractValues turns a
 * newly posted file, or a default attachment, into an AttachmentEntity. It stores that entity in
 * Page.Items under its id and writes the key and the file name into the values dictionary. Any
 * property that isn't an attachment throws in both directions.
 */
namespace SelleZo.Sequence.Web.UI.Adapters
{
    using System;
    using System.Collections;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Net;
    using SelleZo.Sequence.Linq;

    internal class FileUploadAdapter : BindableControlAdapter<FileUpload>
    {
        public FileUploadAdapter(FileUpload control)
            : base(control)
        {
        }

        /// <summary>
        /// Reading never returns null: missing attributes give a null name and an IsDefault of
        /// false. Setting null removes all three attributes.
        /// </summary>
        private FileUploadState State
        {
            get
            {
                var fileUpload = this.Control;
                Guid persistedFileId;
                SelleZo.Sequence.Utility.GuidUtil.TryParse(fileUpload.Attributes["fileId"], out persistedFileId);
                var persistedFileName = fileUpload.Attributes["fileName"];
                bool _isDefault = false;
                // bool.TryParse leaves false for a missing or unreadable value; the "True" or
                // "False" written by the setter parses back correctly.
                bool.TryParse(fileUpload.Attributes["fileIsDefault"], out _isDefault);
                return new FileUploadState
                {
                    PersistedFileId = persistedFileId,
                    PersistedFileName = persistedFileName,
                    IsDefault = _isDefault
                };
            }
            set
            {
                var fileUpload = this.Control;
                if (value != null)
                {
                    // Guid.ToString() uses the "D" format, which the getter parses back.
                    fileUpload.Attributes["fileId"] = value.PersistedFileId.ToString();
                    fileUpload.Attributes["fileName"] = value.PersistedFileName;
                    fileUpload.Attributes["fileIsDefault"] = value.IsDefault.ToString();
                }
                else
                {
                    fileUpload.Attributes.Remove("fileId");
                    fileUpload.Attributes.Remove("fileName");
                    fileUpload.Attributes.Remove("fileIsDefault");
                }
            }
        }

        protected internal override void SetValues(EntityProperty property, BindingContext bindingContext)
        {
            if (property.TypeKind == EntityTypeKind.Attachment)
            {
                // Stays null, which removes the attributes, when the binding value is empty or the
                // id is Guid.Empty.
                FileUploadState state = null;
                var associationKey = property.Association.KeyMembers[0];
                var bindingAssociationKey = GetBindingValue(associationKey, bindingContext);
                if (!bindingAssociationKey.IsEmpty)
                {
                    // The key member's value is assumed to be a Guid; any other type makes the
                    // cast throw.
                    var persistedFileId = (Guid)bindingAssociationKey.Value;
                    if (persistedFileId != Guid.Empty)
                    {
                        // The association's display member supplies the stored file name.
                        var persistedFileName = (string)GetValue(property.Association.DisplayMember, bindingContext);
                        state = new FileUploadState
                        {
                            PersistedFileName = persistedFileName,
                            PersistedFileId = persistedFileId,
                            IsDefault = bindingAssociationKey.IsDefault,
                        };
                    }
                }

                State = state;
            }
            else
            {
                throw Utility.ThrowUtilEx.FileUploadAdapterPropertyMustBeAttachment(property.Name);
            }
        }

        protected internal override void ExtractValues(IDictionary dictionary, EntityProperty property, BindingContext bindingContext)
        {
            if (property.TypeKind == EntityTypeKind.Attachment)
            {
                var state = this.State;
                // During a binding pass the persisted id and name are echoed back unchanged, and
                // any posted file is not read.
                if (bindingContext.InBinding)
                {
                    dictionary[property.Association.KeyMembers[0].Name] = state.PersistedFileId;
                    dictionary[property.Association.DisplayMember.Name] = state.PersistedFileName;
                }
                else
                {
                    Guid persistedFileId = state.PersistedFileId;
                    bool isDefault = state.IsDefault;
                    // A new upload keeps the existing id, so replacing a file reuses its key; a
                    // fresh Guid is made only when there was none.
                    if (Control.HasFile)
                    {
                        if (persistedFileId == Guid.Empty)
                        {
                            persistedFileId = Guid.NewGuid();
                        }

                        var fileName = Control.FileName;
                        // The content type is derived from the file name alone, not from the
                        // posted bytes.
                        var contentType = MimeTypes.GetContentType(fileName);
                        var attachment = new AttachmentEntity()
                        {
                            Id = persistedFileId,
                            FileName = fileName,
                            ContentType = contentType,
                            ContentLength = Control.PostedFile.ContentLength,
                            Content = Control.FileBytes
                        };

                        dictionary[property.Association.KeyMembers[0].Name] = persistedFileId;
                        dictionary[property.Association.DisplayMember.Name] = fileName;

                        // The full entity, content included, is passed on through Page.Items under
                        // its id; without a page only the dictionary entries are written.
                        if (Control.Page != null)
                        {
                            Control.Page.Items[persistedFileId] = attachment;
                        }
                    }
                    else
                    {
                        // With no new file and a default flag set, a new attachment with a fresh
                        // id is created that refers to the default through DefaultValueId and
                        // carries no content.
                        if (isDefault)
                        {
                            var fileName = state.PersistedFileName;
                            var attachment = new AttachmentEntity()
                            {
                                Id = Guid.NewGuid(),
                                DefaultValueId = persistedFileId,
                                FileName = fileName
                            };

                            dictionary[property.Association.KeyMembers[0].Name] = attachment.Id;
                            dictionary[property.Association.DisplayMember.Name] = fileName;

                            if (Control.Page != null)
                            {
                                Control.Page.Items[attachment.Id] = attachment;
                            }
                        }
                        else if (persistedFileId == Guid.Empty)
                        {
                            // No stored file and no upload, so the key is cleared to Guid.Empty
                            // and the name to null.
                            dictionary[property.Association.KeyMembers[0].Name] = Guid.Empty;
                            dictionary[property.Association.DisplayMember.Name] = null;
                        }
                        else if (Control.Page.Items[persistedFileId] != null)
                        {
                            // An existing id is kept only when Page.Items already holds an entry
                            // under it; otherwise no dictionary entry is written for this
                            // property.
                            dictionary[property.Association.KeyMembers[0].Name] = persistedFileId;
                            dictionary[property.Association.DisplayMember.Name] = state.PersistedFileName;
                        }
                    }
                }
            }
            else
            {
                throw Utility.ThrowUtilEx.FileUploadAdapterPropertyMustBeAttachment(property.Name);
            }
        }

        /// <summary>
        /// Plain holder for the three values that the State property reads from and writes to the
        /// control's attributes.
        /// </summary>
        class FileUploadState
        {
            internal Guid PersistedFileId
            {
                get;
                set;
            }

            internal string PersistedFileName
            {
                get;
                set;
            }

            internal bool IsDefault
            {
                get;
                set;
            }
        }
    }
}
