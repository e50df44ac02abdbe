using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Finds skins by name: the EmbeddedSkin attributes on a control's own type, and those the
    /// skins assembly (SelleZo.Rad.Web.UI.Skins) declares for it.
    /// </summary>
    public static class SkinRegistrar
    {
        internal const string SkinsAssemblyName = "SelleZo.Rad.Web.UI.Skins";

        private static Assembly skinsAssembly;
        private static bool skinsAssemblyLoaded;

        private static Assembly SkinsAssembly
        {
            get
            {
                if (!skinsAssemblyLoaded)
                {
                    try
                    {
                        skinsAssembly = Assembly.Load(SkinsAssemblyName);
                    }
                    catch (IOException)
                    {
                        skinsAssembly = null;
                    }
                    skinsAssemblyLoaded = true;
                }
                return skinsAssembly;
            }
        }

        /// <summary>
        /// Every named skin of the control type: its own attributes first, then the skins
        /// assembly's attributes whose type is the control type or one of its bases.
        /// </summary>
        public static EmbeddedSkinAttribute[] GetAllEmbeddedSkinAttributes(Type controlType)
        {
            List<EmbeddedSkinAttribute> result = new List<EmbeddedSkinAttribute>();
            foreach (EmbeddedSkinAttribute attribute in controlType.GetCustomAttributes(typeof(EmbeddedSkinAttribute), true))
            {
                if (!string.IsNullOrEmpty(attribute.Skin))
                {
                    attribute.ResourceType = controlType;
                    result.Add(attribute);
                }
            }
            Assembly skins = SkinsAssembly;
            if (skins != null)
            {
                foreach (Type holder in skins.GetTypes())
                {
                    foreach (EmbeddedSkinAttribute attribute in holder.GetCustomAttributes(typeof(EmbeddedSkinAttribute), false))
                    {
                        if (attribute.Type != null && attribute.Type.IsAssignableFrom(controlType))
                        {
                            attribute.ResourceType = holder;
                            result.Add(attribute);
                        }
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// The attribute of the named skin for the control type (case-insensitive), or null.
        /// </summary>
        public static EmbeddedSkinAttribute GetEmbeddedSkinAttribute(Type controlType, string skin)
        {
            foreach (EmbeddedSkinAttribute attribute in GetAllEmbeddedSkinAttributes(controlType))
            {
                if (string.Equals(attribute.Skin, skin, StringComparison.OrdinalIgnoreCase))
                {
                    return attribute;
                }
            }
            return null;
        }

        /// <summary>
        /// The control's skin stylesheet as a style block, for previews that have no page; empty
        /// when the skin or its stylesheet is missing.
        /// </summary>
        public static string GetDesignTimeStyleSheet(ISkinnableControl control)
        {
            EmbeddedSkinAttribute attribute = GetEmbeddedSkinAttribute(control.GetType(), control.Skin);
            if (attribute == null)
            {
                return string.Empty;
            }
            string css = ReadResource(attribute.ResourceType.Assembly, attribute.CssResourceName);
            return css == null ? string.Empty : "<style type=\"text/css\">" + css + "</style>";
        }

        /// <summary>
        /// URL of an embedded resource of the assembly of the given type, served by the page's
        /// web resource handler.
        /// </summary>
        public static string GetWebResourceUrl(Page page, Type type, string resourceName)
        {
            return page.ClientScript.GetWebResourceUrl(type, resourceName);
        }

        /// <summary>
        /// Links the stylesheet of the control's skin into the page header; returns false when the
        /// skin is not found by its name.
        /// </summary>
        internal static bool RegisterSkinStyleSheet(Control control, string skin)
        {
            EmbeddedSkinAttribute attribute = GetEmbeddedSkinAttribute(control.GetType(), skin);
            if (attribute == null)
            {
                return false;
            }
            Page page = control.Page;
            if (page != null && page.Header != null)
            {
                string url = page.ClientScript.GetWebResourceUrl(attribute.ResourceType, attribute.CssResourceName);
                foreach (Control existing in page.Header.Controls)
                {
                    System.Web.UI.HtmlControls.HtmlLink link = existing as System.Web.UI.HtmlControls.HtmlLink;
                    if (link != null && link.Href == url)
                    {
                        return true;
                    }
                }
                System.Web.UI.HtmlControls.HtmlLink skinLink = new System.Web.UI.HtmlControls.HtmlLink();
                skinLink.Href = url;
                skinLink.Attributes["rel"] = "stylesheet";
                skinLink.Attributes["type"] = "text/css";
                page.Header.Controls.Add(skinLink);
            }
            return true;
        }

        internal static string ReadResource(Assembly assembly, string resourceName)
        {
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    return null;
                }
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
