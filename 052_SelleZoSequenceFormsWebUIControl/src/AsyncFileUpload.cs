/*
 * Extends the base asynchronous upload control into a single-file form field that is also its own
 * page validator. The upload side fixes the control to one file input, rebuilds its uploaded files
 * from posted client state, and exposes the first file's bytes and name lazily. The validator side
 * joins Page.Validators in OnInit and leaves in OnUnload. Validate checks size, extension and MIME
 * type, then sets IsValid and ErrorMessage. OnPreRender decides whether client-side (uplevel)
 * validation is used and registers the shared scripts; AddAttributesToRender and Render read that
 * decision, so they rely on OnPreRender running first. Render also shows a link to a previously
 * stored file, with an optional remove control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web.UI.AsyncUpload;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Forms.Web.UI.Controls.AsyncUpload;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Net;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.UI;


namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
	[ToolboxData("<{0}:AsyncFileUpload runat=\"server\"></{0}:AsyncFileUpload>")]
	[Designer("SelleZo.Sequence.Forms.Web.UI.Design.Controls.AsyncFileUploadDesigner, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
	[ToolboxBitmap(typeof(AsyncFileUpload), "Toolbox.AsyncFileUpload.png")]
	[SelleZo.Sequence.Forms.ComponentModel.FormElementDesignerProvider("SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters.AsyncFileUploadDesignerAdapterProvider, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
	[BindableControlAdapter(typeof(SelleZo.Sequence.Forms.Web.UI.Controls.Adapters.FileUploadAdapter))]
	public class AsyncFileUpload : RadAsyncUpload, IFileUploadControl, IValidator
	{
		/// <summary>
		/// Sets the base's static routerKey once for the type, before any instance is built.
		/// </summary>
		static AsyncFileUpload()
		{
			routerKey = "pafu8";
		}

		/// <summary>
		/// Cached copy of the first file's bytes, filled on the first read of UploadedFileContent
		/// and kept for the life of the instance.
		/// </summary>
		private byte[] uploadedFileContent;
		/// <summary>
		/// Cached file name without its path, filled on the first read of UploadedFileName; it is
		/// an empty string when nothing was uploaded.
		/// </summary>
		private string uploadedFileName;

		#region Properties
        /// <summary>
        /// Gets or sets the persisted uploaded file id.
        /// </summary>
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Guid PersistedFileId
		{
			// Returns Guid.Empty when nothing was stored, so callers can test for an unset id
			// without a null check.
			get
			{
				object savedState = ViewState["PersistedFileId"];
				return (savedState == null) ? Guid.Empty : (Guid)savedState;
			}

			set
			{
				ViewState["PersistedFileId"] = value;
			}
		}

        /// <summary>
        /// Gets or sets the persisted uploaded file name.
        /// </summary>
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string PersistedFileName
		{
			get
			{
				return (string)ViewState["PersistedFileName"];
			}

			set
			{
				ViewState["PersistedFileName"] = value;
			}
		}

		/// <summary>
		/// Url of the stored file; Render shows the stored-file link only when this and
		/// PersistedFileName are both non-empty.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string PersistedFileUrl
		{
			get
			{
				return (string)ViewState["PersistedFileUrl"];
			}

			set
			{
				ViewState["PersistedFileUrl"] = value;
			}
		}

		/// <summary>
		/// Defaults to true when unset. When false, Render shows the stored-file link without the
		/// remove checkbox and button.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		public bool CanRemovePersistedFile
		{
			get
			{
				object obj = ViewState["CanRemovePersistedFile"];
				return ((obj == null) || ((bool)obj));
			}

			set
			{
				ViewState["CanRemovePersistedFile"] = value;
			}
		}

		/// <summary>
		/// The four overrides below pin the control to one file input, no multiple selection and a
		/// fixed handler url. Assigned values are ignored, so markup or code that sets them has no
		/// effect.
		/// </summary>
		public override int InitialFileInputsCount
		{
			get { return 1; }
			set { /* Do nothing... */ }
		}

		public override int MaxFileInputsCount
		{
			get { return 1; }
			set { /* Do nothing... */ }
		}

		public override MultipleFileSelection MultipleFileSelection
		{
			get { return MultipleFileSelection.Disabled; }
			set { /* Do nothing... */ }
		}

		public override string HttpHandlerUrl
		{
			get { return handlerDefaultUrl; }
			set { /* Do nothing... */ }
		}
        #endregion

		#region IFileUploadControl Members

        /// <summary>
        /// Gets an array of bytes representing the content of the uploaded file.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		internal virtual byte[] UploadedFileContent
		{
			get
			{
				// Filled once per instance, so later reads return the cached array even if
				// UploadedFiles changes afterwards.
				if (uploadedFileContent == null)
				{
					if (UploadedFiles.Count > 0)
					{
						// Reads the whole stream into an array sized by its Length, then rewinds
						// to position 0 so other readers of the same stream start from the
						// beginning.
						Stream inputStream = UploadedFiles[0].InputStream;
						byte[] bytes = new byte[inputStream.Length];
						inputStream.Read(bytes, 0, (int)inputStream.Length);
						this.uploadedFileContent = bytes;
						inputStream.Seek(0, SeekOrigin.Begin);
					}
					else
					{
						// No upload gives an empty array rather than null, so callers can use
						// Length without a null check.
						this.uploadedFileContent = new byte[0];
					}
				}

				return uploadedFileContent;
			}
		}

        /// <summary>
        /// Gets the name of the uploaded file.
        /// </summary>
		public virtual string UploadedFileName
		{
			get
			{
				if (uploadedFileName == null)
				{
					if (UploadedFiles.Count > 0)
					{
						// Path.GetFileName strips any client path; for example C:\docs\report.pdf
						// becomes report.pdf.
						this.uploadedFileName = Path.GetFileName(UploadedFiles[0].FileName);
					}
					else
					{
						this.uploadedFileName = String.Empty;
					}
				}

				return uploadedFileName;
			}
		}

		#endregion

		#region Rendering
		/// <summary>
		/// Writes the base upload markup, then an optional block for a previously stored file, then
		/// a label that serves as the validator's message element. Whether the label shows depends
		/// on renderUplevel, which OnPreRender sets, together with IsValid and
		/// DisplayValidationFailureMessage.
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			// Pass text direction as CSS class to allow CCS styling for RTL languages.
			string rtlCssClass = GlobalizationInfo.Current.IsRightToLeft ? "_rtl" : "";

			ValidatorDisplay originalDisplay = this.DisplayValidationFailureMessage;

			base.Render(writer);

			// The stored-file block is skipped in design mode, while the control is invalid, or
			// when either the name or the url is empty.
			if (!DesignMode && IsValid && (!String.IsNullOrEmpty(PersistedFileName)) && !String.IsNullOrEmpty(PersistedFileUrl))
			{
				// The id is ClientID plus PersistedFileContainer; the remove button's script hides
				// the element with this id.
				writer.AddAttribute("id", String.Format("{0}{1}", this.ClientID, "PersistedFileContainer"));

				writer.AddAttribute("class", "RadUploadFileView RadUpload" + rtlCssClass + " RadUpload_" + this.RuntimeSkin);
				writer.RenderBeginTag(HtmlTextWriterTag.Div);

				// ResolveClientUrl turns an app-relative url such as ~/files/a.pdf into one the
				// browser can follow. The name is HTML-encoded before it is written as link text.
				writer.AddAttribute("href", this.Page.ResolveClientUrl(this.PersistedFileUrl));
				writer.AddAttribute("class", "ruUploadViewFile");
				writer.RenderBeginTag(HtmlTextWriterTag.A);
				writer.Write(HttpUtility.HtmlEncode(this.PersistedFileName));
				writer.RenderEndTag();

				// Remove button
				if (CanRemovePersistedFile)
				{
					// The checkbox name is ClientID plus RemoveFileCheckbox, so its checked state
					// is posted back with the form under that name.
					writer.RenderBeginTag(HtmlTextWriterTag.Span);

					writer.AddAttribute("type", "checkbox");
					writer.AddAttribute("name", String.Format("{0}{1}", this.ClientID, "RemoveFileCheckbox"));
					writer.AddAttribute("id", String.Format("{0}{1}", this.ClientID, "RemoveFileCheckbox"));
					writer.AddAttribute("class", "ruUploadRemoveFileCheckbox");
					writer.RenderBeginTag(HtmlTextWriterTag.Input);
					writer.RenderEndTag();

					writer.AddAttribute(HtmlTextWriterAttribute.Class, "ruButton ruRemove");
					writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
					// Clicking the button ticks the checkbox and hides the whole stored-file
					// container. Nothing is sent to the server until the form is submitted.
					writer.AddAttribute(HtmlTextWriterAttribute.Onclick, String.Format(@"document.getElementById(""{0}{1}"").checked = true;document.getElementById(""{0}{2}"").style.display = 'none';", this.ClientID, "RemoveFileCheckbox", "PersistedFileContainer"));
					writer.AddAttribute(HtmlTextWriterAttribute.Id, String.Format("{0}{1}", this.ClientID, "RemoveFileButton"));
					writer.AddAttribute(HtmlTextWriterAttribute.Value, this.Localization.Remove);
					writer.RenderBeginTag(HtmlTextWriterTag.Input);
					writer.RenderEndTag();

					writer.RenderEndTag(); // Span
				}

				writer.RenderEndTag(); // Div
			}

			// Validation
			bool renderClientScript;

			// Without pre-render, or in design mode, there is no browser decision yet. The control
			// is therefore forced to downlevel and the message is rendered.
			if (this.DesignMode || (!preRenderCalled && (Page == null)))
			{
				renderUplevel = false;
				renderClientScript = true;
			}
			else
			{
				// Otherwise the message is shown from the server only when the control is enabled
				// and has failed validation.
				renderClientScript = Enabled && !IsValid;
			}

			if (Page != null)
			{
				Page.VerifyRenderingInServerForm(this);
			}

			bool renderValidationMessage;
			bool renderValidator;

			// Uplevel always renders the label so client script can show or hide it later.
			// Downlevel renders it only when there is a message to show.
			if (renderUplevel)
			{
				renderValidationMessage = (originalDisplay != ValidatorDisplay.None);
				renderValidator = true;
			}
			else
			{
				renderValidationMessage = (originalDisplay != ValidatorDisplay.None) && renderClientScript;
				renderValidator = renderValidationMessage;
			}

			if (renderValidator && renderUplevel)
			{
				this.RegisterValidatorDeclaration();

				// When the control is valid, Dynamic or None hides the label with display:none so
				// it takes no space, while Static uses visibility:hidden so its space is kept. For
				// example, uplevel, valid and Static gives a hidden label that still holds the
				// message text.
				if (originalDisplay == ValidatorDisplay.None ||
									!renderClientScript && originalDisplay == ValidatorDisplay.Dynamic)
				{
					writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
				}
				else if (!renderClientScript)
				{
					writer.AddStyleAttribute(HtmlTextWriterStyle.Visibility, "hidden");
				}
			}

			if (renderValidator)
			{
				// Color.Empty skips the style and leaves the color to CSS; otherwise the color is
				// written in web form, such as Red.
				if (this.ValidationFailureMessageForeColor != Color.Empty)
				{
					WebColorConverter colorConverter = new WebColorConverter();
					writer.AddStyleAttribute(HtmlTextWriterStyle.Color,
						colorConverter.ConvertToInvariantString(this.ValidationFailureMessageForeColor));
				}

				// The label gets ValidatorClientID, the id that the expando attributes and the
				// Page_Validators entry refer to.
				writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ValidatorClientID);
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "RadUpload RadUpload_Default");
				writer.RenderBeginTag(HtmlTextWriterTag.Label);
			}

			if (renderValidationMessage)
			{
				// ErrorMessage is HTML-encoded because the validation checks build it from the
				// uploaded file's name.
				writer.Write(HttpContext.Current.Server.HtmlEncode(ErrorMessage));
			}

			if (renderValidator)
			{
				writer.RenderEndTag();
			}
		}
		#endregion

		/// <summary>
		/// Rebuilds UploadedFiles from the JSON client state. Each entry is wrapped in the derived
		/// AsyncUploadedFile, which keeps the file's FileId; BatchAsyncFileUpload relies on that id
		/// to find its own file.
		/// </summary>
		protected internal override void PlayClientState(string clientStateValue)
		{
			JavaScriptSerializer serializer = new JavaScriptSerializer();

			// RTD-6999: Javascript serializer will serialize the second file and ignore the first file N bytes in the stream 
			// because the default serialization to KeyValueDictionary. Data (bytes) should be serialized to string. 
			serializer.RegisterConverters(new[] { new AsyncFileUploadClientStateConverter() });

			AsyncFileUploadClientState clientState = serializer.Deserialize<AsyncFileUploadClientState>(clientStateValue);

			foreach (UploadedFileInfo fileInfo in clientState.UploadedFiles)
			{
				AsyncUploadedFile file = new AsyncUploadedFile(this, fileInfo);
				UploadedFiles.Add(file);
			}
		}

		/// <summary>
		/// Both overrides are no-ops, so the base's temporary-folder creation and permission check
		/// never run for this control.
		/// </summary>
		protected internal override void EnsureDefaultTemporaryFolderExists() { }
		protected internal override void TestTemporaryFolderPermissions() { }
		#region Members from RadAsyncUpload
		/// <summary>
		/// Set in OnPreRender and read by Render and AddAttributesToRender. False means pre-render
		/// has not run or client validation is off.
		/// </summary>
		private bool preRenderCalled;
		private bool renderUplevel;
		#endregion

		#region IFileUploadControl Members
		byte[] IFileUploadControl.UploadedFileContent { get { return UploadedFileContent; } }
		#endregion

		#region Members from BaseValidator
		/// <summary>
		/// Returned by HttpHandlerUrl whatever value is assigned.
		/// </summary>
		private const string handlerDefaultUrl = "~/SelleZo.Sequence.Forms.Web.UI.WebResource.v8.axd";

		/// <summary>
		/// Joining Page.Validators makes Page.Validate call this control's Validate and count
		/// IsValid in Page.IsValid; OnUnload removes the control again.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			Page.Validators.Add(this);
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// renderUplevel is fixed here for the rest of the request, because it needs Page and
			// the browser capabilities.
			preRenderCalled = true;
			renderUplevel = this.DetermineRenderUplevel();

			if (renderUplevel)
			{
				this.RegisterValidatorCommonScript();
			}
		}

		protected override void OnUnload(EventArgs e)
		{
			if (Page != null)
			{
				Page.Validators.Remove(this);
			}

			base.OnUnload(e);
		}

        /// <summary>
        /// Gets or sets whether the control should set focus when validation fails.
        /// </summary>
        [Themeable(false)]
		[DefaultValue(false)]
		[Category("Validation")]
		[Description("SetFocusOnError")]
		public bool SetFocusOnError
		{
			get
			{
				// Unset means false, while EnableClientScript below defaults to true.
				object obj = ViewState["SetFocusOnError"];
				return ((obj != null) && ((bool)obj));
			}

			set
			{
				ViewState["SetFocusOnError"] = value;
			}
		}

		[DefaultValue(true)]
		[Description("EnableClientScript")]
		[Category("Validation")]
		[Themeable(false)]
		public bool EnableClientScript
		{
			get
			{
				object obj = ViewState["EnableClientScript"];
				return ((obj == null) || ((bool)obj));
			}

			set
			{
				ViewState["EnableClientScript"] = value;
			}
		}

        /// <summary>
        /// Gets or sets whether the validation failure message should be displayed.
        /// </summary>
        [DefaultValue(ValidatorDisplay.Static)]
		[Themeable(true)]
		[Category("Validation")]
		[Description("Gets or sets whether the validation failure message should be displayed.")]
		public ValidatorDisplay DisplayValidationFailureMessage
		{
			get
			{
				object savedState = ViewState["DisplayValidationFailureMessage"];
				// Unset means Static, matching the DefaultValue attribute.
				return (savedState == null) ? ValidatorDisplay.Static : (ValidatorDisplay)savedState;
			}

			set
			{
				ViewState["DisplayValidationFailureMessage"] = value;
			}
		}

		[DefaultValue(typeof(Color), "Red")]
		[Category("Validation")]
		[TypeConverter(typeof(WebColorConverter))]
		public Color ValidationFailureMessageForeColor
		{
			get
			{
				object savedState = ViewState["ValidationFailureMessageForeColor"];
				// Unset means red. Render skips the color style only when the stored value is
				// Color.Empty.
				return (savedState == null) ? Color.Red : (Color)savedState;
			}

			set
			{
				ViewState["ValidationFailureMessageForeColor"] = value;
			}
		}

        /// <summary>
        /// Gets or sets the validation group.
        /// </summary>
        /// <value>The validation group.</value>
        [Themeable(false)]
		[Category("Validation")]
		[DefaultValue("")]
		[Description("ValidationGroup")]
		public virtual string ValidationGroup
		{
			get
			{
				object obj = ViewState["ValidationGroup"];
				return ((obj != null) ? ((string)obj) : string.Empty);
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
				// Built once from ClientID and stored in view state; for example ctl00_Upload1
				// gives ctl00_Upload1_Validator. Later reads return the stored value.
				if (ViewState["ValidatorClientID"] == null)
					ViewState["ValidatorClientID"] = String.Format("{0}_{1}", this.ClientID, "Validator");
				return (String)ViewState["ValidatorClientID"];
			}
		}

		internal bool IsLegacyRenderingEnabled
		{
			get
			{
				// Reads a non-public property by reflection. A runtime without the property (Mono
				// has no legacy rendering) renders as not legacy.
				PropertyInfo property = this.GetType().GetProperty("EnableLegacyRendering", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty);
				return property != null && (bool)property.GetValue(this, null);
			}
		}

		/// <summary>
		/// Uplevel requires client script to be enabled, a W3C DOM version of at least 1 and
		/// ECMAScript 1.2 or later. For example, a browser that reports ECMAScript 1.1 gets
		/// server-only validation. A missing page or request also gives false.
		/// </summary>
		protected virtual bool DetermineRenderUplevel()
		{
			Page page = Page;
			if (page == null || HttpContext.Current.Request == null)
			{
				return false;
			}

			HttpBrowserCapabilities browser = page.Request.Browser;
			return this.EnableClientScript &&
				   browser.W3CDomVersion.Major >= 1 &&
				   browser.EcmaScriptVersion.CompareTo(new Version(1, 2)) >= 0;
		}

		/// <summary>
		/// Registers the platform's WebUIValidation.js, a startup script and a submit hook. It uses
		/// the same keys and type as the standard validators, so a page that mixes them registers
		/// the shared script once. The ScriptManager branch is used when partial rendering is
		/// supported.
		/// </summary>
		protected void RegisterValidatorCommonScript()
		{
			// NOTE: if the script already exists, the method returns without re-registering it
			// Client-side implied by base.EnableClientScript (per validator)
			ClientScriptManager cs = Page.ClientScript;

			if (!ScriptManager.SupportsPartialRendering)
			{
				if (!cs.IsClientScriptBlockRegistered(typeof(BaseValidator), "ValidatorIncludeScript"))
				{
					cs.RegisterClientScriptResource(typeof(BaseValidator), "WebUIValidation.js");

					cs.RegisterStartupScript(typeof(BaseValidator), "ValidatorIncludeScript",
						@"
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
        ",
						true);

					cs.RegisterOnSubmitStatement(typeof(BaseValidator), "ValidatorOnSubmit",
						"if (typeof(ValidatorOnSubmit) == \"function\" && ValidatorOnSubmit() == false) return false;");
				}
			}
			else // IMPORTANT: perform analogous registration if using ATLAS-style scripts
			{
				ScriptManager.RegisterClientScriptResource(this, typeof(BaseValidator), "WebUIValidation.js");

				ScriptManager.RegisterStartupScript(this, typeof(BaseValidator), "ValidatorIncludeScript",
					@"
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
        ",
					true);

				ScriptManager.RegisterOnSubmitStatement(this, typeof(BaseValidator),
						"ValidatorOnSubmit", "if (typeof(ValidatorOnSubmit) == \"function\" && ValidatorOnSubmit() == false) return false;");
			}
		}

		protected virtual void RegisterValidatorDeclaration()
		{
			// Registers the label element, not the upload control, in the client Page_Validators
			// array that the validation script iterates.
			string clientVariable = "document.getElementById(\"" + this.ValidatorClientID + "\")";

			if (!ScriptManager.SupportsPartialRendering)
			{
				Page.ClientScript.RegisterArrayDeclaration("Page_Validators", clientVariable);
			}
			else // IMPORTANT: perform analogous registration if using ATLAS-style scripts
			{
				ScriptManager.RegisterArrayDeclaration(this, "Page_Validators", clientVariable);

				// With partial rendering, the label gets a dispose function that removes it from
				// Page_Validators. A partial update that replaces the element therefore leaves no
				// stale entry.
				ScriptManager.RegisterStartupScript(this, typeof(FileUpload), this.ValidatorClientID + "_DisposeScript", String.Format(CultureInfo.InvariantCulture, @"
document.getElementById('{0}').dispose = function() {{
    Array.remove({1}, document.getElementById('{0}'));
}}
", this.ValidatorClientID, "Page_Validators"), true);
			}
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			// Despite its name, this flag records that the control is disabled. The control is
			// switched to enabled while attributes are added and back in the finally block, even
			// if rendering throws. The disabled state reaches the client as an enabled=False
			// expando instead.
			bool partialRendering = !Enabled;
			if (partialRendering)
			{
				Enabled = true;
			}

			try
			{
				// The expandos describe the validator label (clientID) and point controltovalidate
				// at this control's ClientID, which the client validation script reads.
				if (this.renderUplevel)
				{
					this.EnsureID();
					string clientID = this.ValidatorClientID;

					// NOTE: since we're adding "expando" attributes by registering them with the
					// page, we need to skip rendering them if we're also registering for partial
					// rendering support. Otherwise, we'll see the attribute show up as content
					// within the partial rendering stream, which is not expected.
					HtmlTextWriter attributeWriter = this.IsLegacyRenderingEnabled ? writer : null;

					ValidatorDisplay originalDisplay = this.DisplayValidationFailureMessage;

					// Explicitly suppress certain default "expando" attributes
					this.AddExpandoAttribute(attributeWriter, clientID, "controltovalidate", this.ClientID);
					// Optional expandos are added only for non-default values. For example, a
					// valid, enabled, Static validator with focus off and no group sends only
					// controltovalidate.
					if (this.SetFocusOnError)
					{
						this.AddExpandoAttribute(attributeWriter, clientID, "focusOnError", "t", false);
					}

					// Only add the display property if it is different from Static
					if (originalDisplay != ValidatorDisplay.Static)
					{
						this.AddExpandoAttribute(attributeWriter, clientID, "display",
							PropertyConverter.EnumToString(typeof(ValidatorDisplay), originalDisplay), false);
					}
					if (!this.IsValid)
					{
						this.AddExpandoAttribute(attributeWriter, clientID, "isvalid", "False", false);
					}
					if (partialRendering)
					{
						this.AddExpandoAttribute(attributeWriter, clientID, "enabled", "False", false);
					}
					if (this.ValidationGroup.Length > 0)
					{
						this.AddExpandoAttribute(attributeWriter, clientID, "validationGroup", this.ValidationGroup);
					}
				}

				base.AddAttributesToRender(writer);
			}
			finally
			{
				if (partialRendering)
				{
					Enabled = false;
				}
			}
		}
		#endregion
		#region Workarounds that should be a part of Rad.BaseValidator internal infrastructure
		/// <summary>
		/// The overloads set encode to true and pass this control; the static method does the work.
		/// </summary>
		internal void AddExpandoAttribute(HtmlTextWriter writer, string controlId,
					string attributeName, string attributeValue)
		{
			this.AddExpandoAttribute(writer, controlId, attributeName, attributeValue, true);
		}

		internal void AddExpandoAttribute(HtmlTextWriter writer, string controlId,
			string attributeName, string attributeValue, bool encode)
		{
			AddExpandoAttribute(this, writer, controlId,
					attributeName, attributeValue, encode);
		}

		/// <summary>
		/// With a writer, the attribute goes straight into the tag. With null, it is registered
		/// through the page's ClientScriptManager or, when partial rendering is supported, through
		/// ScriptManager so that it travels with partial updates.
		/// </summary>
		internal static void AddExpandoAttribute(Control control, HtmlTextWriter writer, string controlId,
			string attributeName, string attributeValue, bool encode)
		{
			// NOTE: if no writer is specified, then clientScript.RegisterExpandoAttribute must be used to
			// register the expando
			if (writer != null)
			{
				writer.AddAttribute(attributeName, attributeValue, encode);
			}
			else
			{
				Page page = control.Page;
				ScriptManager manager = ScriptManager.GetCurrent(page);

				// This means that partial rendering is not supported, so simply use the ClientScriptManager
				if (!manager.SupportsPartialRendering)
				{
					page.ClientScript.RegisterExpandoAttribute(controlId, attributeName, attributeValue, encode);
				}
				else
				{
					ScriptManager.RegisterExpandoAttribute(control, controlId, attributeName, attributeValue, encode);
				}
			}
		}

		#endregion
		#region Members from BaseValidator
		[DefaultValue("")]
		[Category("Validation")]
		[Browsable(false)]
		[Description("ErrorMessage")]
		[Localizable(true)]
		public string ErrorMessage
		{
			get
			{
				// Unset means an empty string, never null. Every Validate call that finds a file
				// overwrites it.
				object obj = ViewState["ErrorMessage"];
				return ((obj != null) ? ((string)obj) : string.Empty);
			}

			set
			{
				ViewState["ErrorMessage"] = value;
			}
		}

		[DefaultValue(true)]
		[Themeable(false)]
		[Category("Validation")]
		[Browsable(false)]
		[Description("IsValid")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsValid { get { return isValid; } set { isValid = value; } }

		/// <summary>
		/// Kept in a field rather than view state, so it starts at true on each request until
		/// Validate runs.
		/// </summary>
		private bool isValid = true;

		/// <summary>
		/// Resets IsValid to true, so a request with no uploaded file passes. The three checks
		/// short-circuit, so ErrorMessage holds the message from the first failing check, or is
		/// empty when all of them pass.
		/// </summary>
		public virtual void Validate()
		{
			this.IsValid = true;

			UploadedFile file = null;

			if (UploadedFiles.Count > 0)
			{
				file = UploadedFiles[0];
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

		protected bool IsValidSize(UploadedFile file)
		{
			string fileName = file.FileName;
			// MaxFileSize 0 means no limit. For example, a 2,000,000 byte file against a limit of
			// 1,048,576 fails.
			bool result = MaxFileSize == 0 || file.ContentLength <= MaxFileSize;

			if (!result)
			{
				// The resource string is formatted with the extension as argument 0 and the bare
				// file name as argument 1.
				ErrorMessage = string.Format(WorkflowRuntime.Engine.GetService<IResourceManagerProvider>().GetGlobalResourceManager().GetString("MsgFileUploadFieldFileSizeValidationMessage"), Path.GetExtension(fileName), Path.GetFileName(fileName));
				return result;
			}

			ErrorMessage = String.Empty;

			return result;
		}

		protected bool IsValidExtension(UploadedFile file)
		{
			string fileName = file.FileName;
			bool result = true;

			// An empty list allows every extension. Each entry is trimmed and given a leading dot
			// if it has none, then compared without regard to case, so pdf and .PDF both match an
			// extension of .pdf.
			if (AllowedFileExtensions.Length > 0)
			{
				result = false;

				foreach (string exten in AllowedFileExtensions)
				{
					string allowedExten = exten.Trim();
					int index = allowedExten.IndexOf('.');
					string actualExten = allowedExten;

					if (index == -1)
					{
						actualExten = "." + allowedExten;
					}

					if (file.GetExtension().ToLower() == actualExten.ToLower())
					{
						result = true;
					}
				}
			}

			if (!result)
			{
				ErrorMessage =
					String.Format(WorkflowRuntime.Engine.GetService<IResourceManagerProvider>().GetGlobalResourceManager().GetString("MsgFileUploadFieldMimeTypeValidationExtensionMessage"),
						Path.GetExtension(fileName), Path.GetFileName(fileName));
			}
			else
			{
				ErrorMessage = String.Empty;
			}

			return result;
		}

		protected bool IsValidMimeType(UploadedFile file)
		{
			string fileName = file.FileName;
			// Starts from MimeTypes.IsAllowed on the file name; if that fails, the content-type
			// list is not consulted.
			bool result = MimeTypes.IsAllowed(fileName);

			if (result && AllowedMimeTypes.Length > 0)
			{
				result = false;

				foreach (string mime in AllowedMimeTypes)
				{
					if (file.ContentType.ToLower() == mime.ToLower())
					{
						result = true;
					}
				}
			}

			if (!result)
			{
				ErrorMessage =
					String.Format(WorkflowRuntime.Engine.GetService<IResourceManagerProvider>().GetGlobalResourceManager().GetString("MsgFileUploadFieldMimeTypeValidationExtensionMessage"),
						Path.GetExtension(fileName), Path.GetFileName(fileName));
			}
			else
			{
				ErrorMessage = String.Empty;
			}

			return result;
		}

		/// <summary>
		/// The explicit interface members forward to the public collection and attributes, so code
		/// using IFileUploadControl sees the same data.
		/// </summary>
		UploadedFileCollection IFileUploadControl.UploadedFiles
		{
			get { return UploadedFiles; }
		}

		System.Web.UI.AttributeCollection IFileUploadControl.Attributes
		{
			get { return this.Attributes; }
		}

		#endregion
	}
}
