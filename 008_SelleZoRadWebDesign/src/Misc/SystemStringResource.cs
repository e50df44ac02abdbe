using System.Collections.Generic;
using System.Resources;
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Strings of the framework's design library (System.Design), such as the entries the data
    /// source chooser adds to its list ("&lt;New data source...&gt;", "(None)"), so an editor can
    /// recognize them. Where the library's resources lack a string, its English text is used.
    /// </summary>
    internal static class SystemStringResource
    {
        private static readonly ResourceManager resources = new ResourceManager("System.Design", typeof(ControlDesigner).Assembly);

        private static readonly Dictionary<string, string> englishTexts = new Dictionary<string, string>
        {
            { "DataSourceIDChromeConverter_NewDataSource", "<New data source...>" },
            { "DataSourceIDChromeConverter_NoDataSource", "(None)" }
        };

        public static string GetString(string name)
        {
            string text = null;
            try
            {
                text = resources.GetString(name);
            }
            catch (MissingManifestResourceException)
            {
            }
            if (text == null)
            {
                englishTexts.TryGetValue(name, out text);
            }
            return text;
        }
    }
}
