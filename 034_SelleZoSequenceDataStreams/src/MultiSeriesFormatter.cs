/*
 * Holds the options of a formatter for charts with several series, such as stacked columns. These
 * are category and value display, prefix and suffix text, grid line style, legend position and a
 * color palette. Each property reads and writes one string key through the inherited Get and Set,
 * with the second argument of Get as the default. The attributes link the type to its designer and
 * to its bindings.
 */
using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    [System.ComponentModel.Designer("SelleZo.Sequence.DataStreams.Design.Web.Visuals.MultiSeriesVisualFormatterDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebDesigner))]
    [ComponentController(typeof(MultiSeriesFormatterBinding),
        typeof(IVisualFormatterBinding))]
    [ComponentController("SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeMultiSeriesFormatterBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
        "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeVisualFormatterBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public sealed class MultiSeriesFormatter : VisualFormatter
    {
        /// <summary>
        /// The naming differs from LineColumnBarFormatter. Here the bool flags are UseShowCategory
        /// and UseShowValue, and the keys "ShowCategory" and "ShowValue" hold strings defaulting to
        /// empty. In LineColumnBarFormatter the same keys hold bools.
        /// </summary>
        public bool UseShowCategory
        {
            get { return Get("UseShowCategory", false); }
            set { Set("UseShowCategory", value); }
        }

        public string ShowCategory
        {
            get { return Get("ShowCategory", string.Empty); }
            set { Set("ShowCategory", value); }
        }

        public bool UseShowValue
        {
            get { return Get("UseShowValue", false); }
            set { Set("UseShowValue", value); }
        }

        public string ShowValue
        {
            get { return Get("ShowValue", string.Empty); }
            set { Set("ShowValue", value); }
        }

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
        /// Grid lines and legend position are plain strings defaulting to "dashed" and "bottom",
        /// and nothing here limits them to a set of choices.
        /// </summary>
        public string GridLines
        {
            get { return Get("GridLines", "dashed"); }
            set { Set("GridLines", value); }
        }

        public string LegendPosition
        {
            get { return Get("LegendPosition", "bottom"); }
            set { Set("LegendPosition", value); }
        }

        /// <summary>
        /// The default palette is the same seven comma-separated hex codes as in
        /// CircularVisualFormatter, held as one string.
        /// </summary>
        public string ColorPalette
        {
            get { return Get("ColorPalette", "#336dca, #5bc4e2, #9260a5, #70b55a, #2f9cbb, #d5534e, #7c4193"); }
            set { Set("ColorPalette", value); }
        }
    }
}
