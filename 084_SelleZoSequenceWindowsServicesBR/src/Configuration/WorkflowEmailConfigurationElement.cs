/*
 * Pairs one workflow id, the collection key, with an email address; both attributes are required.
 */
using System;
using System.Configuration;

namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    class WorkflowEmailConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("workflowId", IsRequired = true, IsKey = true)]
        internal Guid WorklflowId
        {
            get { return (Guid)base["workflowId"]; }
            set { base["workflowId"] = value; }
        }

        /// <summary>
        /// Unlike the email of the default sender element, this address has no pattern check.
        /// </summary>
        [ConfigurationProperty("email", IsRequired = true)]
        internal string Email
        {
            get { return (string)base["email"]; }
            set { base["email"] = value; }
        }
    }
}
