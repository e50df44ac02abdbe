/*
 * Renders a RadWindowManager in the designer as a grey header box that names its type and ID, and
 * exposes its alert, prompt and confirm templates for editing. The HTML comes from two internal
 * static helpers that take plain strings, so they need no designer instance. The normal view and
 * the empty view both use them. A rendering error is shown as a fixed placeholder message instead
 * of the exception.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadWindowManagerDesigner : ControlDesigner
    {
        /// <summary>
        /// Assigned each time GetDesignTimeHtml runs and read nowhere else.
        /// </summary>
        private RadWindowManager manager;

        internal static string GetContainerDesignTimeHtml(string title, string subtitle, string content, string contentAttributes, bool isError)
        {
            // Always empty, so the header cell's style starts directly with background-position.
            string styles = string.Empty;
            // For example, title RadWindowManager with subtitle RadWindowManager1 gives
            // <strong>RadWindowManager</strong> - RadWindowManager1; when isError is true, the
            // title is wrapped in a red span.
            string titleText = isError ? String.Format(CultureInfo.InvariantCulture, "<span style=\"color:red\">{0}</span>", title) : title;
            string subtitleText = !String.IsNullOrEmpty(subtitle) ? String.Format(CultureInfo.InvariantCulture, " - {0}", subtitle) : String.Empty;


            // A second row is emitted if either content or contentAttributes is non-empty, and the
            // attributes go inside the td tag as raw text.
            string contentRow = String.Empty;
            //Contentrow
            if (!String.IsNullOrEmpty(content) || !String.IsNullOrEmpty(contentAttributes))
            {
                contentRow = String.Format(CultureInfo.InvariantCulture,
@"
<tr>
<td {1}>{0}</td>
</tr>
",
content,
contentAttributes);
            }

            // {3} is either the content row or empty, so a call without content yields a one-row
            // table.
            return String.Format(CultureInfo.InvariantCulture,
  @"<table style=""height:40px;background-color:#DDDDDD;border:1px solid #CCCCCC;"" cellspacing=""0"" cellpadding=""0"">
<tr>
<td nowrap style=""font:messagebox;color:#444444;{0}background-position:bottom;background-repeat:repeat-x;padding:4px;""><strong>{1}</strong>{2}</td>
</tr>{3}
</table>",
styles,
titleText,
subtitleText,
contentRow);
        }

        internal static string GetStandardDesignTimeHtml(string title, string subtitle, bool isError)
        {
            return GetContainerDesignTimeHtml(title, subtitle, null, null, isError);
        }

        public override string GetDesignTimeHtml()
        {
            manager = (RadWindowManager)this.Component;
            // A null or empty ID drops the " - ID" part.
            return RadWindowManagerDesigner.GetStandardDesignTimeHtml(manager.GetType().Name, manager.ID, false);
        }

        protected override string GetEmptyDesignTimeHtml()
        {
            return this.GetDesignTimeHtml();
        }

        protected override string GetErrorDesignTimeHtml(Exception e)
        {
            // The exception is not used, so every rendering error shows the same message.
            return CreatePlaceHolderDesignTimeHtml("There was an error rendering the control.<br/>Check to make sure all properties are valid.");
        }

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actions = new DesignerActionListCollection();
                actions.AddRange(base.ActionLists);

                actions.Add(new RadWindowManagerDesignerActionList(this, this.Component));

                return actions;
            }
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // Needed so that the three dialog templates below can be edited on the design surface.
            this.SetViewFlags(ViewFlags.TemplateEditing, true);

        }

        public override TemplateGroupCollection TemplateGroups
        {
            get
            {
                TemplateGroupCollection collection = base.TemplateGroups;
                TemplateGroup group = new TemplateGroup("Dialogs Templates");
                group.AddTemplateDefinition(new TemplateDefinition(this, "Alert Template", this.Component, "AlertTemplate"));
                group.AddTemplateDefinition(new TemplateDefinition(this, "Prompt Template", this.Component, "PromptTemplate"));
                group.AddTemplateDefinition(new TemplateDefinition(this, "Confirm Template", this.Component, "ConfirmTemplate"));
                collection.Add(group);
                return collection;
            }
        }
    }
}
