/*
 * Fixed type identifiers in hyphenated GUID text form; the view factory copies the comment,
 * container, label and swimlane ones into each view's TypeId, while activity views get a
 * per-activity type id instead.
 */
namespace SelleZo.Sequence.Diagrams.Web
{
    internal static class Constants
    {
        internal static readonly string WorkflowType = "00000000-0000-0000-0000-000000000000";
        internal static readonly string CommentType = "00000000-0000-0000-0000-000000000101";
        internal static readonly string SwimlaneType = "00000000-0000-0000-0000-000000000301";
        internal static readonly string LabelType = "00000000-0000-0000-0000-000000000501";
        internal static readonly string ContainerType = "00000000-0000-0000-0000-000000000601";
        internal static readonly string LinkType = "00000000-0000-0000-0000-000000000201";
    }
}
