using System.Configuration;

namespace SelleZo.Sequence.Configuration
{
	/// <summary>
	/// The add, remove and clear entries of the engine's "services" section, keyed by service type name.
	/// </summary>
	[ConfigurationCollection(typeof(WorkflowEngineServiceConfigurationElement))]
	public sealed class WorkflowEngineServiceConfigurationElementCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new WorkflowEngineServiceConfigurationElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((WorkflowEngineServiceConfigurationElement)element).Key;
		}
	}
}
