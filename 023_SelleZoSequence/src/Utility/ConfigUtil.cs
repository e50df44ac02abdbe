using System;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Utility
{
	/// <summary>
	/// Reads the engine's configuration sections: those of the current engine context, or the
	/// application's "sequence.engine" group when no engine context is set.
	/// </summary>
	public static class ConfigUtil
	{
		static IWorkflowEngineConfiguration Configuration
		{
			get
			{
				WorkflowEngineContext context = WorkflowEngineContext.Current;
				if (context != null && context.Configuration != null)
					return context.Configuration;

				return WorkflowEngineConfiguration.GetConfiguration();
			}
		}

		public static string GetAppSettingsValue(string key)
		{
			return Configuration.GetAppSettingsValue(key);
		}

		/// <summary>
		/// Returns the value stored under <paramref name="key"/> in the "appVariables" section, or
		/// <paramref name="defaultValue"/> when the section or the key is missing.
		/// </summary>
		public static string GetAppVariablesValue(string key, string defaultValue)
		{
			AppVariablesSectionHandler appVariables = Configuration.GetSection("appVariables") as AppVariablesSectionHandler;
			string value;
			if (appVariables != null && appVariables.TryGetValue(key, out value))
				return value;

			return defaultValue;
		}

		/// <summary>
		/// The database element of the "persistence" section.
		/// </summary>
		public static DatabaseConfigurationElement GetDatabase()
		{
			WorkflowEnginePersistenceConfigurationSection persistence = Configuration.GetSection("persistence") as WorkflowEnginePersistenceConfigurationSection;
			return persistence != null ? persistence.Database : null;
		}

		/// <summary>
		/// The "workflowExecution" section; its defaults when the section is missing.
		/// </summary>
		public static WorkflowExecutionServiceConfigurationSection GetWorkflowExecution()
		{
			return Configuration.GetSection("workflowExecution") as WorkflowExecutionServiceConfigurationSection
				?? new WorkflowExecutionServiceConfigurationSection();
		}

		/// <summary>
		/// The "notifications" section; its defaults when the section is missing.
		/// </summary>
		public static NotificationServiceConfigurationSection GetNotifications()
		{
			return Configuration.GetSection("notifications") as NotificationServiceConfigurationSection
				?? new NotificationServiceConfigurationSection();
		}

		/// <summary>
		/// The application's "sequence.host" section.
		/// </summary>
		public static WorkflowEngineHostConfigurationSection GetHost()
		{
			return WorkflowEngineHostConfigurationSection.Current;
		}

		/// <summary>
		/// The "authentication" section (how users sign in); its defaults when the section is missing.
		/// </summary>
		public static SelleZo.Sequence.Security.Configuration.AuthenticationConfigurationSection GetAuthentication()
		{
			return Configuration.GetSection("authentication") as SelleZo.Sequence.Security.Configuration.AuthenticationConfigurationSection
				?? new SelleZo.Sequence.Security.Configuration.AuthenticationConfigurationSection();
		}

		/// <summary>
		/// The "hashProvider" section naming a replacement hash provider type, or null.
		/// </summary>
		public static TypeConfigurationSection GetHashProvider()
		{
			return Configuration.GetSection("hashProvider") as TypeConfigurationSection;
		}

		/// <summary>
		/// The "cryptoProvider" section naming a replacement crypto provider type, or null.
		/// </summary>
		public static TypeConfigurationSection GetCryptoProvider()
		{
			return Configuration.GetSection("cryptoProvider") as TypeConfigurationSection;
		}
	}
}
