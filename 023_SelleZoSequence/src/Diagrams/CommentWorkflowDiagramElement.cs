/*
 * A free-text note placed on a workflow diagram; its Text is stored under the key Text through the
 * base element's Get and Set, and its Type is always Comment.
 */
namespace SelleZo.Sequence.Diagrams
{
    using System;

    /// <summary>
    /// A note on a diagram.
    /// </summary>
    [Serializable]
    public sealed class CommentWorkflowDiagramElement : WorkflowDiagramElement
    {
        public override WorkflowDiagramElementType Type
        {
            get { return WorkflowDiagramElementType.Comment; }
        }

        public string Text
        {
            get { return this.Get<string>("Text"); }
            set { this.Set<string>("Text", value); }
        }
    }
}
