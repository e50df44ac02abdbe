/*
 * Declares a translator type with no members of its own, so it carries only what VisualTranslator
 * gives, such as SupportsDrillDown and DrillDownOptions. Its attributes link it to a web designer
 * and to runtime and design-time translator bindings.
 */
using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    [System.ComponentModel.Designer("SelleZo.Sequence.DataStreams.Design.Web.Visuals.RowToLabelValueDataTranslatorDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebDesigner))]
    [ComponentController(typeof(RowToLabelValueDataTranslatorBinding),
        typeof(ITranslatorBinding))]
    [ComponentController("SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeRowToLabelValueDataTranslatorBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
        "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeTranslatorBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public sealed class RowToLabelValueDataTranslator : VisualTranslator
    {
    }
}
