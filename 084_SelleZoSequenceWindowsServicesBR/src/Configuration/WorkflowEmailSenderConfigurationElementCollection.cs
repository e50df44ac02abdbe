/*
 * Collection of per-workflow email entries keyed by workflow id; duplicates of one id in the same
 * file are rejected when the section loads.
 */
using System.Configuration;

namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    [ConfigurationCollection(typeof(WorkflowEmailConfigurationElement))]
    class WorkflowEmailSenderConfigurationElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new WorkflowEmailConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return (element as WorkflowEmailConfigurationElement).WorklflowId;
        }
    }
}
