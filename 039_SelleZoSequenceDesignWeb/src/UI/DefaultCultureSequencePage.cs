using System.Globalization;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI
{
    /// <summary>
    /// A base sequence page that set the default design culte to English if the portal culture is not English.
    /// </summary>
    public class DefaultCultureSequencePage : SequencePage
    {
        /// <summary>
        /// Created once per AppDomain and shared by all pages.
        /// </summary>
        private static readonly CultureInfo defaultEnglishCulture = GlobalizationInfo.CreateCulture("en-GB");

        /// <inheritdoc />
        protected override void InitializeCulture()
        {
            CultureInfo culture;
            CultureInfo uiCulture;

            // Culture and UI culture are checked separately. For example, de-DE with an en-US UI
            // culture becomes en-GB culture with the en-US UI culture kept.
            var isCultureEnglish = this.GetEnglishCulture(GlobalizationInfo.Current.Culture, out culture);
            var isUiCultureEnglish = this.GetEnglishCulture(GlobalizationInfo.Current.UICulture, out uiCulture);

            //if a culture is not English, set the culture explicitly
            if (!isCultureEnglish || !isUiCultureEnglish)
            {
                GlobalizationContext.Create(culture, uiCulture);
            }
        }

        private bool GetEnglishCulture(CultureInfo culture, out CultureInfo englishCulture)
        {
            englishCulture = culture;

            // Only the exact names en-US and en-GB count as English. Names such as en-AU or the
            // neutral "en" are replaced by en-GB.
            if (culture.Name != "en-US" && culture.Name != "en-GB")
            {
                englishCulture = defaultEnglishCulture;
                return false;
            }

            return true;
        }
    }
}
