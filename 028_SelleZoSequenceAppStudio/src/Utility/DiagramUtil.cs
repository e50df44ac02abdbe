/*
 * Holds fixed GUID-formatted strings, one per diagram element kind named by each constant, so they
 * are written once as compile-time constants.
 */
namespace SelleZo.Sequence.AppStudio.Utility
{
    internal static class DiagramUtil
    {
        internal const string CommentType = "00000000-0000-0000-0000-000000000101";
        internal const string SwimlaneType = "00000000-0000-0000-0000-000000000301";
        internal const string LinkType = "00000000-0000-0000-0000-000000000201";
        internal const string WorkflowType = "00000000-0000-0000-0000-000000000000";
        internal const string LabelType = "00000000-0000-0000-0000-000000000501";
        internal const string DiagramContainerType = "00000000-0000-0000-0000-000000000601";
    }
}
