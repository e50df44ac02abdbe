/*
 * Reads Flowtime service settings from config files under the shared resources folder.
 * ServicesConfiguration opens a default Services.config once per process. For each name it also
 * opens a Services.<name>.config that uses the default file as its parent level, so settings
 * missing from the named file fall back to the default. GetServiceConfig then returns the
 * ServiceConfigurationSection found under ft/<serviceName>, whose typed properties cache what they
 * read.
 */
using System;
using System.Configuration;
using System.Linq;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Flowtime.Services.Utility;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Flowtime.Services.Configuration
{
	public class ServiceConfigurationSection : ConfigurationSection
	{
		private const string defaultCommandsPath = "Components\\Flowtime\\Config\\ServiceMetadata\\Commands";
		
		private static ConfigurationPropertyCollection properties;

		private static readonly ConfigurationProperty propType;
		private static readonly ConfigurationProperty propMetadata;
		private static readonly ConfigurationProperty propCommandMetadataPath;

		private string type;
		private string metadata;
		private string commandsMetadata;

		static ServiceConfigurationSection()
		{
			// Each property uses StringValidator(1), so a value shorter than one character fails
			// validation; ServiceType alone is required and CommandsMetadataPath alone has a
			// default.
			propType = new ConfigurationProperty("ServiceType", typeof(string), null,
				null, new StringValidator(1), ConfigurationPropertyOptions.IsRequired);
			propMetadata = new ConfigurationProperty("ServiceMetadata", typeof(string), null,
				null, new StringValidator(1), ConfigurationPropertyOptions.None);
			propCommandMetadataPath = new ConfigurationProperty("CommandsMetadataPath", typeof(string), defaultCommandsPath,
				null, new StringValidator(1), ConfigurationPropertyOptions.None);

			properties = new ConfigurationPropertyCollection();

			properties.Add(propType);
			properties.Add(propMetadata);
			properties.Add(propCommandMetadataPath);
		}

		[ConfigurationProperty("ServiceType", IsRequired = true)]
		public string ServiceType
		{
			get
			{
				if (type == null)
				{
					type = (string)base[propType];
				}
				return type;
			}
			set
			{
				// Setters write the base store and the cache together, so later gets see the new
				// value without rereading.
				base[propType] = value;
				type = value;
			}
		}

		[ConfigurationProperty("ServiceMetadata", IsRequired = false)]
		public string ServiceMetadata
		{
			get
			{
				if (metadata == null)
				{
					metadata = (string)base[propMetadata];
				}
				return metadata;
			}
			set
			{
				base[propMetadata] = value;
				metadata = value;
			}
		}

		[ConfigurationProperty("CommandsMetadataPath", IsRequired = false)]
		public string CommandsMetadataPath
		{
			get
			{
				if (commandsMetadata == null)
				{
					commandsMetadata = (string)base[propCommandMetadataPath];
				}
				return commandsMetadata;
			}
			set
			{
				base[propCommandMetadataPath] = value;
				commandsMetadata = value;
			}
		}

		protected override ConfigurationPropertyCollection Properties
		{
			// Returning the static collection makes the runtime parse exactly these three
			// properties.
			get { return properties; }
		}
	}

	public class ServicesConfiguration
	{
		static ServicesConfiguration()
		{
			// The lock object must exist before LoadDefaultConfiguration runs, since locking on
			// null throws.
			lockObj = new object();
			LoadDefaultConfiguration();
		}

		private static System.Configuration.Configuration defaultConfig;

		private static object lockObj;

		public ServicesConfiguration(string name)
		{
			this.name = name;
			// Each instance opens its file once; a null or empty name shares the static default
			// configuration.
			config = LoadConfiguration(name);
		}

		private System.Configuration.Configuration config;
		private string name;

		public string Name
		{
			get { return name; }
		}

		public AppSettingsSection AppSettingsConfig => config.AppSettings;

		public ServiceConfigurationSection GetServiceConfig(string serviceName)
		{
			// For serviceName MessagesService the section path is ft/MessagesService; a missing
			// section gives null, and a section of another type makes the cast throw.
			return (ServiceConfigurationSection)config.GetSection("ft/" + serviceName);
		}

		protected static string GetConfigurationPhysicalPath(string configName)
		{
			// For configName Services.Demo this yields the shared path followed by
			// Components\Flowtime\Config\Services.Demo.config; the shared path is concatenated
			// directly, so it must end with a separator.
			return String.Concat(PathUtil.SharedResourcesPhysicalPath, "Components\\Flowtime\\Config\\", configName, ".config");
		}

		private static System.Configuration.Configuration LoadConfiguration(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return defaultConfig;
			}

			System.Configuration.Configuration config = null;

			try
			{
				ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();

				fileMap.ExeConfigFilename = GetConfigurationPhysicalPath("Services." + name);
				// Pointing the machine level at the default file makes Services.config the parent
				// of the named file.
				fileMap.MachineConfigFilename = defaultConfig.FilePath;

				config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);

				config.NamespaceDeclared = true;
			}
			catch(Exception ex)
			{
				// Failures are traced and rethrown, so a missing or malformed file stops the
				// constructor.
				DiagnosticUtility.Runtime.TraceErrorData(ex);
				throw;
			}

			return config;
		}

		private static void LoadDefaultConfiguration()
		{
			if (defaultConfig == null)
			{
				lock (lockObj)
				{
					if (defaultConfig == null)
					{
						try
						{
							ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
							System.Configuration.Configuration machineConfig = ConfigurationManager.OpenMachineConfiguration();

							fileMap.ExeConfigFilename = GetConfigurationPhysicalPath("Services");
							// Taking the machine configuration's path keeps machine.config as the
							// parent of Services.config.
							fileMap.MachineConfigFilename = machineConfig.FilePath;

							defaultConfig = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);

							defaultConfig.NamespaceDeclared = true;
						}
						catch (Exception ex)
						{
							// A rethrow here happens inside the static constructor, so it surfaces
							// as a TypeInitializationException and every later use of the type
							// fails.
							DiagnosticUtility.Runtime.TraceErrorData(ex);
							throw;
						}
					}
				}
			}
		}
	}
}
