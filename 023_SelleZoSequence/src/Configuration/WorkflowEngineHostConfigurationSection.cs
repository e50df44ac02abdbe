using System;
using System.ComponentModel;
using System.Configuration;
using System.Threading;

namespace SelleZo.Sequence.Configuration
{
	public sealed class WorkflowEngineHostConfigurationSection : ConfigurationSection
	{
		/// <summary>
		/// Shutdown timeout defaults to 30 seconds and retry delay to 5 seconds; both are written
		/// in seconds and must be positive.
		/// </summary>
		private static ConfigurationProperty propShutdownTimeout = new ConfigurationProperty("shutdownTimeout", typeof(TimeSpan), TimeSpan.FromSeconds(30), new TimeSpanSecondsConverter(), new PositiveTimeSpanValidator(), ConfigurationPropertyOptions.None);
		/// <summary>
		/// Zero retries by default, so a failed host is not restarted unless configured.
		/// </summary>
		private static ConfigurationProperty propRetryAttempts = new ConfigurationProperty("retryAttempts", typeof(int), 0, ConfigurationPropertyOptions.None);
		private static ConfigurationProperty propRetryDelay = new ConfigurationProperty("retryDelay", typeof(TimeSpan), TimeSpan.FromSeconds(5), new TimeSpanSecondsConverter(), new PositiveTimeSpanValidator(), ConfigurationPropertyOptions.None);
		private static ConfigurationPropertyCollection properties;
		private static WorkflowEngineHostConfigurationSection defaultConfig;

		static WorkflowEngineHostConfigurationSection()
		{
			properties = new ConfigurationPropertyCollection();
			properties.Add(propShutdownTimeout);
			properties.Add(propRetryAttempts);
			properties.Add(propRetryDelay);
		}
		/// <summary>
		/// Gets and sets how long a service host will wait to close until it forcefully aborts the Open Workflows contained within.
		/// </summary>
		[ConfigurationProperty("shutdownTimeout", DefaultValue="00:00:30")]
		[TypeConverter(typeof(TimeSpanSecondsConverter))]
		[TimeSpanValidator(MinValueString = "00:00:00")]
		public TimeSpan ShutdownTimeout
		{
			get { return (TimeSpan)this[propShutdownTimeout]; }
			set { this[propShutdownTimeout] = value; }
		}
		/// <summary>
		/// Gets and sets the number of attempts to retry if the host should fail.
		/// </summary>
		[ConfigurationProperty("retryAttempts")]
		public int RetryAttempts
		{
			get { return (int)this[propRetryAttempts]; }
			set { this[propRetryAttempts] = value; }
		}
		/// <summary>
		/// Gets and sets the delay amount between retry attempts if the host should fail.
		/// </summary>
		[ConfigurationProperty("retryDelay", DefaultValue = "00:00:05")]
		[TypeConverter(typeof(TimeSpanSecondsConverter))]
		[TimeSpanValidator(MinValueString = "00:00:01")]
		public TimeSpan RetryDelay
		{
			get { return (TimeSpan)this[propRetryDelay]; }
			set { this[propRetryDelay] = value; }
		}

		/// <summary>
		/// Read from "sequence.host"; when that section is missing, one shared section holding the
		/// defaults is returned.
		/// </summary>
		internal static WorkflowEngineHostConfigurationSection Current
		{
			get
			{
				WorkflowEngineHostConfigurationSection config = (WorkflowEngineHostConfigurationSection)ConfigurationManager.GetSection("sequence.host");
				if (config == null)
				{
					if (defaultConfig == null)
					{
						// Two threads may both build a default; either result holds the same
						// values, so the last write is kept.
						Interlocked.Exchange(ref defaultConfig, new WorkflowEngineHostConfigurationSection());
					}

					config = defaultConfig;
				}

				return config;
			}
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get { return properties; }
		}
	}
}
