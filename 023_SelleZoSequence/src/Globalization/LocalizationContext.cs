using System;
using System.Collections;
using System.Globalization;
using System.Resources;
using System.Reflection;

using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Globalization
{
    /// <summary>
    /// Controls the global loc strings location.
    /// </summary>
    public sealed class LocalizationContext
    {
        /// <summary>
        /// ThreadStatic keeps one current context per thread; other threads, including pool
        /// threads, see null until they set their own.
        /// </summary>
        [ThreadStatic]
        static LocalizationContext currentContext;

        CultureInfo uiCulture;
        IDictionary items;

        LocalizationContext(System.Globalization.CultureInfo uiCulture)
        {
            // A null culture falls back to the thread's UI culture at creation time; later changes
            // to the thread do not affect it.
            this.uiCulture = uiCulture ?? GlobalizationInfo.Current.UICulture;
        }

        /// <summary>
        /// Returns the current localization context, if any.
        /// </summary>
        public static LocalizationContext Current
        {
            get { return currentContext; }
        }

        /// <summary>
        /// Returns the UICulture of the current localization context.
        /// </summary>
        public System.Globalization.CultureInfo UICulture
        {
            get { return uiCulture; }
        }

        /// <summary>
        /// Cache of resource managers keyed by localization root object, created lazily and never
        /// cleared for the life of the context.
        /// </summary>
        internal IDictionary Items
        {
            get
            {
                if (items == null)
                {
                    items = new Hashtable();
                }

                return items;
            }
        }

        /// <summary>
        /// Returns null when the root's type has no LocalizationProviderAttribute, so missing
        /// localization is not an error here.
        /// </summary>
        internal object GetObject(object localizationRoot, string resourceKey)
        {
            Guard.ArgumentNotNull("localizationRoot", localizationRoot);
            Guard.ArgumentNotNullOrEmpty("resourceKey", resourceKey);

            var resourceManager = Items[localizationRoot] as ResourceManager;
            if (resourceManager == null)
            {
                // The attribute is looked up with inheritance, so a provider declared on a base
                // class applies to derived roots.
                var attr = Attribute.GetCustomAttribute(localizationRoot.GetType(), typeof(LocalizationProviderAttribute), true) as LocalizationProviderAttribute;
                if (attr != null)
                {
                    // The provider type is resolved by name on each cache miss; the resulting
                    // manager is cached for that root instance.
                    resourceManager = ((ILocalizationProvider)Activator.CreateInstance(Type.GetType(attr.TypeName))).GetResourceManager(localizationRoot);
                    Items[localizationRoot] = resourceManager;
                }
            }

            if (resourceManager == null)
                return null;

            return resourceManager.GetObject(resourceKey, uiCulture);
        }

        /// <summary>
        /// Changes the UI culture of the current context.
        /// </summary>
        /// <returns>Returns a new LocalizationContext instance.</returns>
        public static LocalizationContext Create()
        {
            return Create((System.Globalization.CultureInfo)null);
        }

        /// <summary>
        /// Changes the culture of the current context. Elements bound to workflow loc strings will be localized according to the selected culture.
        /// </summary>
        /// <param name="uiCulture">The new culture info.</param>
        /// <returns>Returns a new LocalizationContext instance.</returns>
        public static LocalizationContext Create(string uiCulture)
        {
            return Create((string.IsNullOrEmpty(uiCulture)) ? null : GlobalizationInfo.CreateCulture(uiCulture));
        }

        /// <summary>
        /// Changes the culture of the current context. Elements bound to workflow loc strings will be localized according to the selected culture.
        /// </summary>
        /// <param name="uiCulture">The new culture info.</param>
        /// <returns>Returns a new LocalizationContext instance.</returns>
        public static LocalizationContext Create(System.Globalization.CultureInfo uiCulture)
        {
            return new LocalizationContext(uiCulture);
        }

        /// <summary>
        /// Internal so only GlobalizationContext switches the current context and pairs it with a
        /// restore.
        /// </summary>
        internal static void SetCurrent(LocalizationContext context)
        {
            currentContext = context;
        }
    }
}
