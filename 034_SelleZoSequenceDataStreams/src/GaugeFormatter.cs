using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    [System.ComponentModel.Designer("SelleZo.Sequence.DataStreams.Design.Web.Visuals.GaugeVisualFormatterDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebDesigner))]
    [ComponentController(typeof(GaugeVisualFormatterBinding),
        typeof(IVisualFormatterBinding))]
    [ComponentController("SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeGaugeVisualFormatterBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
        "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeVisualFormatterBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public sealed class GaugeFormatter : VisualFormatter
    {
        /// <summary>
        /// UseAddValuePrefix and AddValuePrefix are stored apart, so the "$" default stays in place
        /// while the flag is false. The suffix pair, with "/day", works the same way.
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
        /// Both visibility flags default to true, while the prefix and suffix flags default to
        /// false.
        /// </summary>
        public bool ShowValue
        {
            get { return Get("ShowValue", true); }
            set { Set("ShowValue", value); }
        }

        public bool ShowTickValues
        {
            get { return Get("ShowTickValues", true); }
            set { Set("ShowTickValues", value); }
        }
    }
}
