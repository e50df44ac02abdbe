/*
 * Enums for creating statistic definitions and choosing a history interval; the byte-backed
 * interval starts at 1, so its default value 0 matches no member.
 */
namespace SelleZo.Sequence.Design.Web.UI.Statistics
{
    public enum WorkflowStatisticCreationMethod
    {
        CreateNew,
        DuplicateExisting
    }

    public enum HistoryInterval : byte
    {
        Daily = 1,
        Monthly = 2,
        Yearly = 3
    }
}
