namespace SelleZo.Sequence.AppStudio
{
    /// <summary>
    /// The designer's names for a link's redirect mode (SelleZo.Sequence.WorkflowRedirectMode):
    /// a new link's default mode is Continue, LateralSlide or Last, which is All (links start as All, see
    /// Link); a Serial link is drawn dashed, as the runtime portal draws a link whose redirect is Disabled. Kept
    /// here rather than as aliases in the core's enum, whose member names the definitions store and the
    /// property grid lists.
    /// </summary>
    internal static class WorkflowRedirectMode
    {
        internal const SelleZo.Sequence.WorkflowRedirectMode Continue = SelleZo.Sequence.WorkflowRedirectMode.All;
        internal const SelleZo.Sequence.WorkflowRedirectMode LateralSlide = SelleZo.Sequence.WorkflowRedirectMode.All;
        internal const SelleZo.Sequence.WorkflowRedirectMode Last = SelleZo.Sequence.WorkflowRedirectMode.All;
        internal const SelleZo.Sequence.WorkflowRedirectMode Serial = SelleZo.Sequence.WorkflowRedirectMode.Disabled;
    }
}
