namespace SelleZo.Sequence.AppStudio.DesignerOption
{
    /// <summary>
    /// The designer's display modes, as WorkflowDesignerOptions.DisplayMode stores them (a byte) and the
    /// options wizard's list orders them: the Basic and Advanced presets are 0 and 1, custom settings 2.
    /// The options wizard compares the stored mode with Custom.
    /// </summary>
    public static class DesignerDisplayMode
    {
        public const byte Basic = 0;
        public const byte Advanced = 1;
        public const byte Custom = 2;
    }
}
