/*
 * Server control for asynchronous file upload. It renders file inputs and a hidden client-state
 * field, and gives the client the handler URL plus an encrypted copy of its limits. On init it
 * registers for postback data and makes sure the temporary folder exists and can be written. On
 * postback, LoadPostData reads the files the client reports, then adds files posted directly
 * through the rendered inputs, and can save all of them into TargetFolder. When it finds files,
 * RaisePostDataChangedEvent then raises FileUploaded once per file.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using SelleZo.Rad.Web.UI.AsyncUpload;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Upload that sends files to its handler (HttpHandlerUrl) before the page is posted. The
    /// handler keeps each file as a temporary file and the client posts back what it got in the
    /// control's client state ("{ClientID}_ClientState"); files posted with the page itself are
    /// taken as well.
    /// </summary>
    [EmbeddedSkin("Upload")]
    public class RadAsyncUpload : RadWebControl, IPostBackDataHandler
    {
        /// <summary>The key the handler router serves this control's uploads under.</summary>
        protected static string routerKey = "rau";

        /// <summary>
        /// Filled only in LoadPostData and never cleared here, so each request starts from the
        /// empty collection of a new control instance.
        /// </summary>
        private readonly UploadedFileCollection uploadedFiles = new UploadedFileCollection();
        private RadUploadLocalization localization;

        public static string HandlerRouterKey
        {
            get { return routerKey; }
        }

        public UploadedFileCollection UploadedFiles
        {
            get { return uploadedFiles; }
        }

        public RadUploadLocalization Localization
        {
            // Created on first read; it is a plain field and is not saved in view state.
            get { return localization ?? (localization = new RadUploadLocalization()); }
        }

        [DefaultValue("~/SelleZo.Rad.Web.UI.WebResource.axd")]
        public virtual string HttpHandlerUrl
        {
            // When rendered, this URL is resolved for the client and "?type=" plus the router key
            // is appended to it.
            get { return GetViewStateValue("HttpHandlerUrl", "~/SelleZo.Rad.Web.UI.WebResource.axd"); }
            set { ViewState["HttpHandlerUrl"] = value; }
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

        [DefaultValue(MultipleFileSelection.Disabled)]
        public virtual MultipleFileSelection MultipleFileSelection
        {
            get { return GetViewStateValue("MultipleFileSelection", MultipleFileSelection.Disabled); }
            set { ViewState["MultipleFileSelection"] = value; }
        }

        /// <summary>Largest file in bytes; no limit when 0.</summary>
        [DefaultValue(0L)]
        public long MaxFileSize
        {
            get { return GetViewStateValue("MaxFileSize", 0L); }
            set { ViewState["MaxFileSize"] = value; }
        }

        public string[] AllowedFileExtensions
        {
            // Returns a new empty array on each read until a value is set.
            get { return GetViewStateValue("AllowedFileExtensions", new string[0]); }
            set { ViewState["AllowedFileExtensions"] = value; }
        }

        public string[] AllowedMimeTypes
        {
            get { return GetViewStateValue("AllowedMimeTypes", new string[0]); }
            set { ViewState["AllowedMimeTypes"] = value; }
        }

        /// <summary>Folder the handler keeps uploaded files in until the page is posted.</summary>
        [DefaultValue("~/App_Data/RadUploadTemp")]
        public string TemporaryFolder
        {
            // Same default as AsyncUploadConfiguration uses for TempTargetFolder.
            get { return GetViewStateValue("TemporaryFolder", "~/App_Data/RadUploadTemp"); }
            set { ViewState["TemporaryFolder"] = value; }
        }

        /// <summary>How long a temporary file is kept.</summary>
        /// <summary>
        /// The folder (an application path) the uploaded files are saved in, under their own names,
        /// when the page posts back; none when empty.
        /// </summary>
        public string TargetFolder
        {
            get { return GetViewStateValue("TargetFolder", string.Empty); }
            set { ViewState["TargetFolder"] = value; }
        }

        public TimeSpan TemporaryFileExpiration
        {
            get { return GetViewStateValue("TemporaryFileExpiration", TimeSpan.FromHours(4)); }
            set { ViewState["TemporaryFileExpiration"] = value; }
        }

        /// <summary>
        /// Maps an application-relative path ("~/...") to a physical path while a request is
        /// running. Any other value, or any value when there is no HttpContext, is returned as
        /// given and passed to the file calls as it is.
        /// </summary>
        internal string ResolveTemporaryFolder()
        {
            string folder = TemporaryFolder;
            if (folder.StartsWith("~", StringComparison.Ordinal) && HttpContext.Current != null)
            {
                return HttpContext.Current.Server.MapPath(folder);
            }
            return folder;
        }

        protected internal virtual void EnsureDefaultTemporaryFolderExists()
        {
            string folder = ResolveTemporaryFolder();
            // Directory.CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        /// <summary>Fails when a file cannot be written to and removed from the temporary folder.</summary>
        protected internal virtual void TestTemporaryFolderPermissions()
        {
            // The probe file is named with a GUID in "N" format (32 hex digits, no dashes), so it
            // does not meet an existing file. Any I/O or permission exception propagates out of
            // OnInit.
            string test = Path.Combine(ResolveTemporaryFolder(), Guid.NewGuid().ToString("N"));
            File.WriteAllText(test, string.Empty);
            File.Delete(test);
        }

        /// <summary>
        /// Takes the files the client reports: {"UploadedFiles": [{FileName, ContentType,
        /// ContentLength, TempFileName}]}.
        /// </summary>
        protected internal virtual void PlayClientState(string clientStateValue)
        {
            // Missing or malformed parts are ignored. A state with no "UploadedFiles" list adds
            // nothing, and list entries that are not JSON objects are skipped.
            var state = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(clientStateValue);
            object files;
            if (state == null || !state.TryGetValue("UploadedFiles", out files) || !(files is System.Collections.IEnumerable))
            {
                return;
            }
            foreach (object entry in (System.Collections.IEnumerable)files)
            {
                var fields = entry as IDictionary<string, object>;
                if (fields == null)
                {
                    continue;
                }
                // Convert.ToString turns a missing field into an empty string, and a missing
                // ContentLength becomes 0. For example, {FileName:"a.txt"} gives a file with an
                // empty content type, an empty temp name and length 0.
                var info = new UploadedFileInfo
                {
                    FileName = Convert.ToString(GetField(fields, "FileName"), CultureInfo.InvariantCulture),
                    ContentType = Convert.ToString(GetField(fields, "ContentType"), CultureInfo.InvariantCulture),
                    ContentLength = Convert.ToInt64(GetField(fields, "ContentLength") ?? 0, CultureInfo.InvariantCulture),
                    TempFileName = Convert.ToString(GetField(fields, "TempFileName"), CultureInfo.InvariantCulture)
                };
                // Client-reported files are added before any directly posted files, so they come
                // first in UploadedFiles and in the FileUploaded sequence.
                UploadedFiles.Add(new AsyncUploadedFile(this, info));
            }
        }

        /// <summary>
        /// Returns null rather than throwing when the field is absent.
        /// </summary>
        private static object GetField(IDictionary<string, object> fields, string name)
        {
            object value;
            return fields.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// What the handler needs to check and keep the files, encrypted so the client cannot
        /// change it; the client sends it back as "rauPostData".
        /// </summary>
        protected string GetEncryptedConfiguration()
        {
            // Only these three settings are sent to the handler; the allowed extensions, MIME
            // types and input counts are not included.
            var configuration = new AsyncUploadConfiguration
            {
                MaxFileSize = MaxFileSize,
                TempTargetFolder = TemporaryFolder,
                TimeToLive = TemporaryFileExpiration
            };
            // The JSON text goes through XorCrypter.Encrypt, and the result is written into the
            // data-post-data attribute.
            return Common.XorCrypter.Encrypt(configuration.ToJson());
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null)
            {
                // Registering makes the page call LoadPostData on every postback. Otherwise it
                // would not be called, because the file inputs and the state field use names other
                // than this control's UniqueID.
                Page.RegisterRequiresPostBack(this);
                // Skipped at design time and outside a request. A folder that cannot be created or
                // written throws here and stops page init.
                if (!DesignMode && HttpContext.Current != null)
                {
                    EnsureDefaultTemporaryFolderExists();
                    TestTemporaryFolderPermissions();
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null && Page.Form != null)
            {
                // File inputs post their content only in a multipart form, so the form encoding is
                // switched on whenever the control renders inside a form.
                Page.Form.Enctype = "multipart/form-data";
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            // For example, skin "Default" with CssClass "wide" gives "RadAsyncUpload RadUpload
            // RadUpload_Default wide".
            string css = "RadAsyncUpload RadUpload RadUpload_" + RuntimeSkin;
            writer.AddAttribute(HtmlTextWriterAttribute.Class, string.IsNullOrEmpty(CssClass) ? css : css + " " + CssClass);
            string handler = HttpHandlerUrl;
            // With the default URL this becomes the resolved
            // ".../SelleZo.Rad.Web.UI.WebResource.axd?type=rau".
            writer.AddAttribute("data-handler-url", (Page != null ? ResolveClientUrl(handler) : handler) + "?type=" + routerKey);
            writer.AddAttribute("data-post-data", GetEncryptedConfiguration());
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            int count = InitialFileInputsCount;
            // MaxFileInputsCount caps the initial count only when it is positive. For example,
            // Initial 5 with Max 3 renders 3 inputs. A count of 0 or less renders no inputs but
            // still writes the state field.
            if (MaxFileInputsCount > 0 && count > MaxFileInputsCount)
            {
                count = MaxFileInputsCount;
            }
            for (int i = 0; i < count; i++)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
                // Inputs are named UniqueID + "file" + index, such as "ctl00$Upload1file0", which
                // LoadPostData matches by the UniqueID + "file" prefix.
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "file" + i.ToString(CultureInfo.InvariantCulture));
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "file" + i.ToString(CultureInfo.InvariantCulture));
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "ruFileInput");
                // Only Automatic adds "multiple"; any other value renders single-file inputs.
                if (MultipleFileSelection == MultipleFileSelection.Automatic)
                {
                    writer.AddAttribute("multiple", "multiple");
                }
                if (!IsEnabled)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            // The client writes its JSON state here, and LoadPostData reads it back under the same
            // ClientID-based name.
            writer.AddAttribute(HtmlTextWriterAttribute.Name, ClientID + "_ClientState");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_ClientState");
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string clientState = postCollection[ClientID + "_ClientState"];
            if (!string.IsNullOrEmpty(clientState))
            {
                PlayClientState(clientState);
            }
            if (Page != null && Page.Request != null)
            {
                // Request.Files holds every file posted with the form, so only keys that start
                // with this control's prefix are taken. Inputs left empty post a part with an
                // empty file name and are skipped.
                HttpFileCollection files = Page.Request.Files;
                string prefix = UniqueID + "file";
                for (int i = 0; i < files.Count; i++)
                {
                    HttpPostedFile posted = files[i];
                    if (files.AllKeys[i].StartsWith(prefix, StringComparison.Ordinal) && posted != null && !string.IsNullOrEmpty(posted.FileName))
                    {
                        UploadedFiles.Add(UploadedFile.FromHttpPostedFile(posted));
                    }
                }
                // Saving covers both client-reported and directly posted files and happens before
                // FileUploaded is raised. Each file is written under GetName() into the mapped
                // folder, overwriting any file of the same name.
                if (!string.IsNullOrEmpty(TargetFolder) && UploadedFiles.Count > 0)
                {
                    string target = Page.Server.MapPath(TargetFolder);
                    // Does nothing when the folder already exists.
                    Directory.CreateDirectory(target);
                    foreach (UploadedFile file in UploadedFiles)
                    {
                        file.SaveAs(Path.Combine(target, file.GetName()), true);
                    }
                }
            }
            // Returning true only when files were collected makes the page call
            // RaisePostDataChangedEvent, which is what raises FileUploaded.
            return UploadedFiles.Count > 0;
        }

        /// <summary>Raised for each file taken in on the postback.</summary>
        public event FileUploadedEventHandler FileUploaded;

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            // One event per file, in collection order; nothing is raised when there is no handler.
            if (FileUploaded != null)
            {
                foreach (UploadedFile file in UploadedFiles)
                {
                    FileUploaded(this, new FileUploadedEventArgs(file));
                }
            }
        }
    }
}
