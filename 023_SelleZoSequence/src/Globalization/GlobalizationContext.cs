using System;
using System.Globalization;

namespace SelleZo.Sequence.Globalization
{
    /// <summary>
    /// Provides a way to temporary change a process' locale settings via a using construct.
    /// </summary>
    /// <example>
    /// using(GlobalizationContext.Create(CultureInfo.GetCultureInfo("en-gb"))
    /// {
    /// // code here
    /// }
    /// </example>
    public sealed class GlobalizationContext : IDisposable
    {
        CultureInfo savedCulture;
        CultureInfo savedUICulture;

        LocalizationContext savedLocalizationContext;

        /// <summary>
        /// Chains to the culture-only constructor first, so the localization's UI culture is
        /// applied before the current localization context is swapped.
        /// </summary>
        GlobalizationContext(CultureInfo culture, LocalizationContext localization)
            : this(culture, localization != null ? localization.UICulture : null)
        {
            // The previous context is captured before replacing it so Dispose can put it back,
            // even when it was null.
            savedLocalizationContext = LocalizationContext.Current;
            LocalizationContext.SetCurrent(localization);
        }

        /// <summary>
        /// Only cultures that differ by reference from the current ones are set and remembered, so
        /// Dispose restores just what this instance changed.
        /// </summary>
        GlobalizationContext(CultureInfo culture, CultureInfo uiCulture)
        {
            CultureInfo currentCulture = CultureInfo.CurrentCulture;
            CultureInfo currentUICulture = CultureInfo.CurrentUICulture;
            savedLocalizationContext = LocalizationContext.Current;

            // A null culture means leave the thread culture alone; savedCulture then stays null
            // and Dispose skips it.
            if (culture != null && !ReferenceEquals(culture, currentCulture))
            {
                CultureInfo.CurrentCulture = culture;
                savedCulture = currentCulture;
            }

            if (uiCulture != null && !ReferenceEquals(uiCulture, currentUICulture))
            {
                CultureInfo.CurrentUICulture = uiCulture;
                savedUICulture = currentUICulture;
            }
        }

        /// <summary>
        /// Restores what this context changed, for callers (the portal's web parts) that dispose it directly.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)this).Dispose();
        }

        /// <summary>
        /// Explicit interface implementation, so callers dispose through a using block or a cast to
        /// IDisposable.
        /// </summary>
        void IDisposable.Dispose()
        {
            // Restores only if something was saved and the thread value differs by reference;
            // clearing the field makes a second Dispose a no-op for cultures.
            if (savedCulture != null && !ReferenceEquals(savedCulture, CultureInfo.CurrentCulture))
            {
                CultureInfo.CurrentCulture = savedCulture;
                savedCulture = null;
            }

            if (savedUICulture != null && !ReferenceEquals(savedUICulture, CultureInfo.CurrentUICulture))
            {
                CultureInfo.CurrentUICulture = savedUICulture;
                savedUICulture = null;
            }

            // The localization context is always reset, so contexts created without localization
            // set it back to the value held at construction.
            LocalizationContext.SetCurrent(savedLocalizationContext);
        }

        /// <summary>
        /// Changes the culture and the UI culture for the current process.
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="uiCulture"></param>
        /// <returns>Returns a new GlobalizationContext object that provides a current thread culture.</returns>
        public static GlobalizationContext Create(string culture, string uiCulture)
        {
            return Create(
                string.IsNullOrEmpty(culture) ? null : GlobalizationInfo.CreateCulture(culture),
                string.IsNullOrEmpty(uiCulture) ? null : GlobalizationInfo.CreateCulture(uiCulture)
                );
        }

        /// <summary>
        /// Changes the culture for the current process; the UI culture stays as it is.
        /// </summary>
        /// <param name="culture"></param>
        /// <returns>Returns a new GlobalizationContext object that provides a current thread culture.</returns>
        public static GlobalizationContext Create(CultureInfo culture)
        {
            return new GlobalizationContext(culture, (CultureInfo)null);
        }

        /// <summary>
        /// Changes the culture and the UI culture for the current process.
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="uiCulture"></param>
        /// <returns>Returns a new GlobalizationContext object that provides a current thread culture.</returns>
        public static GlobalizationContext Create(CultureInfo culture, CultureInfo uiCulture)
        {
            return new GlobalizationContext(culture, uiCulture);
        }

        /// <summary>
        /// Changes the culture and the UI culture for the current process.
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="localization"></param>
        /// <returns>Returns a new GlobalizationContext object that provides a current thread culture.</returns>
        public static GlobalizationContext Create(CultureInfo culture, LocalizationContext localization)
        {
            // A null localization takes the culture-only path, which leaves
            // LocalizationContext.Current untouched and restores that same value on Dispose.
            if (localization == null)
                return new GlobalizationContext(culture, (CultureInfo)null);
            return new GlobalizationContext(culture, localization);
        }

        /// <summary>
        /// Changes the culture and the UI culture for the current process.
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="localization"></param>
        /// <returns>Returns a new GlobalizationContext object that provides a current thread culture.</returns>
        public static GlobalizationContext Create(string culture, LocalizationContext localization)
        {
            return Create(
                string.IsNullOrEmpty(culture) ? null : GlobalizationInfo.CreateCulture(culture),
                localization
                );
        }

        /// <summary>
        /// Changes the UI culture for the current process.
        /// </summary>
        /// <param name="localization"></param>
        /// <returns>Returns a new GlobalizationContext object that provides a current thread culture.</returns>
        public static GlobalizationContext Create(LocalizationContext localization)
        {
            return new GlobalizationContext((CultureInfo)null, localization);
        }
    }
}
