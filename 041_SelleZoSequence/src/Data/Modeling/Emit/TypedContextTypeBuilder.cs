using System;

namespace SelleZo.Sequence.Data.Modeling.Emit
{
    /// <summary>
    /// Keeps the context type alongside the base builder state.
    /// </summary>
    internal abstract class TypedContextTypeBuilder : ContextTypeBuilder
    {
        private Type contextType;

        internal TypedContextTypeBuilder(EntityModelBuilder model, IEntityModelWorkspace workspace, Type contextType)
            : base(model, workspace)
        {
            this.contextType = contextType;
        }
    }
}
