/*
 * Holds the assembly-qualified designer type name that StartWorkflowCommand's Designer attribute
 * resolves by string rather than by type reference.
 */
namespace SelleZo.Sequence.Jobs.BuiltInCommands.ComponentModel
{
    internal static class DesignerConstants
    {
        internal const string StartWorkflowJobDesigner = "SelleZo.Sequence.Jobs.BuiltInCommands.Design.Web.StartWorkflowCommandWebDesigner, SelleZo.Sequence.Jobs.BuiltInCommands.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
    }
}
