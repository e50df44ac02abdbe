/*
 * Holds one context-menu entry as a plain set of display text, command name, tooltip and image
 * URL, with no behaviour of its own. The attributes only affect design-time editing.
 * ExpandableObjectConverter lets its properties be expanded in a property grid.
 * NotifyParentProperty reports edits to the owning property. ImageUrl gets the web image-URL
 * picker as its editor.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Client.Web.UI.WebControls;
using SelleZo.Sequence.Collections;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ContextMenuItem
    {
        string text;
        string commandName;
        string tooltip;
        string imageUrl;

        public ContextMenuItem() {}

        /// <summary>
        /// Sets only text and command name, so Tooltip and ImageUrl stay null. The empty-string
        /// DefaultValue attributes are designer metadata and are never written into the fields.
        /// </summary>
        public ContextMenuItem(string text, string commandName)
        {
            this.text = text;
            this.commandName = commandName;
        }

        [Category("Behavior")]
        [DefaultValue("")]
        [Description("Text of the menu item")]
        [NotifyParentProperty(true)]
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        [Category("Behavior")]
        [DefaultValue("")]
        [Description("Command name associated with the menu item")]
        [NotifyParentProperty(true)]
        public string CommandName
        {
            get { return commandName; }
            set { commandName = value; }
        }

        [Category("Behavior")]
        [DefaultValue("")]
        [Description("The tooltip for the menu item")]
        [NotifyParentProperty(true)]
        public string Tooltip
        {
            get { return tooltip; }
            set { tooltip = value; }
        }

        [Category("Behavior")]
        [DefaultValue("")]
        [Description("Text of the menu item")]
        [NotifyParentProperty(true)]
        [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        public string ImageUrl
        {
            get { return imageUrl; }
            set { imageUrl = value; }
        }
    }
}
