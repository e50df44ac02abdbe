using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;

namespace SelleZo.Sequence.Forms.Design
{
    /// <summary>
    /// Designer of a server control of the form document: the element's control, its control
    /// designer (taken from the designer host once the control is sited) and the region it sits
    /// in. Used as it is for a control whose designer is none of the known kinds; its design-time
    /// HTML is then the control's designer's, or the control's own rendering.
    /// </summary>
    public class HtmlControlDesignerAdapter : FormElementDesigner, IControlDesignerTag
    {
        private readonly Control control;
        private readonly DesignerRegionAdapter parentRegionAdapter;
        private ControlDesigner controlDesigner;

        public HtmlControlDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(element)
        {
            this.control = control;
            this.parentRegionAdapter = regionAdapter;
        }

        /// <summary>
        /// Gets the control the designer edits.
        /// </summary>
        public Control Control
        {
            get { return this.control; }
        }

        internal Type ControlType
        {
            get { return this.control.GetType(); }
        }

        /// <summary>
        /// Gets the control designer the designer host created for the control, or null before
        /// the control is sited (or when its designer is not a control designer).
        /// </summary>
        internal ControlDesigner ControlDesigner
        {
            get
            {
                if (this.controlDesigner == null)
                {
                    IDesignerHost host = this.DesignerHost;
                    if (host != null)
                    {
                        this.controlDesigner = host.GetDesigner(this.control) as ControlDesigner;
                    }
                }
                return this.controlDesigner;
            }
        }

        /// <summary>
        /// Gets the region of the parent control the element sits in, or null at the top level
        /// of the document.
        /// </summary>
        internal DesignerRegionAdapter ParentRegionAdapter
        {
            get { return this.parentRegionAdapter; }
        }

        protected internal override IComponent Component
        {
            get { return this.control; }
        }

        internal override bool AllowMove
        {
            get { return true; }
        }

        internal override string DesignTimeHtml
        {
            get
            {
                ControlDesigner designer = this.ControlDesigner;
                if (designer != null)
                {
                    return designer.GetDesignTimeHtml();
                }
                StringWriter writer = new StringWriter();
                this.control.RenderControl(new HtmlTextWriter(writer));
                return writer.ToString();
            }
        }

        internal override void Initialize(FormDocumentDesigner rootDesigner)
        {
            base.Initialize(rootDesigner);
            this.controlDesigner = null;
        }

        /// <summary>
        /// Gets the placeholder shown for a control drawn by its own designer's custom paint: a
        /// box naming the control type and its ID, with the given instruction.
        /// </summary>
        internal string CreatePlaceHolderDesignTimeHtml(string instruction)
        {
            string name = this.control.GetType().Name;
            string id = this.control.ID;
            if (!String.IsNullOrEmpty(id))
            {
                name = name + " - " + id;
            }
            if (instruction == null)
            {
                instruction = String.Empty;
            }
            return "<table cellpadding=\"4\" cellspacing=\"0\" style=\"font: messagebox; color: buttontext; background-color: buttonface; border: solid 1px\">"
                + "<tr><td nowrap><span style=\"font-weight: bold\">" + HttpUtility.HtmlEncode(name) + "</span></td></tr>"
                + "<tr><td>" + instruction + "</td></tr></table>";
        }

        #region IControlDesignerTag Members

        bool IControlDesignerTag.IsDirty
        {
            get { return false; }
        }

        string IControlDesignerTag.GetAttribute(string name)
        {
            return this.FormElement.GetAttribute(name);
        }

        string IControlDesignerTag.GetContent()
        {
            return this.FormElement.GetInnerContent();
        }

        string IControlDesignerTag.GetOuterContent()
        {
            return this.FormElement.Content;
        }

        void IControlDesignerTag.RemoveAttribute(string name)
        {
            this.FormElement.SetAttribute(name, null);
        }

        void IControlDesignerTag.SetAttribute(string name, string value)
        {
            this.FormElement.SetAttribute(name, value);
        }

        void IControlDesignerTag.SetContent(string content)
        {
            this.FormElement.SetInnerContent(content);
        }

        void IControlDesignerTag.SetDirty(bool dirty)
        {
        }

        #endregion
    }
}
