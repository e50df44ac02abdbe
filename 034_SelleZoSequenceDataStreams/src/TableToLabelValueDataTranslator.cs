/*
 * Declares the translator that Pie2DChartVisual names. It holds two settings, the property names
 * used for the label and for the value. Both are stored under string keys through the inherited
 * Get and Set, and the attributes link the type to a web designer and to translator bindings.
 */
using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.DataStreams.ComponentModel;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    [System.ComponentModel.Designer("SelleZo.Sequence.DataStreams.Design.Web.Visuals.TableToLabelValueDataTranslatorDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebDesigner))]
    [ComponentController(typeof(TableToLabelValueDataTranslatorBinding),
        typeof(ITranslatorBinding))]
    [ComponentController("SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeTableToLabelValueDataTranslatorBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
        "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeTranslatorBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public sealed class TableToLabelValueDataTranslator : VisualTranslator
    {
        /// <summary>
        /// Unlike the formatter options, these call Get with no default argument, so an unset name
        /// yields whatever Get returns for a missing key.
        /// </summary>
        public string LabelProperty
        {
            get { return Get<string>("LabelProperty"); }
            set { Set("LabelProperty", value); }
        }

        public string ValueProperty
        {
            get { return Get<string>("ValueProperty"); }
            set { Set("ValueProperty", value); }
        }
    }
}
