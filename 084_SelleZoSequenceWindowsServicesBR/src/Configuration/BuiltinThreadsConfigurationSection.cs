/*
 * Maps the "builtinThreads" configuration section onto typed child elements, one per built-in
 * worker, plus a shared delay attribute on the section tag. Callers reach it through the static
 * Config property, which loads the section from the application configuration on first use and
 * keeps it for later calls. Each child property reads its element by the same name given in its
 * ConfigurationProperty attribute, so the attribute name and the indexer string must stay in step.
 * A missing required element makes the section fail to load. A missing optional element still
 * comes back as an element object holding default values.
 */
using System.Configuration;
using SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads;
using SelleZo.Sequence.WindowsServices.Subscription.Configuration;

namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    class BuiltinThreadsConfigurationSection : ConfigurationSection
    {
        #region static members

        static BuiltinThreadsConfigurationSection config;
        /// <summary>
        /// Loads the section on first use and caches it in the static field. GetSection returns
        /// null when no section of this name is declared; the field then stays null and every later
        /// access asks again. A section declared with another handler type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        internal static BuiltinThreadsConfigurationSection Config
        {
            get
            {
                if (config == null)
                {
                    config = (BuiltinThreadsConfigurationSection)
                             ConfigurationManager.GetSection(BuiltinThreadsConfigurationSection.ConfigSectionName);
                }
                return config;
            }
        }

        /// <summary>
        /// The element name that must be declared under configSections and used as the section tag;
        /// Config uses it for the lookup.
        /// </summary>
        internal static string ConfigSectionName
        {
            get
            {
                return "builtinThreads";
            }
        }

        #endregion

        #region properties
        /// <summary>
        /// Optional, unlike most siblings; the only other optional elements are
        /// closedInstancesSeparator and closedRecipientBreadCrumbsCleanerThread.
        /// </summary>
        [ConfigurationProperty("redirectorThread", IsRequired = false)]
        internal RedirectorThreadConfigurationElement Redirector
        {
            get { return (RedirectorThreadConfigurationElement) base["redirectorThread"]; }
        }

        /// <summary>
        /// Required: a file without an emailSenderThread element fails with
        /// ConfigurationErrorsException when the section is first read through Config.
        /// </summary>
        [ConfigurationProperty("emailSenderThread", IsRequired = true)]
        internal EmailSenderThreadConfigurationElement EmailSender
        {
            get { return (EmailSenderThreadConfigurationElement) base["emailSenderThread"]; }
        }

        [ConfigurationProperty("reminderMessageCreator", IsRequired = true)]
        internal ReminderMessageCreatorThreadConfigurationElement ReminderEmailSender
        {
            get { return (ReminderMessageCreatorThreadConfigurationElement) base["reminderMessageCreator"]; }
        }

        [ConfigurationProperty("workflowLateStatusModifierThread", IsRequired = true)]
        internal WorkflowLateStatusModifierConfigurationElement WorkflowLateStatusModifier
        {
            get { return (WorkflowLateStatusModifierConfigurationElement) base["workflowLateStatusModifierThread"]; }
        }
        
        [ConfigurationProperty("dbListenerThread", IsRequired = true)]
        internal DBListenerThreadConfigurationElement DBListener
        {
            get { return (DBListenerThreadConfigurationElement) base["dbListenerThread"]; }
        }

        [ConfigurationProperty("fileListenerThread", IsRequired = true)]
        internal FileListenerThreadConfigurationElement FileListener
        {
            get { return (FileListenerThreadConfigurationElement) base["fileListenerThread"]; }
        }

        [ConfigurationProperty("statisticsCalculatorThread", IsRequired = true)]
        internal StatisticsCalculatorThreadConfigurationElement StatisticsCalculator
        {
            get { return (StatisticsCalculatorThreadConfigurationElement) base["statisticsCalculatorThread"]; }
        }

        [ConfigurationProperty("subscriberThread", IsRequired = true)]
        internal SubscriberThreadConfigurationElement Subscriber
        {
            get { return (SubscriberThreadConfigurationElement) base["subscriberThread"]; }
        }

        [ConfigurationProperty("expiredTemporaryAttachmentsCleanerThread", IsRequired = true)]
        internal ExpiredTemporaryAttachmentsCleanerConfigurationElement ExpiredTemporaryAttachmentsCleaner
        {
            get { return (ExpiredTemporaryAttachmentsCleanerConfigurationElement) base["expiredTemporaryAttachmentsCleanerThread"]; }
        }

        [ConfigurationProperty("closedInstancesSeparator", IsRequired = false)]
        internal ClosedInstancesSeparatorThreadConfigurationElement ClosedInstancesSeparator
        {
            get { return (ClosedInstancesSeparatorThreadConfigurationElement) base["closedInstancesSeparator"]; }
        }

        [ConfigurationProperty("closedRecipientBreadCrumbsCleanerThread", IsRequired = false)]
        internal ClosedRecipientBreadCrumbsCleanerConfigurationElement ClosedRecipientBreadCrumbsCleaner
        {
            get { return (ClosedRecipientBreadCrumbsCleanerConfigurationElement) base["closedRecipientBreadCrumbsCleanerThread"]; }
        }

        [ConfigurationProperty("stuckSubWorkflowActivityExecutorThread", IsRequired = true)]
        internal StuckSubWorkflowActivityExecutorConfigurationElement StuckSubWorkflowActivityExecutor
        {
            get { return (StuckSubWorkflowActivityExecutorConfigurationElement) base["stuckSubWorkflowActivityExecutorThread"]; }
        }

        /// <summary>
        /// An attribute on the section tag itself; when it is omitted the getter returns 5, and
        /// IntegerValidator rejects any negative value at load time, so 0 is the smallest accepted
        /// value.
        /// </summary>
        [ConfigurationProperty("delay", IsRequired = false, DefaultValue = 5)]
        [IntegerValidator(MinValue = 0)]
        [DefaultSettingValue("5")]
        public int Delay
        {
            get { return (int)base["delay"]; }
            set { base["delay"] = value; }
        }
        #endregion
    }
}
