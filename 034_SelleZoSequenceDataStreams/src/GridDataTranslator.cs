/*
 * Declares a serializable visual translator for grid output. Its attributes tie it to a web
 * designer and to two binding types: a runtime binding referenced by type, and a design-time
 * binding named by an assembly-qualified string. Its only behaviour of its own is refusing
 * drill-down.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.ComponentModel;
using System;

namespace SelleZo.Sequence.DataStreams
{
    using Contracts;
    using Runtime;

    [Serializable]
    [System.ComponentModel.Designer("SelleZo.Sequence.DataStreams.Design.Web.Visuals.GridDataTranslatorDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(global::SelleZo.Sequence.ComponentModel.IWebDesigner))]
    [ComponentController(typeof(global::SelleZo.Sequence.DataStreams.Runtime.GridDataTranslatorBinding), typeof(ITranslatorBinding))]
    [ComponentController("SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeGridDataTranslatorBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeTranslatorBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public sealed class GridDataTranslator : VisualTranslator
    {
        /// <summary>
        /// Fixed at false for every instance, overriding whatever the VisualTranslator base
        /// reports.
        /// </summary>
        public override Boolean SupportsDrillDown
        {
            get
            {
                return false;
            }
        }
    }
}
