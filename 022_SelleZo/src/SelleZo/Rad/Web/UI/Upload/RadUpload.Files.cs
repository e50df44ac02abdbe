/*
 * Renders file inputs, then on postback sorts each posted file into valid and invalid collections
 * by size, extension and content type. OnInit registers the control for post data, and OnPreRender
 * switches the form to multipart. RenderContents writes the inputs with names that LoadPostData
 * later matches by prefix. Each check runs only when its limit is set, and the protected virtual
 * checks can be overridden one at a time.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Web;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>Which buttons an upload shows beside its file inputs.</summary>
    [Flags]
    public enum ControlObjectsVisibility
    {
        None = 0,
        CheckBoxes = 1,
        RemoveButtons = 2,
        ClearButtons = 4,
        AddButton = 8,
        DeleteButton = 16,
        /// <summary>
        /// All is 31; Default is 27, which is every object except the clear buttons.
        /// </summary>
        All = CheckBoxes | RemoveButtons | ClearButtons | AddButton | DeleteButton,
        Default = CheckBoxes | RemoveButtons | AddButton | DeleteButton
    }

    /// <summary>Texts an upload shows.</summary>
    public class RadUploadLocalization
    {
        public RadUploadLocalization()
        {
            // The clear button's text is taken from Clear.
            Remove = "Remove";
            Clear = "Clear";
        }

        public string Remove { get; set; }

        public string Clear { get; set; }
    }

    /// <summary>
    /// File upload posted with the page: file inputs in a multipart form. A posted file that
    /// passes the size, extension and content type checks goes to UploadedFiles, any other to
    /// InvalidFiles.
    /// </summary>
    public partial class RadUpload : IPostBackDataHandler
    {
        /// <summary>
        /// Filled by LoadPostData on each postback; as fields, both collections start empty on
        /// every request.
        /// </summary>
        private readonly UploadedFileCollection uploadedFiles = new UploadedFileCollection();
        private readonly UploadedFileCollection invalidFiles = new UploadedFileCollection();
        private RadUploadLocalization localization;

        public UploadedFileCollection UploadedFiles
        {
            get { return uploadedFiles; }
        }

        public UploadedFileCollection InvalidFiles
        {
            get { return invalidFiles; }
        }

        public RadUploadLocalization Localization
        {
            // Created on first use; its texts are not kept in view state.
            get { return localization ?? (localization = new RadUploadLocalization()); }
        }

        public virtual ControlObjectsVisibility ControlObjectsVisibility
        {
            // The default shows check boxes plus remove, add and delete buttons, but no clear
            // buttons.
            get { return GetViewStateValue("ControlObjectsVisibility", ControlObjectsVisibility.Default); }
            set { ViewState["ControlObjectsVisibility"] = value; }
        }

        [DefaultValue(1)]
        public virtual int InitialFileInputsCount
        {
            get { return GetViewStateValue("InitialFileInputsCount", 1); }
            set { ViewState["InitialFileInputsCount"] = value; }
        }

        /// <summary>The most file inputs; no limit when 0.</summary>
        [DefaultValue(0)]
        public virtual int MaxFileInputsCount
        {
            get { return GetViewStateValue("MaxFileInputsCount", 0); }
            set { ViewState["MaxFileInputsCount"] = value; }
        }

        /// <summary>Largest file in bytes; no limit when 0.</summary>
        [DefaultValue(0L)]
        public long MaxFileSize
        {
            get { return GetViewStateValue("MaxFileSize", 0L); }
            set { ViewState["MaxFileSize"] = value; }
        }

        /// <summary>Extensions a file may have (".pdf" or "pdf"); any when empty.</summary>
        public string[] AllowedFileExtensions
        {
            get { return GetViewStateValue("AllowedFileExtensions", new string[0]); }
            set { ViewState["AllowedFileExtensions"] = value; }
        }

        /// <summary>Content types a file may have; any when empty.</summary>
        public string[] AllowedMimeTypes
        {
            get { return GetViewStateValue("AllowedMimeTypes", new string[0]); }
            set { ViewState["AllowedMimeTypes"] = value; }
        }

        protected virtual bool CheckingFileSize
        {
            // Size is checked only for a positive limit; 0 or a negative value turns the check
            // off.
            get { return MaxFileSize > 0; }
        }

        protected virtual bool CheckingFileExtension
        {
            // Extension and content type are each checked only when their list is non-empty.
            get { return AllowedFileExtensions.Length > 0; }
        }

        protected virtual bool CheckingMimeType
        {
            get { return AllowedMimeTypes.Length > 0; }
        }

        protected virtual bool IsValidSize(UploadedFile file)
        {
            // For example, with a limit of 1000 a 1000-byte file passes and a 1001-byte file
            // fails.
            return MaxFileSize <= 0 || file.ContentLength <= MaxFileSize;
        }

        protected virtual bool IsValidExtension(UploadedFile file)
        {
            string extension = file.GetExtension();
            foreach (string allowed in AllowedFileExtensions)
            {
                string entry = allowed.Trim();
                // Entries are trimmed and given a leading dot when they lack one. So "pdf", "
                // .pdf" and ".PDF" all equal, ignoring case, an extension ".pdf" returned by
                // GetExtension.
                if (!entry.StartsWith(".", StringComparison.Ordinal))
                {
                    entry = "." + entry;
                }
                if (string.Equals(entry, extension, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        protected virtual bool IsValidMimeType(UploadedFile file)
        {
            foreach (string allowed in AllowedMimeTypes)
            {
                if (string.Equals(allowed.Trim(), file.ContentType, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Runs the checks asked for; the file is valid when each of them passes.</summary>
        protected bool IsValidUploadedFile(UploadedFile file, bool checkSize, bool checkExtension, bool checkMimeType)
        {
            // The checks short-circuit in the order size, extension, content type, so a file that
            // fails on size is not checked further.
            return (!checkSize || IsValidSize(file))
                && (!checkExtension || IsValidExtension(file))
                && (!checkMimeType || IsValidMimeType(file));
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null)
            {
                // Registered so LoadPostData runs on every postback, since file inputs send no
                // form field under UniqueID.
                Page.RegisterRequiresPostBack(this);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Files are only posted by a multipart form.
            if (Page != null && Page.Form != null)
            {
                Page.Form.Enctype = "multipart/form-data";
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // The base attributes are not added; only the id and the class are written.
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            string css = "RadUpload RadUpload_" + RuntimeSkin;
            // CssClass is appended to the skin classes, for example "RadUpload RadUpload_Default
            // extra".
            writer.AddAttribute(HtmlTextWriterAttribute.Class, string.IsNullOrEmpty(CssClass) ? css : css + " " + CssClass);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            int count = InitialFileInputsCount;
            // A positive MaxFileInputsCount caps the initial count, so an initial count of 5 with
            // a maximum of 3 writes 3 inputs. A count of 0 or less writes none.
            if (MaxFileInputsCount > 0 && count > MaxFileInputsCount)
            {
                count = MaxFileInputsCount;
            }
            for (int i = 0; i < count; i++)
            {
                // Input names are UniqueID plus "file" plus the index, which is the prefix
                // LoadPostData looks for; ids are built from ClientID the same way.
                string name = UniqueID + "file" + i.ToString(CultureInfo.InvariantCulture);
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
                writer.AddAttribute(HtmlTextWriterAttribute.Name, name);
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "file" + i.ToString(CultureInfo.InvariantCulture));
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "ruFileInput");
                if (!IsEnabled)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
                if ((ControlObjectsVisibility & ControlObjectsVisibility.ClearButtons) != 0)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "ruButton ruClear");
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, Localization.Clear);
                    // The clear button empties its own input, which it finds by the id written
                    // above.
                    writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "document.getElementById(\"" + ClientID + "file" + i.ToString(CultureInfo.InvariantCulture) + "\").value = '';");
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    writer.RenderEndTag();
                }
            }
        }

        /// <summary>Sorts the files posted under this control into valid and invalid ones.</summary>
        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (Page == null || Page.Request == null)
            {
                return false;
            }
            HttpFileCollection files = Page.Request.Files;
            string prefix = UniqueID + "file";
            // Every posted file is scanned, but only keys starting with this control's prefix are
            // taken, using a case-sensitive ordinal comparison.
            for (int i = 0; i < files.Count; i++)
            {
                if (!files.AllKeys[i].StartsWith(prefix, StringComparison.Ordinal))
                {
                    continue;
                }
                HttpPostedFile posted = files[i];
                // An input left empty posts no file name and is skipped, so it counts as neither
                // valid nor invalid.
                if (posted == null || string.IsNullOrEmpty(posted.FileName))
                {
                    continue;
                }
                UploadedFile file = UploadedFile.FromHttpPostedFile(posted);
                if (IsValidUploadedFile(file, CheckingFileSize, CheckingFileExtension, CheckingMimeType))
                {
                    UploadedFiles.Add(file);
                }
                else
                {
                    InvalidFiles.Add(file);
                }
            }
            // Always false, so RaisePostDataChangedEvent is never called for uploads.
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
        }
    }
}
