/*
 * Renders the design-surface view of a RadSocialShare as a grey HTML box showing the control's
 * class name and ID, and adds a wizard entry to its smart-tag actions. Two static helpers build
 * the box, and the overrides route normal, empty and error rendering through them.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI.Design;
using System.ComponentModel.Design;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadSocialShareDesigner : ControlDesigner
    {
        /// <summary>
        /// Builds a table with one row holding the bold title and an optional " - subtitle". A
        /// second row with content is added only when content or its attributes are non-empty, and
        /// isError wraps the title in a red span. For example, title RadSocialShare with subtitle
        /// Share1 reads "RadSocialShare - Share1".
        /// </summary>
        internal static string GetContainerDesignTimeHtml(string title, string subtitle, string content, string contentAttributes, bool isError)
        {
            string extraStyle = string.Empty;
            string titleHtml = isError ? string.Format(CultureInfo.InvariantCulture, "<span style=\"color:red\">{0}</span>", new object[] { title }) : title;
            string subtitleHtml = !string.IsNullOrEmpty(subtitle) ? string.Format(CultureInfo.InvariantCulture, " - {0}", new object[] { subtitle }) : string.Empty;
            string contentRow = string.Empty;
            if (!string.IsNullOrEmpty(content) || !string.IsNullOrEmpty(contentAttributes))
            {
                contentRow = string.Format(CultureInfo.InvariantCulture, "\r\n<tr>\r\n<td {1}>{0}</td>\r\n</tr>\r\n", new object[] { content, contentAttributes });
            }
            return string.Format(CultureInfo.InvariantCulture, "<table style=\"height:40px;background-color:#DDDDDD;border:1px solid #CCCCCC;\" cellspacing=\"0\" cellpadding=\"0\">\r\n<tr>\r\n<td nowrap style=\"font:messagebox;color:#444444;{0}background-position:bottom;background-repeat:repeat-x;padding:4px;\"><strong>{1}</strong>{2}</td>\r\n</tr>{3}\r\n</table>", new object[] { extraStyle, titleHtml, subtitleHtml, contentRow });
        }
        internal static string GetStandardDesignTimeHtml(string title, string subtitle, bool isError)
        {
            return GetContainerDesignTimeHtml(title, subtitle, null, null, isError);
        }

        private UI.RadSocialShare share;

        /// <summary>
        /// Reads the control's class name and ID on each call. A control with a null or empty ID
        /// shows the name alone, because the subtitle part is dropped.
        /// </summary>
        public override string GetDesignTimeHtml()
        {
            share = (UI.RadSocialShare)Component;

            return GetStandardDesignTimeHtml(share.GetType().Name, share.ID,false);
        }

        protected override string GetEmptyDesignTimeHtml()
        {
            // An empty control gets the same box as a configured one.
            return GetDesignTimeHtml();
        }

        protected override string GetErrorDesignTimeHtml(Exception e)
        {
            // The exception is not shown; a fixed message is shown in its place.
            return CreatePlaceHolderDesignTimeHtml(@"There was an error rendering the control.<br/>Check to make sure all properties are valid.");
        }

        /// <summary>
        /// Keeps the base actions and appends the social share list; a new collection is built on
        /// every read.
        /// </summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                actionLists.AddRange(base.ActionLists);

                actionLists.Add(new RadSocialShareDesignerActionList(this, Component));

                return actionLists;
            }
        }
    }
}
