using System;
using System.Collections.Generic;
using System.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Utility;
using System.Web.UI;

namespace SelleZo.Sequence.Web.UI
{
    /// <summary>
    /// A server control that provides connectivity to an Entity Data Model context through an OData service and exposes data sources to the client-side ASP.NET AJAX data binders.
    /// </summary>
    [PersistChildren(false), ParseChildren(true), Designer("SelleZo.Sequence.Web.UI.Design.ODataEntityDataSourceDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public sealed class ODataEntityDataSource : Control, IScriptControl
    {
        private ScriptManager scriptManager;

        /// <summary>
        /// Gets or sets the path to the data model within the data model manager.
        /// </summary>
        /// <value>
        /// The path to the data model.
        /// </value>
        public string DataModelPath
        {
            get
            {
                return ViewState.Get<string>("DataModelPath");
            }
            set
            {
                ViewState.Set<string>("DataModelPath", value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable client script.
        /// </summary>
        /// <value>
        /// true if client script is enabled; otherwise, false.
        /// </value>
        [DefaultValue(true)]
        public bool EnableClientScript
        {
            get { return ViewState.Get<bool>("EnableClientScript", true); }
            set { ViewState.Set<bool>("EnableClientScript", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a server control is rendered as UI on the page.
        /// </summary>
        /// <returns>true if the control is visible; otherwise, false. The default is true.</returns>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool Visible
        {
            get { return base.Visible; }
            set { }
        }

        /// <summary>
        /// Looks up the page's ScriptManager once and caches it. This throws if the control is not
        /// on a page or the page has no ScriptManager, so both are required outside design mode.
        /// </summary>
        private ScriptManager ScriptManager
        {
            get
            {
                if (scriptManager == null)
                {
                    var page = this.Page;
                    
                    if (page == null)
                        throw ThrowUtilEx.WebCommonPageCannotBeNull();

                    scriptManager = ScriptManager.GetCurrent(page);

                    if (scriptManager == null)
                        throw ThrowUtilEx.WebCommonScriptManagerRequired(this.ID);
                }

                return scriptManager;
            }
        }

        /// <summary>
        /// Raises the <see cref="System.Web.UI.Control.PreRender"/> event.
        /// </summary>
        /// <param name="e">A <see cref="System.EventArgs"/> that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            // Registration has to happen in PreRender so that the ScriptManager emits the script
            // reference from GetScriptReferences. The descriptors are registered later, in Render.
            if (!this.DesignMode)
                ScriptManager.RegisterScriptControl(this);

            base.OnPreRender(e);
        }

        /// <summary>
        /// Sends server control content to a provided <see cref="T:System.Web.UI.HtmlTextWriter" /> object, which writes the content to be rendered on the client.
        /// </summary>
        /// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter" /> object that receives the server control content.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ClientID);
            // The span is a hidden placeholder whose id is the element the client component
            // attaches to.
            writer.AddStyleAttribute(HtmlTextWriterStyle.Visibility, "hidden");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");

            // With client script off, the service URL is exposed as a serviceUrl attribute on the
            // span instead of through the component descriptor.
            if (!this.EnableClientScript)
                writer.AddAttribute("serviceUrl", this.ResolveServiceUrl());

            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.RenderEndTag();

            // Descriptors are registered after the span is written, and only for a control that
            // was registered in PreRender.
            if (this.EnableClientScript && !this.DesignMode)
                ScriptManager.RegisterScriptDescriptors(this);
        }

        #region [ IScriptControl ]

        private IEnumerable<ScriptDescriptor> GetScriptDescriptors()
        {
            if (this.EnableClientScript)
            {
                // The client component receives the resolved service URL through its _serviceUrl
                // property.
                ScriptComponentDescriptor desc = new ScriptControlDescriptor("SelleZo.Sequence.Web.UI.ODataEntityDataSource", this.ClientID);
                desc.AddProperty("_serviceUrl", this.ResolveServiceUrl());
                return new ScriptDescriptor[] { desc };
            }
            else
            {
                return new ScriptDescriptor[0];
            }   
        }

        private IEnumerable<ScriptReference> GetScriptReferences()
        {
            if (this.EnableClientScript)
                return new ScriptReference[] { new ScriptReference("SelleZo.Sequence.Web.UI.EmbeddedResources.ODataEntityDataSource.js", typeof(ODataEntityDataSource).Assembly.FullName) };
            else
                return new ScriptReference[0];
        }

        /// <summary>
        /// Builds the OData service URL. A DataManagerControl with a non-empty format string is
        /// required. A relative DataModelPath is made absolute against the namespace of the
        /// template control's data model, and with no path that namespace is used as is. Either
        /// case throws if the template control is not an IDataModelAccessor. Example: format
        /// "~/odata/{0}" with scheme "a" and container "b" gives "~/odata/a/b", which is then
        /// resolved for the client.
        /// </summary>
        private string ResolveServiceUrl()
        {
            var dataManager = DataManagerControl.GetCurrent(this);

            if (dataManager == null)
                throw ThrowUtilEx.WebCommonDataManagerControlRequired(this.ID);

            string serviceUrlFormatString = dataManager.ODataServiceUrlFormatString;

            if (string.IsNullOrEmpty(serviceUrlFormatString))
                throw ThrowUtilEx.ODataEntityDataSourceODataServiceUrlFormatStringCanNotBeEmpty();

            EntityNamespace contextNamespace = null;

            var dataModelAccessor = this.TemplateControl as IDataModelAccessor;

            if (dataModelAccessor != null)
            {
                // The cast throws if the accessor's data model is not an EntityDataModel.
                string defaultModelNamespace = ((EntityDataModel)dataModelAccessor.DataModel).EntityModelNamespace;
                contextNamespace = new EntityNamespace(defaultModelNamespace);
            }

            EntityNamespace dataContextNamespace = null;
            
            if (!string.IsNullOrEmpty(DataModelPath))
            {
                dataContextNamespace = new EntityNamespace(DataModelPath);

                if (!dataContextNamespace.IsAbsolute)
                {
                    if (contextNamespace == null)
                        throw ThrowUtilEx.ODataEntityDataSourceDataModelPathIsNotValid(this.ID);

                    dataContextNamespace = contextNamespace.MakeAbsolute(dataContextNamespace); // converts path to absolute
                }
            }
            else // default
            {
                if (contextNamespace == null)
                    throw ThrowUtilEx.ODataEntityDataSourceDataModelPathIsNotValid(this.ID);

                dataContextNamespace = contextNamespace;
            }

            return this.ResolveClientUrl(string.Format(serviceUrlFormatString, dataContextNamespace.Scheme + "/" + dataContextNamespace.Container));
        }

        IEnumerable<ScriptDescriptor> IScriptControl.GetScriptDescriptors()
        {
            return this.GetScriptDescriptors();
        }

        IEnumerable<ScriptReference> IScriptControl.GetScriptReferences()
        {
            return this.GetScriptReferences();
        }
        #endregion
    }
}
