using System;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Names a skin of a control. With only a control name it marks the control's base stylesheet
    /// ("SelleZo.Rad.Web.UI.Skins.Grid.css"); with a skin name it names the skin's stylesheet
    /// ("SelleZo.Rad.Web.UI.Skins.Black.Grid.Black.css"). The skins assembly carries the
    /// three-argument form, which ties the skin to the control type it styles.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true, Inherited = true)]
    public sealed class EmbeddedSkinAttribute : Attribute
    {
        private const string ResourcePrefix = "SelleZo.Rad.Web.UI.Skins.";

        public EmbeddedSkinAttribute(string shortControlName)
            : this(shortControlName, null, null)
        {
        }

        public EmbeddedSkinAttribute(string shortControlName, string skin)
            : this(shortControlName, skin, null)
        {
        }

        public EmbeddedSkinAttribute(string shortControlName, string skin, Type type)
        {
            ShortControlName = shortControlName;
            Skin = skin;
            Type = type;
        }

        public string ShortControlName { get; private set; }

        public string Skin { get; private set; }

        public Type Type { get; private set; }

        /// <summary>Whether the attribute names the control's common stylesheet (no skin) rather than a skin's.</summary>
        public bool IsCommonCss
        {
            get { return string.IsNullOrEmpty(Skin); }
        }

        /// <summary>A type of the assembly whose resources hold the stylesheet; set by SkinRegistrar.</summary>
        internal Type ResourceType { get; set; }

        public string CssResourceName
        {
            get
            {
                return string.IsNullOrEmpty(Skin)
                    ? ResourcePrefix + ShortControlName + ".css"
                    : ResourcePrefix + Skin + "." + ShortControlName + "." + Skin + ".css";
            }
        }
    }
}
