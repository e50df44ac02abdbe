using System.Configuration;
using SelleZo.Sequence.Activities.SharePoint.Configuration;

namespace SelleZo.Sequence.Activities.SharePoint.Utility
{
    /// <summary>
    /// Reads the SharePoint settings from the application's configuration.
    /// </summary>
    public static class SharePointConfigUtil
    {
        internal const string SharePoint2007SectionName = "sequence.engine/sharePoint2007";

        /// <summary>
        /// The SharePoint 2007 section; without one, empty settings (no service addresses).
        /// </summary>
        public static SharePoint2007ConfigurationSection GetSharePoint2007Config()
        {
            return (SharePoint2007ConfigurationSection)ConfigurationManager.GetSection(SharePoint2007SectionName)
                ?? new SharePoint2007ConfigurationSection();
        }
    }
}
