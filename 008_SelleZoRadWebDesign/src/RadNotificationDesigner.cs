/*
 * Designer for RadNotification. It adds the notification's smart-tag action list and turns on
 * template editing with one "Content Template" group bound to the ContentTemplate property. It
 * also renders a resizable preview box whose body comes from the template, then from Text, then
 * from a fixed hint, sized from the control's Width and Height.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.Design;
using System.ComponentModel.Design;
using System.Globalization;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    class RadNotificationDesigner : ControlDesigner
    {
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                var actionList = new DesignerActionListCollection();
                actionList.AddRange(base.ActionLists);
                actionList.Add(new RadNotificationDesignerActionList(this, Component));
                return actionList;
            }
        }

        public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);

            // Marks the designer as supporting template editing, which the TemplateGroups override
            // relies on.
            SetViewFlags(ViewFlags.TemplateEditing, true);
        }

        public override TemplateGroupCollection TemplateGroups
        {
            get
            {
                // A new content group is added to the base collection on each read.
                var templateGroups = base.TemplateGroups;

                var templateGroup = new TemplateGroup("Content Template");
                var template = new TemplateDefinition(this, "Content Template", Component, "ContentTemplate");
                template.SupportsDataBinding = true;
                templateGroup.AddTemplateDefinition(template);
                templateGroups.Add(templateGroup);

                return templateGroups;
            }
        }

        public override bool AllowResize
        {
            get{return true;}
        }

        protected override bool UsePreviewControl
        {
            get { return true; }
        }

        public override string GetDesignTimeHtml()
        {
            RadNotification notification = Component as RadNotification;
            string content = "Edit the RadNotification template (through the smart tag) or set Text and ContentIcon properties (through the properties panel)";
            string templateContent = TemplateGroups[0].Templates[0].Content;

            // Template content is used only if the content container has child controls and the
            // template text is non-empty. Otherwise Text, if non-empty, replaces the fixed hint.
            if ((Component as RadNotification).ContentContainer.Controls.Count != 0 && templateContent != string.Empty)
            {
                content = templateContent;
            }
            else if (notification.Text != string.Empty)
            {
                content = notification.Text;
            }

            string html = "<table cellpadding=4 cellspacing=0 style=\"width:{3};height:{4};font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow\">\r\n              <tr><td nowrap><span style=\"font-weight:bold\">{0}</span> - {1}</td></tr>\r\n              <tr><td>{2}</td></tr>\r\n            </table>";

            string name = this.Component.GetType().Name;
            string id = this.Component.Site.Name;
            // An empty Width or Height falls back to 200px. For example, Width unset and Height
            // 100px give width:200px;height:100px.
            string height = notification.Height.IsEmpty ? "200px" : notification.Height.ToString();
            string width = notification.Width.IsEmpty ? "200px" : notification.Width.ToString();

            // The placeholders are {0} type name, {1} site name, {2} body, {3} width and {4}
            // height. The invariant culture keeps the formatting independent of the machine's
            // locale.
            return String.Format(CultureInfo.InvariantCulture, html, name, id, content, width, height);
        }
    }
}
