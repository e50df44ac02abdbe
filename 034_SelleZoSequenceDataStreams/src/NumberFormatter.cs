/*
 * Holds the options of a formatter for a single number: prefix and suffix text around the value,
 * and the font weight. Each property uses one string key through the inherited Get and Set, with
 * the second argument of Get as the default. The attributes tie the type to its designer and to
 * its bindings.
 */
using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    [System.ComponentModel.Designer("SelleZo.Sequence.DataStreams.Design.Web.Visuals.NumberVisualFormatterDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebDesigner))]
    [ComponentController(typeof(NumberVisualFormatterBinding),
        typeof(IVisualFormatterBinding))]
    [ComponentController("SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeNumberVisualFormatterBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
        "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeVisualFormatterBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public sealed class NumberFormatter : VisualFormatter
    {
        /// <summary>
        /// The Use flags default to false, while the texts keep their own defaults of "$" and
        /// "/day" separately from the flags.
        /// </summary>
        public bool UseAddValuePrefix
        {
            get { return Get("UseAddValuePrefix", false); }
            set { Set("UseAddValuePrefix", value); }
        }

        public string AddValuePrefix
        {
            get { return Get("AddValuePrefix", "$"); }
            set { Set("AddValuePrefix", value); }
        }

        public bool UseAddValueSuffix
        {
            get { return Get("UseAddValueSuffix", false); }
            set { Set("UseAddValueSuffix", value); }
        }

        public string AddValueSuffix
        {
            get { return Get("AddValueSuffix", "/day"); }
            set { Set("AddValueSuffix", value); }
        }

        /// <summary>
        /// The font weight is a plain string defaulting to "bold", and nothing here checks its
        /// value.
        /// </summary>
        public string FontWeight
        {
            get { return Get("FontWeight", "bold"); }
            set { Set("FontWeight", value); }
        }
    }
}
