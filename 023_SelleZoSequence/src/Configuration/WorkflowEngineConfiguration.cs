/*
 * Gives access to configuration sections and app settings, either from the running application's
 * configuration or from an explicitly named file. `GetConfiguration` picks the source. With no
 * path it returns a wrapper over `ConfigurationManager`; with a path it opens the file once,
 * caches it, and wraps it. Both wrappers read section `sectionName` under a configuration name
 * group, which defaults to `sequence.engine`.
 */
using System;
using System.Collections;
using System.Configuration;

namespace SelleZo.Sequence.Configuration
{
	public abstract class WorkflowEngineConfiguration : IWorkflowEngineConfiguration
	{
		static object configCacheLock = new object();
		/// <summary>
		/// Opened file configurations keyed by file path, compared case-insensitively. Entries are
		/// never removed.
		/// </summary>
		static Hashtable configCache = new Hashtable(StringComparer.OrdinalIgnoreCase);

		internal WorkflowEngineConfiguration()
		{
		}

		public abstract object GetSection(string sectionName);
		/// <summary>
		/// The cast throws if the section is of another type, and returns null or default when the
		/// section is absent.
		/// </summary>
		public virtual T GetSection<T>(string sectionName)
		{
			return (T)GetSection(sectionName);
		}

		public abstract string GetAppSettingsValue(string key);

		public static IWorkflowEngineConfiguration GetConfiguration()
		{
			return GetConfiguration(null, null);
		}

		public static IWorkflowEngineConfiguration GetConfiguration(string configurationName)
		{
			return GetConfiguration(null, configurationName);
		}

		public static IWorkflowEngineConfiguration GetConfiguration(string configurationPath, string configurationName)
		{
			// Null or empty names fall back to `"sequence.engine"`.
			if (string.IsNullOrEmpty(configurationName))
			{
				configurationName = "sequence.engine";
			}

			if (!string.IsNullOrEmpty(configurationPath))
			{
				return GetFileBasedConfiguration(configurationPath, configurationName);
			}
			else
			{
				return new DefaultWorkflowRuntimeConfiguration(configurationName);
			}
		}

		static IWorkflowEngineConfiguration GetFileBasedConfiguration(string configurationPath, string configurationName)
		{            
			System.Configuration.Configuration config;

			// The lock makes the check-and-open atomic, so each path is opened once even under
			// concurrent calls.
			lock (configCacheLock)
			{
				config = configCache[configurationPath] as System.Configuration.Configuration;
				if (config == null)
				{
					config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = configurationPath }, ConfigurationUserLevel.None);
					config.NamespaceDeclared = true;
					configCache[configurationPath] = config;
				}
			}

			// A new wrapper is made on every call, but all wrappers for one path share the cached
			// `Configuration` object.
			return new FileBasedWorkflowRuntimeConfiguration(config, configurationName);
		}

		class DefaultWorkflowRuntimeConfiguration : WorkflowEngineConfiguration
		{
			string configurationName;

			internal DefaultWorkflowRuntimeConfiguration(string configurationName)
			{
				this.configurationName = configurationName;
			}

			public override object GetSection(string sectionName)
			{
				// With the default name, `GetSection("forms")` reads `"sequence.engine/forms"`.
				return ConfigurationManager.GetSection(configurationName + "/" + sectionName);
			}

			public override string GetAppSettingsValue(string key)
			{
				// Returns null for a key that is not present.
				return ConfigurationManager.AppSettings[key];
			}
		}

		class FileBasedWorkflowRuntimeConfiguration : WorkflowEngineConfiguration
		{
			System.Configuration.Configuration configuration;
			string configurationName;

			internal FileBasedWorkflowRuntimeConfiguration(System.Configuration.Configuration configuration, string configurationName)
			{
				this.configuration = configuration;
				this.configurationName = configurationName;
			}
			
			public override object GetSection(string sectionName)
			{
				return this.configuration.GetSection(this.configurationName + "/" + sectionName);
			}

			public override string GetAppSettingsValue(string key)
			{
				// A missing key yields a null element, which this method maps to a null result.
				KeyValueConfigurationElement element = this.configuration.AppSettings.Settings[key];
				if (element != null)
				{
					return element.Value;
				}

				return null;
			}
		}
	}
}
