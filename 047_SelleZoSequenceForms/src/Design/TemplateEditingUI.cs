namespace SelleZo.Sequence.Forms.Design
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.Design;

    /// <summary>
    /// Template editing of a templated control: the template items the control's designer offers
    /// (each group, then its templates), and, while a group is being edited, a rendering that
    /// shows one editable region per template of that group, whose content is the template's.
    /// </summary>
    internal sealed class TemplateEditingUI
    {
        private readonly ControlDesignerAdapter designerAdapter;
        private int templateGroupIndex = -1;

        internal TemplateEditingUI(ControlDesignerAdapter designerAdapter)
        {
            this.designerAdapter = designerAdapter;
        }

        /// <summary>
        /// Gets the templated control designer, or null if the control's designer is of another
        /// kind.
        /// </summary>
        internal TemplatedControlDesigner Designer
        {
            get { return designerAdapter.ControlDesigner as TemplatedControlDesigner; }
        }

        internal bool InTemplateMode
        {
            get { return templateGroupIndex != -1; }
        }

        /// <summary>
        /// Gets the index of the group being edited, or -1 outside template mode.
        /// </summary>
        internal int TemplateGroupIndex
        {
            get { return templateGroupIndex; }
        }

        /// <summary>
        /// Gets the items offered for template editing: each group followed by its templates.
        /// </summary>
        internal IList<TemplateItem> TemplateItems
        {
            get
            {
                List<TemplateItem> items = new List<TemplateItem>();
                TemplatedControlDesigner designer = this.Designer;
                if (designer != null && designer.TemplateGroups != null)
                {
                    TemplateGroupCollection groups = designer.TemplateGroups;
                    for (int i = 0; i < groups.Count; i++)
                    {
                        items.Add(new TemplateItem(i, -1));
                        for (int j = 0; j < groups[i].Templates.Length; j++)
                        {
                            items.Add(new TemplateItem(i, j));
                        }
                    }
                }
                return items;
            }
        }

        /// <summary>
        /// Starts editing the group of the given item and refreshes the control's view.
        /// </summary>
        internal void EnterTemplateMode(TemplateItem item)
        {
            TemplatedControlDesigner designer = this.Designer;
            if (designer == null || item == null || item.TemplateGroupIndex < 0 || item.TemplateGroupIndex >= designer.TemplateGroups.Count)
            {
                return;
            }
            templateGroupIndex = item.TemplateGroupIndex;
            designerAdapter.OnTemplateModeChanged(designer.TemplateGroups[templateGroupIndex]);
            designerAdapter.UpdateView();
        }

        /// <summary>
        /// Ends template editing and refreshes the control's view.
        /// </summary>
        internal void ExitTemplateMode()
        {
            if (!InTemplateMode)
            {
                return;
            }
            templateGroupIndex = -1;
            designerAdapter.OnTemplateModeChanged(null);
            designerAdapter.UpdateView();
        }

        /// <summary>
        /// Renders the group being edited: its name, then each template's name above the template's
        /// editable region.
        /// </summary>
        internal ViewRendering GetViewRendering()
        {
            TemplatedControlDesigner designer = this.Designer;
            if (designer == null || !InTemplateMode)
            {
                return null;
            }

            TemplateGroup group = designer.TemplateGroups[templateGroupIndex];
            DesignerRegionCollection regions = new DesignerRegionCollection();
            StringBuilder html = new StringBuilder();
            html.Append("<table cellspacing=\"0\" cellpadding=\"2\" style=\"border: solid 1px buttonshadow\">");
            html.Append("<tr><td style=\"font: messagebox; background-color: buttonface\">");
            html.Append(HttpUtility.HtmlEncode(group.GroupName));
            html.Append("</td></tr>");

            TemplateDefinition[] templates = group.Templates;
            for (int i = 0; i < templates.Length; i++)
            {
                TemplateDefinition template = templates[i];
                html.Append("<tr><td style=\"font: messagebox\">");
                html.Append(HttpUtility.HtmlEncode(template.Name));
                html.Append("</td></tr><tr><td ");
                html.Append(DesignerRegion.DesignerRegionAttributeName);
                html.Append("=\"");
                html.Append(i.ToString(CultureInfo.InvariantCulture));
                html.Append("\"></td></tr>");
                regions.Add(new TemplateRegion(template, group.GroupName + template.Name));
            }

            html.Append("</table>");
            return new ViewRendering(html.ToString(), regions);
        }

        /// <summary>
        /// The editable region of one template; its content is the template's, and the name of the
        /// nested container its controls are sited in is given.
        /// </summary>
        internal sealed class TemplateRegion : TemplatedEditableDesignerRegion
        {
            private readonly string containerName;

            internal TemplateRegion(TemplateDefinition templateDefinition, string containerName)
                : base(templateDefinition)
            {
                this.containerName = containerName;
            }

            internal string ContainerName
            {
                get { return containerName; }
            }
        }
    }
}
