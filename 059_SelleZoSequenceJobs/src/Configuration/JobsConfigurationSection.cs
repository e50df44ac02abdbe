/*
 * Defines the sequence.engine/jobs configuration section that the job host reads. It holds a
 * required host GUID, an optional components collection, a diagnostics element, a concurrency
 * limit and a polling interval for the job change listener. Each property is built once in the
 * static constructor and shared through the Properties override. The typed accessors read and
 * write those properties through the base indexer. Current fetches the section from application
 * configuration and throws when it is absent.
 */
namespace SelleZo.Sequence.Jobs.Configuration
{
    using System;
    using System.Configuration;
    using SelleZo.Sequence.Jobs.Utility;

    /// <summary>
    /// Defines configuration section for any hosting service.
    /// </summary>
    public sealed class JobsConfigurationSection : ConfigurationSection
    {
        private static readonly ConfigurationProperty propHostId;
        private static readonly ConfigurationProperty propComponents;
        private static readonly ConfigurationProperty propDiagnostics;
        private static readonly ConfigurationProperty propMaxConcurrencyLevel;
        private static readonly ConfigurationProperty propJobChangesListenerPollingInterval;
        private static readonly ConfigurationPropertyCollection properties;

        static JobsConfigurationSection()
        {
            // hostId is required and parsed as a Guid, so a section without it fails when it is
            // loaded.
            propHostId = new ConfigurationProperty("hostId", typeof (Guid), null, ConfigurationPropertyOptions.IsRequired);
            propComponents = new ConfigurationProperty("components", typeof (JobHostComponentsConfigurationElementCollection), null, ConfigurationPropertyOptions.None);
            propDiagnostics = new ConfigurationProperty("diagnostics", typeof(DiagnosticsElement), null, ConfigurationPropertyOptions.None);
            // The default is 0, and the validator allows 0 through Int32.MaxValue.
            // InfiniteIntConverter also accepts the word "infinite" for the attribute and maps it
            // to Int32.MaxValue.
            propMaxConcurrencyLevel = new ConfigurationProperty("maxConcurrencyLevel", typeof (int), 0, new InfiniteIntConverter(), new IntegerValidator(0, Int32.MaxValue), ConfigurationPropertyOptions.None);
            // The default is 5 seconds, and the validator rejects anything shorter.
            // TimeSpanSecondsConverter reads the attribute as a whole number of seconds, so "30"
            // gives 30 seconds and "3" fails validation.
            propJobChangesListenerPollingInterval = new ConfigurationProperty("jobChangesListenerPollingInterval", typeof(TimeSpan), TimeSpan.FromSeconds(5), new TimeSpanSecondsConverter(), new TimeSpanValidator(TimeSpan.FromSeconds(5), TimeSpan.MaxValue), ConfigurationPropertyOptions.None);
            properties = new ConfigurationPropertyCollection();
            properties.Add(propHostId);
            properties.Add(propComponents);
            properties.Add(propDiagnostics);
            properties.Add(propMaxConcurrencyLevel);
            properties.Add(propJobChangesListenerPollingInterval);
        }


        [ConfigurationProperty("hostId")]
        public Guid HostId
        {
            get { return (Guid)base[propHostId]; }
            set { base[propHostId] = value; }
        }

        [ConfigurationProperty("components")]
        public JobHostComponentsConfigurationElementCollection Components
        {
            get { return (JobHostComponentsConfigurationElementCollection) base[propComponents]; }
        }

        [ConfigurationProperty("diagnostics")]
        public DiagnosticsElement Diagnostics
        {
            get { return (DiagnosticsElement) base[propDiagnostics]; }
            set { base[propDiagnostics] = value; }
        }
        
        [ConfigurationProperty("maxConcurrencyLevel")]
        public int MaxConcurrencyLevel
        {
            get { return (int)base[propMaxConcurrencyLevel]; }
            set { base[propMaxConcurrencyLevel] = value; }
        }

        [ConfigurationProperty("jobChangesListenerPollingInterval")]
        public TimeSpan JobChangesListenerPollingInterval
        {
            get { return (TimeSpan)base[propJobChangesListenerPollingInterval]; }
            set { base[propJobChangesListenerPollingInterval] = value; }
        }

        internal static JobsConfigurationSection Current
        {
            get
            {
                // ConfigurationManager.GetSection caches the parsed section. Repeated reads of
                // Current are therefore cheap, but they don't see file edits made after the first
                // load unless the section is refreshed.
                JobsConfigurationSection section = (JobsConfigurationSection)ConfigurationManager.GetSection("sequence.engine/jobs");
                if (section == null)
                {
                    throw ThrowUtil.JobHostConfigurationSectionMustBeConfigured();
                }
                return section;
            }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get { return properties; }
        }
    }
}
