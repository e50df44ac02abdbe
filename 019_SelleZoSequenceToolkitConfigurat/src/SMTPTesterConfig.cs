/*
 * Reads a configuration section whose sender address and subject line are attributes on the
 * section element itself. Both are required, so loading the section fails if either is missing.
 */
using System.Configuration;

namespace SelleZo.Sequence.Toolkit.Configuration
{
    public class SMTPTesterConfig : System.Configuration.ConfigurationSection
    {
        [ConfigurationProperty("FromAddress", IsKey = true, IsRequired = true)]
        public string FromAddress
        {
            get
            {
                return (string)(base["FromAddress"]);
            }
            set
            {
                base["FromAddress"] = value;
            }
        }
        [ConfigurationProperty("Subject", IsRequired = true)]
        public string Subject
        {
            get
            {
                return (string)(base["Subject"]);
            }
            set
            {
                base["Subject"] = value;
            }
        }
    }

}
