/*
 * Renders the form decorator at design time as a gray header box, since the control has no visible
 * output of its own there. GetDesignTimeHtml feeds the control's type name and ID into the shared
 * static HTML builders, and the empty-state rendering reuses the same box. A fixed placeholder
 * replaces the box when rendering fails. ActionLists appends the decorator's own smart-tag list to
 * the base lists.
 */
using System;
using System.Web.UI.Design;
using SelleZo.Rad.Web.UI;
using System.Web.UI;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace SelleZo.Rad.Web.Design
{
    internal class RadFormDecoratorDesigner : ControlDesigner
    {
        /// <summary>
        /// Set on each GetDesignTimeHtml call from the current component.
        /// </summary>
        RadFormDecorator decorator;

        /// <summary>
        /// Builds a one- or two-row table: a header with the bold title and optional subtitle, plus
        /// a content row only when content or attributes are given. Values are inserted into the
        /// markup as they are.
        /// </summary>
        internal static string GetContainerDesignTimeHtml(string title, string subtitle, string content, string contentAttributes, bool isError)
        {
            // Always empty, so the {0} slot in the header style adds no declaration.
            string backcolor = string.Empty;

            // An error title is wrapped in a red span; otherwise the title is used unchanged.
            string headerTitle = (isError) ? string.Format(System.Globalization.CultureInfo.InvariantCulture, "<span style=\"color:red\">{0}</span>", title)
                                           : title;

            // A subtitle is prefixed with " - " only when it is non-empty, for example "Decor1"
            // becomes " - Decor1", and null gives nothing.
            string headerSubTitle = (!string.IsNullOrEmpty(subtitle)) ? string.Format(System.Globalization.CultureInfo.InvariantCulture, " - {0}", subtitle)
                                                                      : string.Empty;

            string containerHTML = string.Empty;

            // A second row is added when either argument is non-empty; contentAttributes is placed
            // inside the td tag and content between the tags.
            if (!string.IsNullOrEmpty(content) || !string.IsNullOrEmpty(contentAttributes))
            {
                containerHTML = string.Format(System.Globalization.CultureInfo.InvariantCulture, "\r\n" +
                                                  "<tr>\r\n" +
                                                  "<td {1}>{0}</td>\r\n" +
                                                  "</tr>\r\n", content, contentAttributes);
            }

            // Slots: {0} extra header style, {1} title, {2} subtitle text, {3} optional content
            // row.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "<table style=\"height:40px;" +
                                                                                     "background-color:#DDDDDD;" +
                                                                                     "border:1px solid #CCCCCC;\" " +
                                                         "cellspacing=\"0\" cellpadding=\"0\">\r\n" +
                                                         "<tr>\r\n" +
                                                         "<td nowrap style=\"font:messagebox;" +
                                                                           "color:#444444;" +
                                                                           "{0}" +
                                                                           "background-position:bottom;" +
                                                                           "background-repeat:repeat-x;" +
                                                                           "padding:4px;\">" +
                                                         "<strong>{1}</strong>{2}</td>\r\n" +
                                                         "</tr>{3}\r\n" +
                                                         "</table>",
                                         backcolor,
                                         headerTitle,
                                         headerSubTitle,
                                         containerHTML);
        }

        /// <summary>
        /// Passes null content and attributes, so the result is the header row only.
        /// </summary>
        internal static string GetStandardDesignTimeHtml(string title, string subtitle, bool isError)
        {
            return GetContainerDesignTimeHtml(title, subtitle, null, null, isError);
        }

        /// <summary>
        /// Title is the runtime type name and subtitle the control ID; for example a decorator with
        /// ID "Decor1" yields "&lt;strong&gt;RadFormDecorator&lt;/strong&gt; - Decor1", and with no
        /// ID just the bold name.
        /// </summary>
        public override string GetDesignTimeHtml()
        {
            decorator = (RadFormDecorator)Component;
            return GetStandardDesignTimeHtml(decorator.GetType().Name, decorator.ID, false);
        }

        /// <summary>
        /// Reuses the normal box so a control with nothing to render still shows its name and ID.
        /// </summary>
        protected override string GetEmptyDesignTimeHtml()
        {
            return GetDesignTimeHtml();
        }

        /// <summary>
        /// The exception is not shown; a fixed message asks the user to check the properties.
        /// </summary>
        protected override string GetErrorDesignTimeHtml(Exception e)
        {
            return CreatePlaceHolderDesignTimeHtml("There was an error rendering the control.<br/>Check to make sure all properties are valid.");
        }

        /// <summary>
        /// A fresh collection is built on every read, base lists first, then the decorator's own
        /// list.
        /// </summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actions = new DesignerActionListCollection();
                actions.AddRange(base.ActionLists);
                actions.Add(new RadFormDecoratorDesignerActionList(this, Component));
                return actions;
            }
        }
    }
}
