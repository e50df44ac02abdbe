/*
 * Shows a RadWindow in the designer as a system-coloured box and lets its ContentTemplate be
 * edited from the smart tag. Initialize turns on template editing, TemplateGroups exposes the
 * content template, and GetDesignTimeHtml reads that template's content back to choose the box's
 * message. The box names the control type and its site name and takes the window's width and
 * height, defaulting each to 300px.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadWindowDesigner : ControlDesigner
    {
        public override bool AllowResize 
        {
            get 
            { 
                return true; 
            }
        }

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actions = new DesignerActionListCollection();
                actions.AddRange(base.ActionLists);

                actions.Add(new RadWindowDesignerActionList(this, this.Component));

                return actions;
            }
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // Without this flag, the template group declared below cannot be edited on the design
            // surface.
            this.SetViewFlags(ViewFlags.TemplateEditing, true);
        }

        public override TemplateGroupCollection TemplateGroups
        {
            get
            {
                // The content group is added on top of whatever groups the base designer returns.
                TemplateGroupCollection collection = base.TemplateGroups;
                TemplateGroup group = new TemplateGroup("Content Template");
                TemplateDefinition template = new TemplateDefinition(this, "Content Template", this.Component, "ContentTemplate");
                // Lets data-binding expressions be edited inside the content template.
                template.SupportsDataBinding = true;
                group.AddTemplateDefinition(template);
                
                collection.Add(group);
                return collection;
            }
        }

        protected override bool UsePreviewControl
        {
            get { return true; }
        }

        public override string GetDesignTimeHtml()
        {
            RadWindow window = this.Component as RadWindow;
            string oInfo = "Edit the RadWindow template (through the smart tag) or set the NavigateUrl property (through the properties panel)";
            string oTemplateContent = this.TemplateGroups[0].Templates[0].Content;
            
            // Order of precedence: the template markup if the content container has child controls
            // and the template text is not empty, otherwise the NavigateUrl note if a URL is set,
            // otherwise the default instruction text.
            if ((this.Component as RadWindow).ContentContainer.Controls.Count > 0 && oTemplateContent != String.Empty)
            {
                oInfo = oTemplateContent;
            }
            else if (window.NavigateUrl != String.Empty)
            {
                oInfo = "The NavigateUrl property is set to " + window.NavigateUrl;
            }
            
            // Placeholders are {0} the type name in bold, {1} the site name, {2} the message, {3}
            // the width and {4} the height.
            string oHtml = "<table cellpadding=4 cellspacing=0 style=\"width:{3};height:{4};font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow\">\r\n" +
                              "              <tr><td nowrap><span style=\"font-weight:bold\">{0}</span> - {1}</td></tr>\r\n" +
                              "              <tr><td>{2}</td></tr>\r\n" +
                              "            </table>";
            
            string oControlName = this.Component.GetType().Name;
            string oControlID = this.Component.Site.Name;
            // An unset Height or Width falls back to 300px; for example, Width 250px with no
            // Height renders width:250px and height:300px.
            string oHeight = window.Height.IsEmpty ? "300px" : window.Height.ToString();
            string oWidth = window.Width.IsEmpty ? "300px" : window.Width.ToString();
            
            return String.Format(CultureInfo.InvariantCulture, oHtml, oControlName, oControlID, oInfo, oWidth, oHeight);
        }
    }
}
