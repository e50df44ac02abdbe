/*
 * Holds the fallback sender address of the emailSenders section.
 */
using System.Configuration;

namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    public class DefaultEmailSenderConfigurationElement : ConfigurationElement
    {
        /// <summary>
        /// Always Guid.Empty and never read from configuration, giving this element the same member
        /// as WorkflowEmailConfigurationElement.
        /// </summary>
        internal System.Guid WorklflowId
        {
            get { return System.Guid.Empty; }
        }

        [ConfigurationProperty("email", IsRequired = true, IsKey = true, DefaultValue = "noreply@sender.example")]
        [RegexStringValidatorAttribute(@"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))(\w+)(\]?)$")]
        internal string Email
        {
            get { return (string)base["email"]; }
            set { base["email"] = value; }
        }
    }
}
