using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Runtime.Web.UI
{
    /// <summary>
    /// Helpers of the portal's controls: adding a CSS class to a control or style, and making a
    /// control reachable from client script by its server id.
    /// </summary>
    public static class UIExtensions
    {
        public static void AddCssClass(this WebControl control, string cssClass)
        {
            control.CssClass = AppendClass(control.CssClass, cssClass);
        }

        public static void AddCssClass(this Style style, string cssClass)
        {
            style.CssClass = AppendClass(style.CssClass, cssClass);
        }

        public static void AddCssClass(this HtmlControl control, string cssClass)
        {
            control.Attributes["class"] = AppendClass(control.Attributes["class"], cssClass);
        }

        /// <summary>
        /// Declares a client variable named by the owner's client id and the control's server id
        /// that holds the control's client id.
        /// </summary>
        public static void RegisterControlOnClient(Control owner, Control control)
        {
            var name = owner.ClientID + "_" + control.ID;
            ScriptManager.RegisterClientScriptBlock(owner, owner.GetType(), name,
                "var " + name + " = '" + control.ClientID + "';", true);
        }

        private static string AppendClass(string classes, string cssClass)
        {
            if (string.IsNullOrEmpty(classes))
                return cssClass;
            if (classes.Split(' ').Contains(cssClass))
                return classes;
            return classes + " " + cssClass;
        }
    }
}
