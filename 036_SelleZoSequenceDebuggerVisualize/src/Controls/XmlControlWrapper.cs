/*
 * Hosts an ASP.NET Xml control behind two string properties, so a loader can set the document
 * content and the XSL transform path. Exceptions thrown while the child renders are written into
 * the page as visible error text.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI.Controls
{
    /// <summary>
    /// Wraps <see cref="System.Web.UI.WebControls.Xml"/> control and exposes common properties to control loader.
    /// </summary>
    public sealed class XmlControlWrapper : Control
    {
        private Xml xmlControl;

        public XmlControlWrapper()
        {

        }

        /// <summary>
        /// Both properties call EnsureChildControls first, so values set before child creation
        /// reach the inner Xml control.
        /// </summary>
        public string TransformSource
        {
            get
            {
                EnsureChildControls();
                return xmlControl.TransformSource;
            }
            set
            {
                EnsureChildControls();
                xmlControl.TransformSource = value;
            }
        }
        public string DocumentContent
        {
            get
            {
                EnsureChildControls();
                return xmlControl.DocumentContent;
            }
            set
            {
                EnsureChildControls();
                xmlControl.DocumentContent = value;
            }
        }

        protected override void CreateChildControls()
        {
            this.xmlControl = new Xml();
            this.Controls.Add(xmlControl);
        }

        /// <summary>
        /// The transform runs while the child renders, so XSL and document errors surface here. The
        /// exception message is written HTML-encoded in a red span, after whatever markup the child
        /// had already written. When the child was never created, nothing is rendered.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            // Try to render Xml control during RENDER stage to report XSL or other exception in output (e.g XMLVisualizer).
            if (xmlControl != null)
            {
                try
                {
                    RenderChildren(writer);
                }
                catch (Exception exc)
                {
                    writer.Write("<span style=\"color: Red; padding: 10px;\">");
                    writer.WriteEncodedText(exc.Message);
                    writer.Write("</span>");
                }
            }
        }
    }
}
