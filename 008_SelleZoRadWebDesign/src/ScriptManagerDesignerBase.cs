/*
 * Designer base for script-manager controls, plus a helper that renders their design-surface
 * placeholder as HTML. ActionLists merges the inherited lists with whatever PopulateActionLists
 * adds, and the hook adds nothing here. GetContainerDesignTimeHtml builds a bordered table: a
 * title row with an optional red error title, an optional subtitle and an optional background
 * image, then an optional content row.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Rad.Web.Design
{
    public class ScriptManagerDesignerBase: ControlDesigner
    {
        /// <summary>
        /// Subclasses add their own action lists here; the lists already in the collection come
        /// from the base designer.
        /// </summary>
        public virtual void PopulateActionLists(DesignerActionListCollection actionLists)
        {
            
        }

        /// <summary>
        /// Builds a new collection on every read, base lists first, so nothing is cached between
        /// reads.
        /// </summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection lists = new DesignerActionListCollection();
                lists.AddRange(base.ActionLists);
                this.PopulateActionLists(lists);
                return lists;
            }
        }

        /// <summary>
        /// Each argument may be null or empty. A missing service provider or resource URL generator
        /// only drops the background image, and an empty content with empty attributes drops the
        /// second row.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings", Justification = "Required by the underlying API.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Optional methods.")]
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly", Justification = "The ArgumentException is an optional exception that doesn't require a message.")]
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object", Justification = "Required by the underlying API.")]
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", MessageId = "0", Justification = "Instance is provided for redistributables.")]
        public static string GetContainerDesignTimeHtml(IServiceProvider serviceProvider, string title, string subtitle, string content, string contentAttributes, bool isError)
        {
            string backgroundStyle = string.Empty;

            if (serviceProvider != null)
            {
                IResourceUrlGenerator resourceUrlGenerator = (IResourceUrlGenerator)serviceProvider.GetService(typeof(IResourceUrlGenerator));
                if (resourceUrlGenerator != null)
                {
                    // The style ends in a semicolon because it is placed in the middle of the
                    // cell's style attribute, before the background-position rules.
                    backgroundStyle = String.Format(CultureInfo.InvariantCulture, "background-image:url({0});",
                        resourceUrlGenerator.GetResourceUrl(
                            typeof(ScriptManagerDesignerBase),
                            "SelleZo.Rad.Web.Design.Common.ScriptManagers.Background.gif")
                    );
                }
            }

            // Create header and body of outer table
            string header = isError
                ? String.Format(CultureInfo.InvariantCulture, "<span style=\"color:red\">{0}</span>", title)
                : title;

            // Example: title "T", subtitle "S" and isError true render as the red "T" span
            // followed by " - S"; an empty subtitle adds nothing.
            string subtitleSpan = !String.IsNullOrEmpty(subtitle)
                ? String.Format(CultureInfo.InvariantCulture, " - {0}", subtitle)
                : String.Empty;

            string body = String.Empty;

            // The row is added when either part is non-empty; for example, empty content with
            // contentAttributes "x" still renders an empty cell carrying that attribute.
            if (!String.IsNullOrEmpty(content) || !String.IsNullOrEmpty(contentAttributes))
            {
                body = String.Format(CultureInfo.InvariantCulture,
                    "\r\n<tr>\r\n<td {1}>{0}</td>\r\n</tr>\r\n",
                    content, contentAttributes
                );
            }

            // Build the dialog from these bits
            return String.Format(CultureInfo.InvariantCulture,
                "<table style=\"border:1px solid #CCCCCC;\" cellspacing=\"0\" cellpadding=\"0\">\r\n<tr>\r\n<td nowrap style=\"font:messagebox;background-color:#ffffff;color:#444444;{0}background-position:bottom;background-repeat:repeat-x;padding:4px;\"><strong>{1}</strong>{2}</td>\r\n</tr>{3}\r\n</table>",
 backgroundStyle, header, subtitleSpan, body
            );
        }

    
    }
}
