/*
 * Shows a dashboard filter's form as HTML inside a panel and turns the values a user enters into a
 * dictionary keyed by the filter's mapped target fields. The outer control keeps the filter
 * definition and a lazily built FormInstance. Two flags live in view state: whether the instance
 * should be filled from posted input, and whether the form built without error. A private child
 * control serializes the form to XML and transforms it with a cached XSLT. It also adds a hidden
 * save button inside an UpdatePanel. Client script clicks that button, and the resulting postback
 * switches the outer control to read posted input, which FilterData then returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Security.Principal;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Reporting;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Forms.HtmlView;
using SelleZo.Sequence.Runtime.Web.UI.Controls;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using SelleZo.Sequence.Globalization;
using System.Xml.Xsl;
using System.Web.Caching;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Web;
using System.Data;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Runtime.Web.UI.UserControls
{
    public class DashboardFilterControl : PortalBaseUserControl
    {
        /// <summary>
        /// Created in CreateChildControls and null before that. While it is null, SaveButtonId
        /// returns an empty string.
        /// </summary>
        HtmlFormControl htmlForm;
        DashboardFilter filter;
        Guid filterId;
        /// <summary>
        /// Built on demand by EnsureFormInstance and set back to null by InvalidateData. It holds
        /// the values the form shows and that FilterData reads.
        /// </summary>
        FormInstance formInstance;

        protected Panel DashboardFilterHolder;
        
        public DashboardFilterControl()
        {
            
        }
        
        public Guid FilterId
        {
            get { return filterId; }
            set 
            { 
                // Each assignment reloads the filter from the monitoring service. Unlike the
                // Filter setter, this does not call Invalidate, so child controls and the
                // loaded-data flag are kept.
                filterId = value;
                filter = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IMonitoringService>().GetDashboardFilter(filterId);
            }
        } 

        [Browsable(false)]
        public DashboardFilter Filter
        {
            get { return filter; }
            set 
            { 
                // A null filter is accepted and leaves filterId unchanged. Invalidate then forces
                // the child controls to be rebuilt and the form data to be reloaded from defaults.
                filter = value;
                if (value != null)
                    filterId = value.FormId;
                this.Invalidate();
            }
        }
        
        public string SaveButtonId
        {
            get 
            {
                if (htmlForm == null)
                    return string.Empty;
                // Reads the hidden helper button's UniqueID, so it needs the child control's own
                // child controls to exist. Its OnInit ensures that they do.
                return htmlForm.SaveButtonId;
            }
        }
        
        public IDictionary<string, object> FilterData
        {
            get
            {
                // Keys compare case-insensitively under the current culture, so "Region" and
                // "REGION" address the same entry.
                IDictionary<string, object> result = new Dictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

                EnsureFormInstance();

                // FormIsValid turns false when building the form threw. In that case, or when
                // there is no form, the result is an empty dictionary.
                if (this.FormIsValid)
                {
                    if (formInstance != null)
                    {
                        IDictionary<string, object> data = formInstance.DefaultRow.ToDictionary(false);
                        var mappings = this.Filter.Mappings;
                        foreach (var item in data)
                        {
                            var field = item.Key;
                            // Only fields with an enabled mapping are copied, and each is renamed
                            // to the mapping's target. For example, a form field "Region" mapped
                            // to "RegionCode" yields result["RegionCode"] = the Region value,
                            // while an unmapped field is dropped.
                            var mapping = mappings[field];
                            if (mapping != null && mapping.Enabled)
                            {
                                result[mapping.TargetDataField] = data[field];
                            }
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Reading this property builds the instance on first use, so callers such as BuildForm
        /// always get the current one, or null when no form is set.
        /// </summary>
        FormInstance FormInstance { get { EnsureFormInstance(); return formInstance; } }

        Form Form
        {
            get 
            {
                if (filter != null)
                    return filter.Form;
                return null;
            }
        } 

        /// <summary>
        /// Stored in view state, so once it is set by the save-button postback it persists across
        /// later postbacks. Missing or absent values read as false.
        /// </summary>
        bool LoadDataFromInput
        {
            get 
            {
                object result = this.ViewState["LoadDataFromInput"];
                return result != null && (bool)result; 
            }
            set 
            { 
                this.ViewState["LoadDataFromInput"] = value;
                // Changing the source of the data discards the cached instance so that the next
                // access rebuilds it from the right source.
                this.InvalidateData();
            }
        }

        internal bool FormIsValid
        {
            get
            {
                object result = this.ViewState["FormIsValid"];
                // Missing view state counts as valid. Only a failure in the child control's OnLoad
                // sets this to false.
                return result == null || (bool)result;
            }
            set
            {
                this.ViewState["FormIsValid"] = value;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Creates the child controls during Init so that htmlForm exists before the child's
            // own Init and Load run.
            EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // Clearing first keeps a rebuild after Invalidate from leaving a second form control
            // in the holder.
            DashboardFilterHolder.Controls.Clear();

            this.htmlForm = new HtmlFormControl(this);
            // Tags the holder with a field name. The commented-out part of the client script looks
            // holders up by this name.
            this.DashboardFilterHolder.Attributes.Add("sq:field", "DashboardFilterHolder");
            this.DashboardFilterHolder.Controls.Add(htmlForm);
        }

        protected override void OnPreRender(EventArgs e)
        {
            var form = Form;
            if (form != null)
            {
                htmlForm.Visible = true;
                if (form.Fields.Count > 0)
                {
                    // The holder is sized to the lowest field edge plus 10. For example, fields at
                    // top 20 with height 30 and at top 60 with height 25 give max(50, 85) + 10 =
                    // 95.
                    DashboardFilterHolder.Height = Form.Fields.Max(f => (f.Style.Top + f.Style.Height)) + 10;
                }
                DashboardFilterHolder.Style.Add("background-color", form.Style.BackgroundColor);
            }
            else
            {
                // With no filter form there is nothing to show, so the whole child control is
                // hidden.
                htmlForm.Visible = false;
            }
            base.OnPreRender(e);
        }

        void EnsureFormInstance()
        {
            var form = Form;
            if (form == null)
            {
                return;
            }

            if (formInstance == null)
            {
                // The instance is created once per request cycle until InvalidateData clears it.
                // The current globalization culture is used for its values.
                formInstance = new FormInstance(form, GlobalizationInfo.Current.Culture);
                if (LoadDataFromInput)
                {
                    // After a save postback, values are read back from the posted HTML form. No
                    // data keys are passed, and the form's multiple-row setting is taken from the
                    // form.
                    var readerSettings =
                            new HtmlFormDataReader(new SelleZo.Sequence.Data.DataKey[0], true, form.IsMultiple, -1);
                    new HtmlFormDataAdapter().Fill(readerSettings, formInstance);
                }
                else
                {
                    // Otherwise the default row is filled from the form's default-value rules,
                    // resolved against the current HTTP context.
                    formInstance.DefaultRow.SetDefaultValues(
                        new FormViewDefaultValueResolver(
                            null,
                            new SelleZo.Sequence.Web.HttpContextWrapper(HttpContext.Current)));
                }
            }
        }
        
        void Invalidate()
        {
            // Resetting ChildControlsCreated makes the next EnsureChildControls call run
            // CreateChildControls again.
            if (this.ChildControlsCreated)
                this.ChildControlsCreated = false;
            // Going through the property setter also clears formInstance, so new filter data
            // starts from defaults rather than from posted input.
            LoadDataFromInput = false;
        }
        
        void InvalidateData()
        {
            formInstance = null;
        }

        /// <summary>
        /// Renders the filter form and carries the client-side save mechanism. That mechanism is a
        /// hidden button plus two hidden flag inputs inside an UpdatePanel.
        /// </summary>
        private class HtmlFormControl : Control
        {
            DashboardFilterControl parent;

            /// <summary>
            /// Computed once per application domain from the shared resources path. It is used for
            /// the calendar image and the XSLT imageUrl parameter.
            /// </summary>
            static string imagePath = string.Format("{0}images/", SelleZo.Sequence.Web.Utility.PathUtil.SharedResourcesVirtualPath);
            Button saveButtonHelper;
            UpdatePanel up;
            HtmlInputHidden changeDisplayUpdate;
            HtmlInputHidden changeDisplayReset;
            /// <summary>
            /// Holds the HTML produced by BuildForm. It stays null when there is no form or the
            /// transform failed, and then Render writes nothing after the update panel.
            /// </summary>
            StringBuilder sbForm;

            internal HtmlFormControl(DashboardFilterControl parent)
            {
                this.parent = parent;
            }

			internal string SaveButtonId
			{
				get { return saveButtonHelper.UniqueID; }
			}

			protected override void OnInit(EventArgs e)
            {
                base.OnInit(e);
                this.EnsureChildControls();
            }

            protected override void CreateChildControls()
            {
                this.Controls.Clear();
                // The helper button sits inside the UpdatePanel, so clicking it triggers a partial
                // postback instead of a full page reload.
                up = new UpdatePanel();
                this.Controls.Add(up);

                saveButtonHelper = new Button();
                saveButtonHelper.ID = "saveButtonHelper";
                // The click handler is the only place that switches the parent to load data from
                // posted input.
                saveButtonHelper.Click += new EventHandler(OnSaveButtonHelperClick);

                // These hidden inputs are set to 1 by the client SaveData function when it
                // disables the Update or Reset button. The startup script reads them after the
                // postback to re-enable those buttons.
                changeDisplayUpdate = new HtmlInputHidden();
                changeDisplayUpdate.ID = "changeDisplayUpdate";

                changeDisplayReset = new HtmlInputHidden();
                changeDisplayReset.ID = "changeDisplayReset";

                up.ContentTemplateContainer.Controls.Add(saveButtonHelper);
                up.ContentTemplateContainer.Controls.Add(changeDisplayUpdate);
                up.ContentTemplateContainer.Controls.Add(changeDisplayReset);
            }

            protected override void OnLoad(EventArgs e)
            {
                base.OnLoad(e);
                try
                {
                    // ASP.NET runs postback event handlers after Load. On a save postback, the
                    // form built here still uses the earlier data source, and the click then drops
                    // that instance so later FilterData reads rebuild it from input.
                    BuildForm();
                }
                catch (Exception exception)
                {
                    // Marking the parent invalid makes FilterData return an empty dictionary. A
                    // localized error notice is shown in place of the form.
                    parent.FormIsValid = false;
                    var error = new NotificationControl();
                    error.LoadErrorMessage = true;
                    error.IsResourceKey = true;
                    error.Message = "FormLoadingError";
                    up.ContentTemplateContainer.Controls.Add(error);
                    DiagnosticUtility.EventLog.LogError("DashboardFilterControl/DashboardFilterControl.cs", exception);
                }
            }

            protected override void OnPreRender(EventArgs e)
            {
                // The SaveData script reads saveButtonHelper, changeDisplayUpdate and
                // changeDisplayReset as client-side names. These calls register those three
                // controls on the client.
                UIExtensions.RegisterControlOnClient(this, changeDisplayReset);
                UIExtensions.RegisterControlOnClient(this, changeDisplayUpdate);
                UIExtensions.RegisterControlOnClient(this, saveButtonHelper);
                // The helper stays in the page so script can click it, but it is hidden from the
                // user.
                saveButtonHelper.Style.Add("display", "none");

                var form = parent.Form;

                StringBuilder sb = new StringBuilder();
                // SaveData finds the Update and Reset buttons by id and checks required fields
                // unless checkRequired is false. It disables each enabled button and sets its
                // hidden flag to 1, then clicks the hidden helper to post back.
                sb.Append(
                    @"  
        var update;
        var reset;
        var helper;
        var holder;
        var changeUpdate;
        var changeReset;

        function SaveData(redir, CloseAI, checkRequired) {
        
       /* For Multiple Dashboard Web Part 

         var flag = false;
        __getSqFieldsByName('DashboardFilterHolder').each(function(e) {
            if (!flag) {
                holder = jQuery(this.all).filter(function() { return jQuery(this)[0] == event.srcElement; })
                if (holder.length > 0) {
                    flag = true;
                    var buttonFields = jQuery(this.all).find('input');
                    for (var i = 0; i < buttonFields.length; i++) {
                        if (buttonFields[i].name == 'BtnUpdate') {
                            update = buttonFields[i];
                        }
                        if (buttonFields[i].name == 'BtnReset') {
                            reset = buttonFields[i];
                        }
                        if (buttonFields[i].name.toLowerCase().indexOf('savebuttonhelper') > -1) {
                            helper = buttonFields[i];
                        }
                        if (buttonFields[i].name.toLowerCase().indexOf('changedisplayupdate') > -1) {
                            changeUpdate = buttonFields[i];
                        }
                        if (buttonFields[i].name.toLowerCase().indexOf('changedisplayreset') > -1) {
                            changeReset = buttonFields[i];
                        }
                    }
                }
            }
        });
        
        END Multiple*/

            update = document.getElementById('BtnUpdate');
            reset = document.getElementById('BtnReset');
            helper = saveButtonHelper;
            changeUpdate = changeDisplayUpdate;
            changeReset = changeDisplayReset;
      

        if (checkRequired == null) { checkRequired = true; }
        if (checkRequired && !CheckIfRequired()) { return; }
        

        if (reset && !reset.disabled) {
            reset.disabled = true;
            changeReset.value = 1;
        }
        if (update && !update.disabled) {
            update.disabled = true;
            changeUpdate.value = 1;
        }
        helper.click();
    }");

                // The image path is JavaScript-encoded before being placed inside a script string
                // literal.
                sb.AppendFormat("var dateImagePath=\"{0}Runtime/calendar.gif\";\n", SelleZo.Sequence.Web.Security.AntiXss.JavaScriptEncode(imagePath, false));
                // Boolean.ToString gives "True" or "False", so it is lowered to a valid JavaScript
                // literal.
                sb.AppendFormat("var IsMultiple={0};\n", form.IsMultiple.ToString().ToLower());
                sb.AppendFormat("var GetFilledMsg=\"{0}\";\n"
                    , SelleZo.Sequence.Runtime.Web.UI.Localization.RsManager.GetString("RequiredFieldsAreEmpty"));
                // The block key includes this control's UniqueID, so each instance registers its
                // own copy. The form's client code is keyed by form id, so a form's code is
                // registered once per page.
                this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "SequenceFormScript" + this.UniqueID, sb.ToString(), true);
                this.Page.ClientScript.RegisterStartupScript(typeof(Page), "SequenceFormClientCode" + form.Id, form.ClientCode);

                StringBuilder sbScript = new StringBuilder();
                // The literal braces of the script's if blocks are passed in as arguments {1} and
                // {2}. Written directly in the template, they would be read as format
                // placeholders.
                sbScript.AppendFormat(
                @" if(document.getElementById('{0}').value==1)
                {1}
                    if(reset != null)
                        reset.disabled = false;
                    if(changeReset != null)
                        changeReset.value==0;
                {2}
                if(document.getElementById('{3}').value==1)
                {1}
                    if(update != null)
                        update.disabled = false;
                    if(changeUpdate != null)
                        changeUpdate.value==0;
                {2} ", changeDisplayReset.ClientID, "{", "}", changeDisplayUpdate.ClientID);

                // Registered through ScriptManager on the UpdatePanel, so it also runs after each
                // partial postback. This re-enables the buttons that SaveData disabled.
                ScriptManager.RegisterStartupScript(this.up, typeof(UpdatePanel), "ChangeDisplay" + this.UniqueID, sbScript.ToString(), true);
                base.OnPreRender(e);
            }
            
            protected override void Render(HtmlTextWriter writer)
            {
                // The update panel with the hidden controls is rendered first, and the transformed
                // form HTML is written after it.
                base.Render(writer);
                RenderForm(writer);
            }

            void OnSaveButtonHelperClick(object sender, EventArgs e)
            {
                // Sets the flag in view state and clears the parent's form instance, so the posted
                // values are read on the next access.
                parent.LoadDataFromInput = true;
            }

            void BuildForm()
            {
                Form form = parent.Form;
                if (form == null)
                    return;

                // The XML carries the form definition together with the current instance values.
                // Default values are resolved against the current HTTP context.
                FormXmlDefaultView formSerialization = new FormXmlDefaultView(
                    form,
                    parent.FormInstance,
                    WorkflowRuntime.Engine,
                    new FormViewDefaultValueResolver(
                        null,
                        new SelleZo.Sequence.Web.HttpContextWrapper(HttpContext.Current)));
                System.Xml.XmlDocument xmlForm = formSerialization.RenderForm(false, null);

                // These three nodes go under the document's last child and give the XSLT the
                // permission code, the browser name and the date format.
                this.AddPermissionNode(xmlForm);
                this.AddBrowserNode(xmlForm);
                this.AddDateSettingsNode(xmlForm);

                string xslFilePath = string.Empty;
                string xsltFolderPath = string.Format("{0}xslt", SelleZo.Sequence.Web.Utility.PathUtil.SharedResourcesPhysicalPath);
                try
                {
                    // If reading the form's style throws, the error is logged and the shared
                    // AddForm.xslt is used instead.
                    xslFilePath = xsltFolderPath + @"\" + form.Style.Xslt;
                }
                catch (Exception exception)
                {
                    DiagnosticUtility.EventLog.LogError("SelleZo.Sequence.Runtime.Web.UI.UserConrtols.DashboardFilterControl.cs," + exception.Message, exception);
                    xslFilePath = xsltFolderPath + @"\AddForm.xslt";
                }

                Cache cache = HttpContext.Current.Cache;
                XslCompiledTransform xslTransform = null;
                // The compiled transform is cached under its file path with a file dependency.
                // Editing the XSLT file removes the cache entry, and the next request compiles it
                // again.
                if (cache != null && cache[xslFilePath] != null)
                {
                    xslTransform = cache[xslFilePath] as XslCompiledTransform;
                }
                if (xslTransform == null)
                {
                    xslTransform = new XslCompiledTransform();
                    xslTransform.Load(xslFilePath);
                    if (cache != null)
                    {
                        // NotRemovable keeps the cache from removing the transform under memory
                        // pressure. It is still removed when the file dependency changes.
                        cache.Insert(xslFilePath, xslTransform, new CacheDependency(xslFilePath), System.Web.Caching.Cache.NoAbsoluteExpiration, System.Web.Caching.Cache.NoSlidingExpiration, CacheItemPriority.NotRemovable, null);
                    }
                }
                System.Xml.Xsl.XsltArgumentList argsList = new System.Xml.Xsl.XsltArgumentList();

                argsList.AddParam("imageUrl", "", imagePath);
                // isDashboard is always passed as true, since this control is used only for
                // dashboard filters.
                argsList.AddParam("isDashboard", "", true);

                this.sbForm = new StringBuilder();
                System.IO.StringWriter intermediateFormWriter = new System.IO.StringWriter(sbForm);
                // Exceptions thrown here propagate to OnLoad, which reports them as a form loading
                // error.
                xslTransform.Transform(xmlForm, argsList, intermediateFormWriter);
            }

            void RenderForm(HtmlTextWriter writer)
            {
                if (sbForm != null)
                {
                    writer.Write(sbForm.ToString());
                }
            }

            void AddPermissionNode(System.Xml.XmlDocument xmlForm)
            {
                System.Xml.XmlNode permissionNode = xmlForm.CreateElement("PermCode");
                System.Xml.XmlAttribute permissionAttribute = xmlForm.CreateAttribute("Code");
                // The permission code is always FullControl, so the filter form is rendered
                // without restricting any field.
                permissionAttribute.Value = ActivityPermissionAccess.FullControl.ToString();
                permissionNode.Attributes.Append(permissionAttribute);
                xmlForm.LastChild.AppendChild(permissionNode);
            }

            void AddBrowserNode(System.Xml.XmlDocument xmlForm)
            {
                System.Xml.XmlNode browsereNode = xmlForm.CreateElement("Browser");
                System.Xml.XmlAttribute browserAttribute = xmlForm.CreateAttribute("Version");
                // The attribute is named Version, but it receives the browser name reported by the
                // request's browser capabilities.
                browserAttribute.Value = Context.Request.Browser.Browser;
                browsereNode.Attributes.Append(browserAttribute);
                xmlForm.LastChild.AppendChild(browsereNode);
            }

            void AddDateSettingsNode(System.Xml.XmlDocument xmlForm)
            {
                System.Xml.XmlNode dateSettingsNode = xmlForm.CreateElement("DateSettings");
                System.Xml.XmlAttribute dateFormatAttribute = xmlForm.CreateAttribute("Format");
                dateFormatAttribute.Value = GlobalizationInfo.Current.DateFormat;
                dateSettingsNode.Attributes.Append(dateFormatAttribute);
                xmlForm.LastChild.AppendChild(dateSettingsNode);
            }
        }

        
    }
}
