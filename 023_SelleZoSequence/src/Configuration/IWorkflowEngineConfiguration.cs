/*
 * Engine configuration lookup: a section by name, as object or as T, and an app-settings value by
 * key.
 */
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Management;
using System.ComponentModel.Design;
using SelleZo.Sequence.DocumentService;
using SelleZo.Sequence.Client;

namespace SelleZo.Sequence.Configuration
{
	public interface IWorkflowEngineConfiguration
	{
		object GetSection(string sectionName);
		T GetSection<T>(string sectionName);
		string GetAppSettingsValue(string key);
	}
}
