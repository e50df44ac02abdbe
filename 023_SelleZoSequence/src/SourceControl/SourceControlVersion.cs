using System;

namespace SelleZo.Sequence.SourceControl
{
    /// <summary>
    /// One checked-in version of a workflow element: its number, label, description, when and by whom.
    /// </summary>
    [Serializable]
    public class SourceControlVersion
    {
        public int VersionId { get; set; }

        public string LabelName { get; set; }

        public string Description { get; set; }

        public DateTime CheckInDate { get; set; }

        public string UserDisplayName { get; set; }
    }
}
