using System.Globalization;
using System.Threading;

namespace SelleZo.Sequence.Globalization
{
    /// <summary>
    /// Provides globalization information for the current process and thread.
    /// </summary>
    public sealed class GlobalizationInfo
    {
        /// <summary>
        /// Single shared instance; it holds no state and reads every value from the calling thread,
        /// so results differ per thread.
        /// </summary>
        static GlobalizationInfo instance = new GlobalizationInfo();

        GlobalizationInfo()
        {
        }

        /// <summary>
        /// Returns an instance of globalization info for the current process and thread.
        /// </summary>
        public static GlobalizationInfo Current
        {
            get { return instance; }
        }

        /// <summary>
        /// Returns the culture of the current thread.
        /// </summary>
        public CultureInfo Culture
        {
            get { return Thread.CurrentThread.CurrentCulture; }
        }

        /// <summary>
        /// Returns the UI culture of the current thread.
        /// </summary>
        public CultureInfo UICulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
        }

        /// <summary>
        /// Gets the short date format for the current culture.
        /// </summary>
        public string DateFormat
        {
            // Both format properties read through the thread's CurrentCulture at call time, not
            // the UI culture.
            get { return DateTimeFormatInfo.ShortDatePattern; }
        }

        /// <summary>
        /// Gets the short date format plus short time format for the current culture.
        /// </summary>
        public string DateTimeFormat
        {
            get { return DateTimeFormatInfo.ShortDatePattern + " " + DateTimeFormatInfo.ShortTimePattern; }
        }

        /// <summary>
        /// Gets the culture date and time format information for the current culture.
        /// </summary>
        public DateTimeFormatInfo DateTimeFormatInfo
        {
            get { return Culture.DateTimeFormat; }
        }

        /// <summary>
        /// Gets the culture number format information for the current culture.
        /// </summary>
        public NumberFormatInfo NumberFormatInfo
        {
            get { return Culture.NumberFormat; }
        }

        /// <summary>
        /// Gets the culture textual element behavior information for the current culture.
        /// </summary>
        public TextInfo TextInfo
        {
            get { return Culture.TextInfo; }
        }

        /// <summary>
        /// Gets the culture comparing information for the current culture.
        /// </summary>
        public CompareInfo CompareInfo
        {
            get { return Culture.CompareInfo; }
        }

        /// <summary>
        /// Returns true if the current UI culture is written from left to right.
        /// </summary>
        public bool IsLeftToRight
        {
            // Direction is taken from the UI culture, unlike the format members, which use
            // CurrentCulture.
            get { return !IsRightToLeft; }
        }

        /// <summary>
        /// Returns true if the current UI culture is written from right to left.
        /// </summary>
        public bool IsRightToLeft
        {
            get { return UICulture.TextInfo.IsRightToLeft; }
        }

        /// <summary>
        /// Gets the culture calendar for the current culture
        /// </summary>
        public System.Globalization.Calendar Calendar
        {
            get { return Culture.Calendar; }
        }

        /// <summary>
        /// Creates a culture with the specified name.
        /// </summary>
        /// <param name="name">The culture name.</param>
        /// <returns>Returns a CultureInfo instance.</returns>
        public static CultureInfo CreateCulture(string name)
        {
            // Null or empty names yield null so callers can treat them as "no change".
            if (string.IsNullOrEmpty(name))
                return null;
            // Passing false ignores user overrides from the machine's regional settings, so
            // formats match the stock culture definition.
            return new CultureInfo(name, false);
        }
    }
}
