/*
 * Assembly-qualified type names passed as strings to DesignerAttribute, so commands and job
 * definitions can name their web designer and designer base interfaces without a compile-time
 * reference to those assemblies. Each string must match the target type's full identity exactly,
 * or resolving the type by name fails.
 */
namespace SelleZo.Sequence.Jobs.ComponentModel
{
    internal static class Cm
    {
        internal const string WebDesigner = "SelleZo.Sequence.ComponentModel.IWebDesigner, SelleZo.Sequence, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string WebRootDesigner = "SelleZo.Sequence.ComponentModel.IWebRootDesigner, SelleZo.Sequence, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string JobDefinitionDesigner = "SelleZo.Sequence.Jobs.Design.Web.JobDefinitionDesigner, SelleZo.Sequence.Jobs.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string CommandWebDesigner = "SelleZo.Sequence.Jobs.Design.Web.CommandWebDesigner, SelleZo.Sequence.Jobs.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
    }
}
