/*
 * Maps the attributes of one XML configuration element onto typed properties that describe how an
 * AD synchronization thread runs: which implementation to load, its timing, paging and daily time
 * window, and switches for deletion detection, conflict handling and failure. Each property reads
 * and writes the element's value store under the same name as its ConfigurationProperty attribute.
 * The configuration system applies the attached validators and converters when the section loads,
 * so a bad value fails at load time rather than when a caller reads it.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using SelleZo.Sequence.WindowsServices.ADSS.BuiltinThreads;

namespace SelleZo.Sequence.WindowsServices.ADSS.Configuration
{
    internal class ADSynchronizationThreadConfigurationElement : ConfigurationElement
    {
        /// <summary>
        /// TypeNameConverter turns the attribute text into a Type, which must be assignable to
        /// IADSynchronizator; as the key, it identifies the element.
        /// </summary>
        [ConfigurationProperty("type", IsRequired = true, IsKey = true)]
        [SubclassTypeValidator(typeof(IADSynchronizator))]
        [TypeConverter(typeof(TypeNameConverter))]
        public Type Type
        {
            get
            {
                return ((Type)(base["type"]));
            }
            set
            {
                base["type"] = value;
            }
        }

        /// <summary>
        /// Required, so the attribute must appear in the file; the validator rejects negative
        /// values but allows 0, and the default of 10 must also pass it.
        /// </summary>
        [ConfigurationProperty("interval", IsRequired = true, DefaultValue = 10)]
        [IntegerValidator(MinValue = 0)]
        public int Interval
        {
            get
            {
                return ((int)(base["interval"]));
            }
            set
            {
                base["interval"] = value;
            }
        }

        [ConfigurationProperty("domain", IsRequired = true)]
        public string Domain
        {
            get
            {
                return ((string)(base["domain"]));
            }
            set
            {
                base["domain"] = value;
            }
        }

        /// <summary>
        /// Optional and marked Obsolete, so any code that still reads or sets it compiles with a
        /// warning.
        /// </summary>
        [ConfigurationProperty("computerNameAD", IsRequired = false)]
        [Obsolete]
        public string ComputerNameAD
        {
            get
            {
                return ((string)(base["computerNameAD"]));
            }
            set
            {
                base["computerNameAD"] = value;
            }
        }

        /// <summary>
        /// Accepts 0 and any positive value; 100 is the starting value before the file is applied.
        /// </summary>
        [ConfigurationProperty("pageSize", IsRequired = true, DefaultValue = 100)]
        [IntegerValidator(MinValue = 0)]
        public int PageSize
        {
            get
            {
                return ((int)(base["pageSize"]));
            }
            set
            {
                base["pageSize"] = value;
            }
        }

        /// <summary>
        /// Unlike the other integer settings, -1 passes validation, so values from -1 upward are
        /// accepted; 60 is the starting value.
        /// </summary>
        [ConfigurationProperty("serverPageTimeLimit", IsRequired = true, DefaultValue = 60)]
        [IntegerValidator(MinValue = -1)]
        public int ServerPageTimeLimit
        {
            get
            {
                return ((int)(base["serverPageTimeLimit"]));
            }
            set
            {
                base["serverPageTimeLimit"] = value;
            }
        }

        /// <summary>
        /// The attribute text must name a member of UniqueKeyProperty; domainUserName is the
        /// starting value.
        /// </summary>
        [ConfigurationProperty("adUniqueKey", IsRequired = true, DefaultValue = UniqueKeyProperty.domainUserName)]
        public UniqueKeyProperty ADUniqueKey
        {
            get
            {
                return ((UniqueKeyProperty)(base["adUniqueKey"]));
            }
            set
            {
                base["adUniqueKey"] = value;
            }
        }

        /// <summary>
        /// Accepts an empty string or a two-digit 24-hour time: "08:30" and "23:59" match, while
        /// "8:30" and "24:00" do not. The empty alternative is needed because a string property
        /// with no DefaultValue starts out empty, and the validator checks that starting value too.
        /// </summary>
        [ConfigurationProperty("startSynchLoopsAt", IsRequired = true)]
        [RegexStringValidator(@"(^$)|(^([0-1][0-9]|[2][0-3]):([0-5][0-9])$)")]
        public string StartSynchLoopsAt
        {
            get
            {
                return ((string)(base["startSynchLoopsAt"]));
            }
            set
            {
                base["startSynchLoopsAt"] = value;
            }
        }

        /// <summary>
        /// Uses the same format rule as StartSynchLoopsAt, and the two values are stored
        /// independently, with nothing here checking one against the other.
        /// </summary>
        [ConfigurationProperty("stopSynchLoopsAt", IsRequired = true)]
        [RegexStringValidator(@"(^$)|(^([0-1][0-9]|[2][0-3]):([0-5][0-9])$)")]
        public string StopSynchLoopsAt
        {
            get
            {
                return ((string)(base["stopSynchLoopsAt"]));
            }
            set
            {
                base["stopSynchLoopsAt"] = value;
            }
        }

        /// <summary>
        /// BooleanConverter parses the attribute text, so "true" and "False" both work; an omitted
        /// attribute gives false.
        /// </summary>
        [ConfigurationProperty("useTombstonesToDetectDeletedObjects", IsRequired = false, DefaultValue = false)]
        [TypeConverter(typeof(System.ComponentModel.BooleanConverter))]
        public bool UseTombstonesToDetectDeletedObjects
        {
            get
            {
                return ((bool)(base["useTombstonesToDetectDeletedObjects"]));
            }
            set
            {
                base["useTombstonesToDetectDeletedObjects"] = value;
            }
        }

        [ConfigurationProperty("useBulkSynchronization", IsRequired = false, DefaultValue = false)]
        [TypeConverter(typeof(System.ComponentModel.BooleanConverter))]
        public bool UseBulkSynchronization
        {
            get
            {
                return ((bool)(base["useBulkSynchronization"]));
            }
            set
            {
                base["useBulkSynchronization"] = value;
            }
        }

        /// <summary>
        /// This is the only flag whose default is true, so omitting the attribute leaves it
        /// enabled.
        /// </summary>
        [ConfigurationProperty("ignoreConflictingDataFromAD", IsRequired = false, DefaultValue = true)]
        [TypeConverter(typeof(System.ComponentModel.BooleanConverter))]
        public bool IgnoreConflictingDataFromAD
        {
            get
            {
                return ((bool)(base["ignoreConflictingDataFromAD"]));
            }
            set
            {
                base["ignoreConflictingDataFromAD"] = value;
            }
        }

        /// <summary>
        /// Must be at least 1, so 0 fails at load; an omitted attribute gives 5.
        /// </summary>
        [ConfigurationProperty("storeConflictsForThisNumberOfCycles", IsRequired = false, DefaultValue = 5)]
        [IntegerValidator(MinValue = 1)]
        public int StoreConflictsForThisNumberOfCycles
        {
            get
            {
                return ((int)(base["storeConflictsForThisNumberOfCycles"]));
            }
            set
            {
                base["storeConflictsForThisNumberOfCycles"] = value;
            }
        }

        /// <summary>
        /// Optional; false when omitted.
        /// </summary>
        [ConfigurationProperty("stopServiceAfterFailure", IsRequired = false, DefaultValue = false)]
        [TypeConverter(typeof(System.ComponentModel.BooleanConverter))]
        public bool StopServiceAfterFailure
        {
            get
            {
                return ((bool)(base["stopServiceAfterFailure"]));
            }
            set
            {
                base["stopServiceAfterFailure"] = value;
            }
        }
    }
}
