/*
 * Distinguishes a workflow's primary diagram from container diagrams; byte-backed, with Primary as
 * 0 and so the default.
 */
using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Services;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence
{
    [Serializable]
    public enum WorkflowDiagramType : byte
    {
        Primary,
        Container
    }
}
