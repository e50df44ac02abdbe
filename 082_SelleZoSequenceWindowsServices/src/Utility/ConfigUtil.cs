/*
 * Reads the notifications configuration section from the application configuration.
 */
using System.Configuration;
using SelleZo.Sequence.Configuration;

namespace SelleZo.Sequence.WindowsServices.Utility
{
    public sealed class ConfigUtil
    {
        internal static NotificationServiceConfigurationSection GetNotifications()
        {
            // GetSection returns null when the section is absent, and the cast then yields null.
            return (NotificationServiceConfigurationSection)ConfigurationManager.GetSection("sequence.engine/notifications");
        }
    }
}
