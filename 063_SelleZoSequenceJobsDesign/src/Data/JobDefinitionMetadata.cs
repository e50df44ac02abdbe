/*
 * Flat, serializable record of one job definition as it is passed to and from the data provider:
 * plain fields, plus settings, command and trigger each held as an XML string.
 */
using System;

namespace SelleZo.Sequence.Jobs.Design.Data
{
    [Serializable]
    internal sealed class JobDefinitionMetadata
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string HostGroupName { get; set; }
        public string HostName { get; set; }

        public string Description { get; set; }

        public string SettingsXml { get; set; }

        public string CommandXml { get; set; }

        public string TriggerXml { get; set; }

        public DateTime UpdatedAt { get; set; }
    }
}
