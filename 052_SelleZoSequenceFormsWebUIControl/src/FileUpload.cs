/*
 * Extends the RadUpload control into a single-file form field that also acts as its own ASP.NET
 * validator. It joins Page.Validators in OnInit and leaves in OnUnload. OnPreRender decides
 * whether the browser gets client-side validation, and that choice drives Render and
 * AddAttributesToRender, which wrap the upload in a label carrying validator expando attributes.
 * Validate runs the base check on the first uploaded or else the first invalid file, while the
 * size, extension and MIME overrides put a localized message into ErrorMessage on failure and
 * clear it on success. A file saved earlier is shown from the Persisted* view-state properties as
 * a link with an optional remove button, and the uploaded bytes and name are cached for
 * IFileUploadControl callers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web.UI.Upload;
using SelleZo.Rad.Web.UI.Upload.Extensions;
using SelleZo.Sequence.Forms.ComponentModel;
using SelleZo.Sequence.Forms.Web.UI.Controls.Adapters;
using SelleZo.Sequence.Forms.Web.UI.Controls.Services;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Net;
using SelleZo.Sequence.Runtime;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    [ToolboxData("<{0}:FileUpload runat=\"server\"></{0}:FileUpload>")]
    [Designer("SelleZo.Sequence.Forms.Web.UI.Design.Controls.FileUploadDesigner, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [FormElementDesignerProvider("SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters.FileUploadDesignerAdapterProvider, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [SelleZo.Sequence.Web.UI.BindableControlAdapter(typeof(FileUploadAdapter))]
    [ToolboxBitmap(typeof(FileUpload), "Toolbox.FileUpload.png")]
    public class FileUpload : RadUpload, IFileUploadControl, IValidator
    {
        #region Fields

        /// <summary>
        /// Set only in OnPreRender. Render combines it with a null Page to force renderDisabled to
        /// false.
        /// </summary>
        private bool preRenderCalled;

        /// <summary>
        /// Result of DetermineRenderUplevel taken at PreRender. It stays false until then, so a
        /// render without PreRender takes the plain base path.
        /// </summary>
        private bool renderUplevel;
        
        /// <summary>
        /// Null until UploadedFileContent is first read; after that it holds the cached bytes, or
        /// an empty array.
        /// </summary>
        private byte[] uploadedFileContent;

        /// <summary>
        /// Null until UploadedFileName is first read; after that it holds the cached name, or an
        /// empty string.
        /// </summary>
        private string uploadedFileName;

        #endregion

        #region Properties

        public override ControlObjectsVisibility ControlObjectsVisibility
        {
            // Read through Utility.GetValueFromViewState with ClearButtons passed as the default
            // for when no value is stored. The setter goes through the base property.
            get { return (ControlObjectsVisibility)Utility.GetValueFromViewState(ViewState, "ControlObjectsVisibility", ControlObjectsVisibility.ClearButtons); }
            set { base.ControlObjectsVisibility = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Guid PersistedFileId
        {
            get
            {
                // An unset id reads as Guid.Empty, so callers test for Guid.Empty rather than
                // null.
                object viewStateValue = ViewState["PersistedFileId"];
                if (viewStateValue != null)
                {
                    return (Guid)viewStateValue;
                }
                return Guid.Empty;
            }
            set { ViewState["PersistedFileId"] = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string PersistedFileName
        {
            // Null when unset. Render shows the saved-file link only when both this and
            // PersistedFileUrl are non-empty.
            get { return (string)ViewState["PersistedFileName"]; }
            set { ViewState["PersistedFileName"] = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string PersistedFileUrl
        {
            get { return (string)ViewState["PersistedFileUrl"]; }
            set { ViewState["PersistedFileUrl"] = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(true)]
        public bool CanRemovePersistedFile
        {
            get
            {
                object viewStateValue = ViewState["CanRemovePersistedFile"];
                // A missing entry counts as true, matching DefaultValue(true). Only an explicit
                // false hides the remove button in Render.
                return viewStateValue == null || (bool)viewStateValue;
            }
            set { ViewState["CanRemovePersistedFile"] = value; }
        }

        /// <summary>
        /// Gets or sets the number of initially created/rendered input type="file" elements.
        /// </summary>
        public override Int32 InitialFileInputsCount
        {
            // Pinned to one input, and the setter discards assigned values. UploadedFileContent,
            // UploadedFileName and Validate read only index 0 of the file collections.
            get { return 1; }
            set { }
        }

        /// <summary>
        /// Gets or sets the maximum number of available "file input" elements.
        /// </summary>
        public override Int32 MaxFileInputsCount
        {
            // Pinned to one input like InitialFileInputsCount. Assignments are ignored.
            get { return 1; }
            set { }
        }

        protected override bool CheckingMimeType
        {
            // Always true, so Validate passes true for the MIME check argument whatever else is
            // configured.
            get { return true; }
        }

        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        internal byte[] UploadedFileContent
        {
            get
            {
                // Built once per control instance and then served from the field.
                if (uploadedFileContent == null)
                {
                    //Capturing uploaded file       
                    if (UploadedFiles.Count > 0)
                    {
                        // The whole stream is read into one buffer sized to its length; for
                        // example, a 2,048-byte upload gives a 2,048-byte array. The stream is
                        // then rewound so later readers of UploadedFiles[0] start at its
                        // beginning.
                        Stream fileStream = UploadedFiles[0].InputStream;
                        byte[] buffer = new byte[fileStream.Length];
                        fileStream.Read(buffer, 0, (int)fileStream.Length);
                        uploadedFileContent = buffer;
                        fileStream.Seek(0, SeekOrigin.Begin);
                    }
                    else
                    {
                        // No upload yields an empty array, never null, and that result is cached
                        // too.
                        uploadedFileContent = new byte[0];
                    }
                }
                return uploadedFileContent;
            }
        }

        public string UploadedFileName
        {
            get
            {
                if (uploadedFileName == null)
                {
                    //Capturing uploaded file       
                    if (UploadedFiles.Count > 0)
                    {
                        // Path.GetFileName drops any directory part the browser sent, so
                        // "C:\docs\a.pdf" becomes "a.pdf".
                        uploadedFileName = Path.GetFileName(UploadedFiles[0].FileName);
                    }
                    else
                    {
                        // An empty string when nothing was uploaded. It is cached, so this branch
                        // runs only once per instance.
                        uploadedFileName = String.Empty;
                    }
                }
                return uploadedFileName;
            }
        }
        #endregion

        #region Methods

        protected override void Render(HtmlTextWriter writer)
        {
            // The saved-file view appears only at run time, when the control is valid and both the
            // name and the URL are set. After a failed validation only the upload itself is
            // rendered.
            if (!DesignMode && IsValid && !String.IsNullOrEmpty(PersistedFileName) && !String.IsNullOrEmpty(PersistedFileUrl))
            {
                // The container id is ClientID plus "PersistedFileContainer". The remove button's
                // onclick script hides this element by that id.
                writer.AddAttribute(HtmlTextWriterAttribute.Id, String.Format("{0}{1}", ClientID, "PersistedFileContainer"));

                bool isRTL = GlobalizationInfo.Current.IsRightToLeft;
                string rightToLeft = isRTL ? "_rtl" : "";

                // With a RuntimeSkin of "Default" this gives "RadUploadFileView RadUpload
                // RadUpload_Default", or "RadUploadFileView RadUpload_rtl RadUpload_Default" for a
                // right-to-left culture.
                writer.AddAttribute(HtmlTextWriterAttribute.Class, String.Format("RadUploadFileView RadUpload{0}" + " RadUpload_{1}", rightToLeft, RuntimeSkin));
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                // ResolveClientUrl turns an app-relative "~/" URL into one the browser can follow.
                // The link text is the HTML-encoded file name.
                writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ResolveClientUrl(PersistedFileUrl));
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "ruUploadViewFile");
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.WriteEncodedText(PersistedFileName);
                writer.RenderEndTag();

                if (CanRemovePersistedFile)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Span);
                    
                    // render hidden check boxes in order to track deletion of existing attachment
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
                    // Name and id share one value. The name is the key under which a checked box
                    // posts back.
                    writer.AddAttribute(HtmlTextWriterAttribute.Name, String.Format("{0}{1}", ClientID, "RemoveFileCheckbox"));
                    writer.AddAttribute(HtmlTextWriterAttribute.Id, String.Format("{0}{1}", ClientID, "RemoveFileCheckbox"));
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "ruUploadRemoveFileCheckbox");
                    writer.RenderBeginTag("input");
                    writer.RenderEndTag();

                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "ruButton ruRemove");
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
                    // Clicking ticks the checkbox and hides the whole container. The removal
                    // therefore only reaches the server when the form is next posted.
                    writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "document.getElementById(\"" + ClientID + "RemoveFileCheckbox" + "\").checked = true;" + "document.getElementById(\"" + ClientID + "PersistedFileContainer" + "\").style.display = 'none';");
                    writer.AddAttribute(HtmlTextWriterAttribute.Id, String.Format("{0}{1}", ClientID, "RemoveFileButton"));
                    // The button caption comes from the Localization resource class.
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, Localization.Remove);
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    writer.RenderEndTag();

                    writer.RenderEndTag();
                }

                writer.RenderEndTag();
            }

            // This parses as (!DesignMode && !preRenderCalled && Page == null) ? false : (Enabled
            // && !IsValid). With no page and no PreRender outside design mode it is false.
            // Otherwise it is true only for an enabled control that failed validation, and in that
            // case the error text replaces the upload.
            bool renderDisabled
                = (DesignMode == false) &&
                    ((preRenderCalled == false) && (Page == null)) ?
                        false :
                        Enabled && !IsValid;

            if (Page != null)
            {
                // Throws unless the control sits inside a server-side form tag, which the upload
                // needs in order to post files.
                Page.VerifyRenderingInServerForm(this);
            }

            // Without uplevel support, or when PreRender never ran, the control renders as a plain
            // upload with no validator label and no error text.
            if (renderUplevel == false)
            {
                base.Render(writer);
            }
            else
            {
                // The validator label is always written here, since the expando script targets its
                // id; in None mode it gets no hiding style.
                bool showMessageFlag = (DisplayValidationFailureMessage != ValidatorDisplay.None);
                bool setVisibilityHiddenFlag = showMessageFlag && renderDisabled;
                bool displayFlag = renderUplevel || showMessageFlag || setVisibilityHiddenFlag;

                if (displayFlag)
                {
                    // Adds the label's element to the client Page_Validators array before the
                    // label is written.
                    RegisterValidatorDeclaration();
                    // Worked cases for a valid control: Dynamic gets display:none so it takes no
                    // space, Static gets visibility:hidden so it keeps its space, and None gets no
                    // style. An enabled control that failed validation gets no hiding style, so
                    // its message shows.
                    if ((renderDisabled == false) && (DisplayValidationFailureMessage == ValidatorDisplay.Dynamic))
                    {
                        writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
                    }
                    else if (showMessageFlag && !renderDisabled)
                    {
                        writer.AddStyleAttribute(HtmlTextWriterStyle.Visibility, "hidden");
                    }
                }

                if (displayFlag)
                {
                    // The default Red is applied unless the colour is set to Color.Empty. The
                    // converter writes the colour as an HTML string; for example, Red becomes
                    // "Red".
                    if (ValidationFailureMessageForeColor != Color.Empty)
                    {
                        var converter = new WebColorConverter();
                        writer.AddStyleAttribute(HtmlTextWriterStyle.Color, converter.ConvertToInvariantString(ValidationFailureMessageForeColor));
                    }

                    // The label takes ValidatorClientID, the same id that
                    // RegisterValidatorDeclaration and the expando attributes point at.
                    writer.AddAttribute(HtmlTextWriterAttribute.Id, ValidatorClientID);
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "RadUpload RadUpload_Default");
                    writer.RenderBeginTag(HtmlTextWriterTag.Label);
                }

                if (renderDisabled == false)
                {
                    base.Render(writer);
                }
                else
                {
                    // The error text is HTML-encoded through the current request's server utility
                    // before it is written.
                    writer.Write(HttpContext.Current.Server.HtmlEncode(ErrorMessage));
                }

                if (displayFlag)
                {
                    writer.RenderEndTag(); //Validator
                }
            }            
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            base.RenderContents(writer);
        }

        #endregion

        #region Validation

        /// <summary>
        /// The size test itself is delegated to the base, and this override only adds the message.
        /// On failure ErrorMessage gets the global resource
        /// "MsgFileUploadFieldFileSizeValidationMessage" formatted with the bare file name. On
        /// success ErrorMessage is cleared, so a passing check overwrites any earlier message.
        /// </summary>
        protected override bool IsValidSize(UploadedFile file)
        {
            string fileName = file.FileName;
            bool isValidSize = base.IsValidSize(file);
            if (!isValidSize)
            {
                // The resource manager is fetched from the workflow engine's service container
                // each time a check fails.
                var resourceManager = WorkflowRuntime.Engine.GetService<IResourceManagerProvider>().GetGlobalResourceManager();
                // It has to be this string that exactly renders in a server side for no match also the user sees it in client side as well ....
                ErrorMessage = String.Format(resourceManager.GetString("MsgFileUploadFieldFileSizeValidationMessage"),
                    Path.GetFileName(fileName));
            }
            else
            {
                ErrorMessage = String.Empty;
            }
            return isValidSize;
        }

        protected override bool IsValidExtension(UploadedFile file)
        {
            string fileName = file.FileName;
            bool isValidExtension = base.IsValidExtension(file);
            if (!isValidExtension)
            {
                var resourceManager = WorkflowRuntime.Engine.GetService<IResourceManagerProvider>().GetGlobalResourceManager();
                // It has to be this string that exactly renders in a server side for no match also the user sees it in client side as well ....
                ErrorMessage = String.Format(resourceManager.GetString("MsgFileUploadFieldMimeTypeValidationExtensionMessage"),
                    Path.GetExtension(fileName), Path.GetFileName(fileName));
            }
            else
            {
                ErrorMessage = String.Empty;
            }
            return isValidExtension;
        }

        protected override bool IsValidMimeType(UploadedFile file)
        {
            string fileName = file.FileName;
            // MimeTypes.IsAllowed is checked first. The base MIME check runs only if that passes
            // and the base's own CheckingMimeType is set, so either test can reject the file.
            bool isValidMimeType = MimeTypes.IsAllowed(fileName);
            if (isValidMimeType && base.CheckingMimeType)
            {
                isValidMimeType = base.IsValidMimeType(file);
            }
            if (!isValidMimeType)
            {
                // The failure message reuses the extension message resource, with the same two
                // arguments as IsValidExtension.
                var resourceManager = WorkflowRuntime.Engine.GetService<IResourceManagerProvider>().GetGlobalResourceManager();
                // It has to be this string that exactly renders in a server side for no match also the user sees it in client side as well.
                ErrorMessage = String.Format(
                    resourceManager.GetString("MsgFileUploadFieldMimeTypeValidationExtensionMessage"), Path.GetExtension(fileName),
                    Path.GetFileName(fileName));
            }
            else
            {
                ErrorMessage = String.Empty;
            }
            return isValidMimeType;
        }
        #endregion

        #region IFileUploadControl Members

        byte[] IFileUploadControl.UploadedFileContent
        {
            get
            {
                // Forwards to the internal cached property, so code holding the interface gets the
                // same bytes and the same rewound stream.
                return UploadedFileContent;
            }
        }


        #endregion

        #region Validation

        /// <summary>
        /// A plain field rather than view state, so it starts true on each request until Validate
        /// runs.
        /// </summary>
        private bool isValid = true;

        #endregion

        #region IValidator Members

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Joining Page.Validators lets page validation call Validate. Page is used here
            // without a null check, so the control must already be on a page by Init.
            Page.Validators.Add(this);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Both flags are decided per request at PreRender, after property changes made in
            // earlier events, and Render and AddAttributesToRender read them.
            preRenderCalled = true;
            renderUplevel = DetermineRenderUplevel();

            if (renderUplevel)
            {
                // Client script is registered only for uplevel browsers, matching the label and
                // expandos that are written later.
                RegisterValidatorCommonScript();
            }
        }

        protected override void OnUnload(EventArgs e)
        {
            if (Page != null)
            {
                // Removes the entry added in OnInit. The null check skips this when the control is
                // no longer on a page.
                Page.Validators.Remove(this);
            }
            base.OnUnload(e);
        }


        [Category("Validation")]
        [Description("SetFocusOnError")]
        [Themeable(false)]
        [DefaultValue(false)]
        public bool SetFocusOnError
        {
            get
            {
                object v = ViewState["SetFocusOnError"];
                // Unset counts as false.
                return (v != null) && (bool)v;
            }
            set
            {
                ViewState["SetFocusOnError"] = value;
            }
        }

        [DefaultValue(true)]
        [Category("Validation")]
        [Description("EnableClientScript")]
        [Themeable(false)]
        public bool EnableClientScript
        {
            get
            {
                object v = ViewState["EnableClientScript"];
                // Unset counts as true. A false value makes DetermineRenderUplevel return false.
                return (v == null || (bool)v);
            }
            set
            {
                ViewState["EnableClientScript"] = value;
            }
        }

        [Category("Validation")]
        [DefaultValue(ValidatorDisplay.Static)]
        [Description("Gets or sets whether the validation failure message should be displayed.")]
        [Themeable(true)]
        public ValidatorDisplay DisplayValidationFailureMessage
        {
            get
            {
                object v = ViewState["DisplayValidationFailureMessage"];
                // Unset counts as Static, matching the DefaultValue attribute.
                return (v == null) ? ValidatorDisplay.Static : (ValidatorDisplay)v;
            }
            set
            {
                ViewState["DisplayValidationFailureMessage"] = value;
            }
        }

        [Category("Validation")]
        [DefaultValue(typeof(Color), "Red")]
        [TypeConverterAttribute(typeof(WebColorConverter))]
        public Color ValidationFailureMessageForeColor
        {
            get
            {
                object v = ViewState["ValidationFailureMessageForeColor"];
                // Unset counts as Red. Storing Color.Empty stops Render from writing any colour
                // style.
                return (v == null) ? Color.Red : (Color)v;
            }
            set
            {
                ViewState["ValidationFailureMessageForeColor"] = value;
            }
        }

        [Category("Validation")]
        [DefaultValue("")]
        [Description("ValidationGroup")]
        [Themeable(false)]
        public virtual string ValidationGroup
        {
            get
            {
                object v = ViewState["ValidationGroup"];
                // Empty when unset. A non-empty group is written as the "validationGroup" expando.
                return (v == null) ? String.Empty : (string)v;
            }
            set
            {
                ViewState["ValidationGroup"] = value;
            }
        }

        public string ValidatorClientID
        {
            get
            {
                // Computed once as ClientID plus "_Validator" and then kept in view state; for
                // example, "ctl00_File1" gives "ctl00_File1_Validator". Later postbacks reuse the
                // stored value even if ClientID changes.
                if (ViewState["ValidatorClientID"] == null)
                    ViewState["ValidatorClientID"] = ClientID + "_Validator";
                return (string)ViewState["ValidatorClientID"];
            }
        }

        internal bool IsLegacyRenderingEnabled
        {
            get
            {
                // EnableLegacyRendering is read by reflection as a non-public instance property;
                // a runtime without it (Mono has no legacy rendering) renders as not legacy.
                PropertyInfo enableLegacyRenderingProperty = GetType().GetProperty("EnableLegacyRendering", BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.NonPublic);
                // When the property exists and returns true, AddAttributesToRender writes the
                // expandos straight onto the tag.
                return enableLegacyRenderingProperty != null && (bool)(enableLegacyRenderingProperty.GetValue(this, null));
            }
        }

        protected virtual bool DetermineRenderUplevel()
        {
            Page page = Page;
            // No page or no current request means downlevel rendering.
            if ((page == null) || (HttpContext.Current.Request == null))
            {
                return false;
            }
            else
            {
                // Requires client script enabled, W3C DOM level 1 or higher and ECMAScript 1.2 or
                // higher. A browser reporting ECMAScript 1.1 falls back to the plain render.
                return EnableClientScript && page.Request.Browser.W3CDomVersion.Major >= 1 && page.Request.Browser.EcmaScriptVersion.CompareTo(new Version(1, 2)) >= 0;
            }
        }

        protected void RegisterValidatorCommonScript()
        {
            // Without partial rendering, the page's ClientScript registers once, guarded by the
            // "ValidatorIncludeScript" key under the BaseValidator type. With partial rendering,
            // ScriptManager is used so the scripts also go out with asynchronous postbacks.
            if (!ScriptManager.SupportsPartialRendering)
            {
                if (!Page.ClientScript.IsClientScriptBlockRegistered(typeof(BaseValidator),
                    "ValidatorIncludeScript"))
                {
                    Page.ClientScript.RegisterClientScriptResource(typeof(BaseValidator),
                        "WebUIValidation.js");
                    // The startup script sets Page_ValidationActive to false and calls
                    // ValidatorOnLoad if it exists. It also defines ValidatorOnSubmit, which runs
                    // ValidatorCommonOnSubmit only once validation is active and otherwise allows
                    // the submit.
                    Page.ClientScript.RegisterStartupScript(typeof(BaseValidator), "ValidatorIncludeScript", @"
var Page_ValidationActive = false;
if (typeof(ValidatorOnLoad) == ""function"") {
    ValidatorOnLoad();
}

function ValidatorOnSubmit() {
    if (Page_ValidationActive) {
        return ValidatorCommonOnSubmit();
    }
    else {
        return true;
    }
}
        ", true);
                    // The submit statement cancels the form submit whenever ValidatorOnSubmit
                    // returns false.
                    Page.ClientScript.RegisterOnSubmitStatement(typeof(BaseValidator),
                        "ValidatorOnSubmit", "if (typeof(ValidatorOnSubmit) == \"function\" && " +
                                        "ValidatorOnSubmit() == false) return false;");
                }
            }
            else
            {
                ScriptManager.RegisterClientScriptResource(this, typeof(BaseValidator), "WebUIValidation.js");
                ScriptManager.RegisterStartupScript(this, typeof(BaseValidator), "ValidatorIncludeScript", @"
var Page_ValidationActive = false;
if (typeof(ValidatorOnLoad) == ""function"") {
    ValidatorOnLoad();
}

function ValidatorOnSubmit() {
    if (Page_ValidationActive) {
        return ValidatorCommonOnSubmit();
    }
    else {
        return true;
    }
}
        ", true);
                ScriptManager.RegisterOnSubmitStatement(this, typeof(BaseValidator),
                    "ValidatorOnSubmit", "if (typeof(ValidatorOnSubmit) == \"function\" && " +
                                    "ValidatorOnSubmit() == false) return false;");
            }
        }

        protected virtual void RegisterValidatorDeclaration()
        {
            // The array entry is a script expression that looks up the label by its id when
            // Page_Validators is built.
            string script = "document.getElementById(\"" + ValidatorClientID + "\")";
            if (ScriptManager.SupportsPartialRendering == false)
            {
                Page.ClientScript.RegisterArrayDeclaration("Page_Validators", script);
            }
            else
            {
                ScriptManager.RegisterArrayDeclaration(this, "Page_Validators", script);
                // Keyed by ValidatorClientID, so each instance registers its own copy. It attaches
                // a dispose function to the label that removes the element from Page_Validators
                // when it is disposed.
                ScriptManager.RegisterStartupScript(this, (typeof(FileUpload)), ValidatorClientID + "_DisposeScript", String.Format(CultureInfo.InvariantCulture, @"
document.getElementById('{0}').dispose = function() {{
    Array.remove({1}, document.getElementById('{0}'));
}}
", ValidatorClientID, "Page_Validators"), true);
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // A disabled control is switched to enabled for the length of this method and restored
            // in the finally block, even if rendering throws. Base attributes are written as for
            // an enabled control, while the disabled state reaches the client as the "enabled"
            // expando.
            bool controlDisabled = !Enabled;

            if (controlDisabled)
            {
                Enabled = true;
            }

            try
            {
                // Write client validation attributes and hook up to client-side events. 
                // Ideally, this would be done in OnPreRender -- but once the user adds custom
                // attributes using one of the AddAttribute method overloads, these
                // attributes would be rendered, which is inconsistent with the rest of the 
                // validators, which add client attributes in OnPreRender.
                if (renderUplevel)
                {
                    // Makes sure the control has an id before ClientID is used as the
                    // "controltovalidate" value.
                    EnsureID();
                    string expandoAttribute = ValidatorClientID;
                    // With legacy rendering the expandos go onto the tag being rendered. Otherwise
                    // the null writer makes AddExpandoAttribute register them as script against
                    // the label's id.
                    HtmlTextWriter attributeWriter = (IsLegacyRenderingEnabled) ? writer : null;
                    ValidatorDisplay original_Display = DisplayValidationFailureMessage;

                    AddExpandoAttribute(attributeWriter, expandoAttribute, "controltovalidate", ClientID);

                    if (SetFocusOnError)
                    {
                        AddExpandoAttribute(attributeWriter, expandoAttribute, "focusOnError", "t", false);
                    }

                    // Only non-Static modes are written; for example, Dynamic gives
                    // display="Dynamic".
                    if (original_Display != ValidatorDisplay.Static)
                    {
                        AddExpandoAttribute(attributeWriter, expandoAttribute, "display",
                                            PropertyConverter.EnumToString(typeof(ValidatorDisplay), original_Display),
                                            false);
                    }

                    if (!IsValid)
                    {
                        AddExpandoAttribute(attributeWriter, expandoAttribute, "isvalid", "False", false);
                    }

                    if (controlDisabled)
                    {
                        AddExpandoAttribute(attributeWriter, expandoAttribute, "enabled", "False", false);
                    }

                    // The group is written only when non-empty, and its value is HTML-encoded.
                    if (ValidationGroup.Length > 0)
                    {
                        AddExpandoAttribute(attributeWriter, expandoAttribute, "validationGroup", ValidationGroup);
                    }

                }
                // Base attributes are added after the validator work and inside the try, so
                // Enabled is restored afterwards.
                base.AddAttributesToRender(writer);
            }
            finally
            {
                if (controlDisabled)
                {
                    Enabled = false;
                }
            }
        }

        internal void AddExpandoAttribute(HtmlTextWriter writer, string controlId, string attributeName,
            string attributeValue)
        {
            // By default the value is HTML-encoded. The fixed values such as "False" and "t" are
            // passed with encode set to false.
            AddExpandoAttribute(writer, controlId, attributeName, attributeValue, true);
        }

        internal void AddExpandoAttribute(HtmlTextWriter writer, string controlId, string attributeName,
            string attributeValue, bool encode)
        {
            AddExpandoAttribute(this, writer, controlId, attributeName, attributeValue, encode);
        }

        internal static void AddExpandoAttribute(Control control, HtmlTextWriter writer, string controlId, string attributeName,
            string attributeValue, bool encode)
        {
            // A non-null writer means legacy rendering, so the attribute lands on the current tag.
            if (writer != null)
            {
                writer.AddAttribute(attributeName, attributeValue, encode);
            }
            else
            {
                Page page = control.Page;
                // Chooses between the page's ClientScript and the ScriptManager path according to
                // whether the page's ScriptManager supports partial rendering.
                ScriptManager scriptManager = ScriptManager.GetCurrent(page);
                if (!scriptManager.SupportsPartialRendering)
                {
                    page.ClientScript.RegisterExpandoAttribute(controlId, attributeName,
                        attributeValue, encode);
                }
                else
                {
                    ScriptManager.RegisterExpandoAttribute(control, controlId, attributeName,
                        attributeValue, encode);
                }
            }
        }

        [Localizable(true)]
        [Category("Validation")]
        [Description("ErrorMessage")]
        [Browsable(false)]
        [DefaultValue("")]
        public string ErrorMessage
        {
            get
            {
                object v = ViewState["ErrorMessage"];
                // Empty when unset. The IsValid* overrides overwrite it, and Render writes it
                // HTML-encoded when an enabled control is invalid.
                return (v == null) ? String.Empty : (string)v;
            }
            set
            {
                ViewState["ErrorMessage"] = value;
            }
        }


        [Category("Validation")]
        [Description("IsValid")]
        [Themeable(false)]
        [DefaultValue(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool IsValid
        {
            get
            {
                return isValid;
            }
            set
            {
                isValid = value;
            }
        }

        public void Validate()
        {
            // Reset first, so a postback with no file at all leaves the control valid.
            IsValid = true;

            UploadedFile file = null;

            // Only index 0 is used because the control allows one input. When UploadedFiles is
            // empty, the first entry of InvalidFiles is checked instead.
            if (UploadedFiles.Count > 0)
            {
                file = UploadedFiles[0];                
            }
            else if (InvalidFiles.Count > 0)
            {
                file = InvalidFiles[0];
            }

            if (file != null)
            {
                // The three flags are this control's settings, and CheckingMimeType is the
                // override that is fixed to true.
                IsValid = base.IsValidUploadedFile(file, CheckingFileSize, CheckingFileExtension, CheckingMimeType);

                if (!IsValid && (Page != null) && SetFocusOnError)
                {
                    // Focus moves to the upload only when it failed and SetFocusOnError is set.
                    Page.SetFocus(this);
                }
            }
        }
        #endregion

        #region IFileUploadControl Members


        /// <summary>
        /// Both interface members forward the base collections unchanged.
        /// </summary>
        UploadedFileCollection IFileUploadControl.UploadedFiles
        {
            get { return UploadedFiles; }
        }

        System.Web.UI.AttributeCollection IFileUploadControl.Attributes
        {
            get { return Attributes; }
        }


        #endregion
    }
}
