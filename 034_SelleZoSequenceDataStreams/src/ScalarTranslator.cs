/*
 * Declares a serializable visual translator registered with a web designer, a runtime binding type
 * and a design-time binding named by string. Its one setting is a string kept in the base class's
 * property store.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.ComponentModel;
using System;

namespace SelleZo.Sequence.DataStreams
{
    using Contracts;
    using Runtime;

    [Serializable]
    [System.ComponentModel.Designer("SelleZo.Sequence.DataStreams.Design.Web.Visuals.ScalarTranslatorDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(global::SelleZo.Sequence.ComponentModel.IWebDesigner))]
    [ComponentController(typeof(global::SelleZo.Sequence.DataStreams.Runtime.ScalarTranslatorBinding), typeof(ITranslatorBinding))]
    [ComponentController("SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeScalarTranslatorBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeTranslatorBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public sealed class ScalarTranslator : VisualTranslator
    {
        /// <summary>
        /// The getter and setter both use the key "ValueProperty" in the base store; changing the
        /// key in only one accessor would stop values set here from being read back.
        /// </summary>
        public string ValueProperty
        {
            get
            {
                return Get<String>("ValueProperty");
            }
            set
            {
                Set<String>("ValueProperty", value);
            }
        }
    }
}
