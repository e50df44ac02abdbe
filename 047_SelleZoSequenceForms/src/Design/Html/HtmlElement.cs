using System;
using System.Linq;
using System.ComponentModel;
using System.Web.UI;
using System.ComponentModel.Design;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Forms.Design.Html
{
    /// <summary>
    /// Represents a generic html element.
    /// </summary>
    /// <seealso cref="T:Component" />
    internal class HtmlElement : IComponent
    {
        #region Methods

        /// <summary>
        /// Script event attributes are never rendered on the design surface, whatever their letter
        /// case.
        /// </summary>
        private static string[] unsupportedAttributes = new string[] { 
       "onclick",
        "ondblclick",
        "onkeydown",
        "onkeyup",
        "onmousedown",
        "onmouseover",
        "onmouseup"
      };

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlElement"/> class.
        /// </summary>
        public HtmlElement()
        {
        }

        /// <summary>
        /// Renders the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        internal void Render(HtmlTextWriter writer)
        {
            writer.WriteBeginTag(this.FormElement.TagName);
            this.RenderAttributes(writer);
            // Empty elements are self-closed. Only the start tag is written here; callers write
            // any content and the end tag.
            if (this.FormElement.IsEmpty)
            {
                writer.Write(' ');
                writer.Write('/');
                writer.Write('>');
            }
            else
            {
                writer.Write('>');
            }
        }

        /// <summary>
        /// Renders the attributes.
        /// </summary>
        /// <param name="writer">The target.</param>
        protected virtual void RenderAttributes(HtmlTextWriter writer)
        {
            foreach (string attributeKey in this.FormElement.GetAttributeNames())
            {
                if (!unsupportedAttributes.Contains(attributeKey, StringComparer.OrdinalIgnoreCase))
                {
                    this.RenderAttribute(writer, attributeKey,
                        this.FormElement.GetAttribute(attributeKey));
                }
            }

            // Design hints are written only after a designer is attached, and only those that are
            // true; a false flag is shown by leaving the attribute out.
            if (designer != null)
            {
                string tagAlias = designer.TagAlias;
                if (!String.IsNullOrEmpty(tagAlias))
                {
                    writer.WriteAttribute(ClientDesignTimeHtmlAttributes.TagAlias, tagAlias);
                }

                if (designer.HasActionList)
                {
                    writer.WriteAttribute(ClientDesignTimeHtmlAttributes.HasActionList, "true");
                }

                if (designer.AllowMove)
                {
                    writer.WriteAttribute(ClientDesignTimeHtmlAttributes.AllowMove, "true");
                }

                if (designer.AllowWidthResize)
                {
                    writer.WriteAttribute(ClientDesignTimeHtmlAttributes.AllowResizeE, "true");
                }

                if (designer.AllowHeightResize)
                {
                    writer.WriteAttribute(ClientDesignTimeHtmlAttributes.AllowResizeS, "true");
                }

                if (designer.CanHaveChildren)
                {
                    writer.WriteAttribute(ClientDesignTimeHtmlAttributes.CanHaveChildren, "true");
                }

                if (designer.AllowContentEdit)
                {
                    writer.WriteAttribute(ClientDesignTimeHtmlAttributes.AllowContentEdit, "true");
                }
            }
        }

        /// <summary>
        /// Renders the attribute.
        /// </summary>
        /// <param name="writer">The target.</param>
        /// <param name="name">The attribute name.</param>
        /// <param name="value">The attribute value.</param>
        protected virtual void RenderAttribute(HtmlTextWriter writer, string name, string value)
        {
            writer.WriteAttribute(name, value);
        }

        /// <summary>
        /// Gets the value of the specified attribute.
        /// </summary>
        /// <param name="name">The attribute name.</param>
        /// <returns>The attribute value.</returns>
        protected string GetAttribute(string name)
        {
            // Throws until Initialize has set formElement.
            return formElement.GetAttribute(name);
        }

        /// <summary>
        /// Sets the value of the specified attribute and notifies the designer.
        /// </summary>
        /// <param name="name">The attribute name.</param>
        /// <param name="value">The attribute value; an empty value removes it.</param>
        protected void SetAttribute(string name, string value)
        {
            // An empty string becomes null, so the attribute is cleared rather than stored empty;
            // the change event reports null as well.
            if (value != null && value.Length == 0)
            {
                value = null;
            }

            string oldValue = formElement.GetAttribute(name);
            formElement.SetAttribute(name, value);
            if (designer != null)
            {
                // The old value is read before writing so that the event can carry both values.
                designer.OnFormElementChanged(new FormElementChangedEventArgs(this.FormElement, name, oldValue, value));
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value of the ID attribute.
        /// </summary>
        /// <value>
        /// The ID value.
        /// </value>
        [DisplayName("(ID)")]
        [BasicUIBrowsable(true)]
        [RsCategory("CmControlGeneralCategory")]
        public string ID
        {
            get { return this.GetAttribute("id"); }
            set { this.SetAttribute("id", value); }
        }

        /// <summary>
        /// Gets or sets the value of the runat attribute.
        /// </summary>
        /// <value>
        /// The runat value.
        /// </value>
        [ReadOnly(true)]
        public string RunAt
        {
            get { return this.GetAttribute("runat"); }
            // The setter ignores every value; runat can only be read here.
            set { }
        }

        /// <summary>
        /// Gets or sets the value of the class attribute.
        /// </summary>
        /// <value>
        /// The class value.
        /// </value>
        [BasicUIBrowsable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [RsCategory("CmControlAppearanceCategory")]
        public string Class
        {
            get { return this.GetAttribute("class"); }
            set { this.SetAttribute("class", value); }
        }

        /// <summary>
        /// Gets or sets the value of the dir attribute.
        /// </summary>
        /// <value>
        /// The dir value.
        /// </value>
        [RsCategory("CmControlAppearanceCategory")]
        public string Dir
        {
            get { return this.GetAttribute("dir"); }
            set { this.SetAttribute("dir", value); }
        }

        /// <summary>
        /// Gets or sets the value of the style attribute.
        /// </summary>
        /// <value>
        /// The style value.
        /// </value>
        [RsCategory("CmControlAppearanceCategory")]
        public string Style
        {
            get { return this.GetAttribute("style"); }
            set { this.SetAttribute("style", value); }
        }

        /// <summary>
        /// Gets or sets the value of the title attribute.
        /// </summary>
        /// <value>
        /// The title value.
        /// </value>
        [BasicUIBrowsable(true)]
        public string Title
        {
            get { return this.GetAttribute("title"); }
            set { this.SetAttribute("title", value); }
        }

        internal IFormElement FormElement
        {
            get
            {
                return formElement;
            }
        }

        internal HtmlElementDesigner Designer
        {
            get { return designer; }
        }

        #endregion

        #region Fields

        private IFormElement formElement;
        private HtmlElementDesigner designer;

        #endregion

        #region InnerTypes
        /// <summary>
        /// Site that forwards all services and the container to the designer host and always
        /// reports design mode.
        /// </summary>
        private class HtmlElementSite : ISite
        {
            private readonly IDesignerHost host;
            private readonly IComponent component;
            private string name;

            internal HtmlElementSite(IDesignerHost host, IComponent component)
            {
                this.host = host;
                this.component = component;
            }

            public object GetService(Type service)
            {
                return host.GetService(service);
            }

            public IComponent Component
            {
                get { return this.component; }
            }

            public IContainer Container
            {
                get { return host.Container; }
            }

            public bool DesignMode
            {
                get { return true; }
            }

            public string Name
            {
                get
                {
                    if (name == null)
                    {
                        // An unset name reads as empty, never null.
                        return String.Empty;
                    }
                    else
                    {
                        return name;
                    }
                }
                set { name = value; }
            }
        } 
        #endregion

        #region IComponent Members

        private ISite site;

        ISite IComponent.Site
        {
            get
            {
                // Created lazily because the host is only reachable once a designer is attached;
                // before that the site is null.
                if (site == null && designer != null)
                {
                    site = new HtmlElementSite(designer.DesignerHost, this);
                }
                return site;
            }
            set { site = value; }
        }

        #endregion

        /// <summary>
        /// Must run before any attribute access, because FormElement comes from the designer.
        /// </summary>
        internal void Initialize(HtmlElementDesigner designer)
        {
            this.designer = designer;
            this.formElement = designer.FormElement;
        }

        #region IDisposable Members

        /// <summary>
        /// Occurs when the component is disposed by a call to the <see cref="M:Dispose"/>
        /// method.
        /// </summary>
        public event EventHandler Disposed;

        /// <summary>
        /// Dispose only raises Disposed and does not release the designer or the form element.
        /// </summary>
        public void Dispose()
        {
            if (Disposed != null)
            {
                Disposed(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
