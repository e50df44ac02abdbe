using System;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// Errors of the definition and design services.
    /// </summary>
    internal static partial class ThrowUtil
    {
        internal static Exception SolutionDoesNotExist(params object[] args)
        {
            return new ArgumentException(Fill(Rs.ExSolutionDoesNotExist, args));
        }

        internal static Exception WorkflowVariableDoesNotExist(params object[] args)
        {
            return new ArgumentException(Fill(Rs.ExWorkflowVariableDoesNotExist, args));
        }

        internal static Exception WorkflowSpaceDoesNotExist(params object[] args)
        {
            return new ArgumentException(Fill(Rs.ExWorkflowSpaceDoesNotExist, args));
        }

        internal static Exception CannotCreateEditContextForNotPersistedWorkflowElement(params object[] args)
        {
            return new InvalidOperationException(Fill("The element '{name}' is not stored yet: add it instead of editing it.", args));
        }

        internal static Exception WorkflowElementAlreadyExists(params object[] args)
        {
            return new InvalidOperationException(Fill("The element '{name}' is already stored.", args));
        }
    }
}
