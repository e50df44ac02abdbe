/*
 * Holds the display options of a formatter for circular charts. These cover label and value
 * visibility, text before or after values, percentage display for values and tooltips, legend
 * position and colors. No option is a field: each property reads and writes one string key through
 * the inherited Get and Set, and the second argument of Get is that key's default. The attributes
 * tie the type to a web designer and to runtime and design-time bindings.
 */
using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    [System.ComponentModel.Designer("SelleZo.Sequence.DataStreams.Design.Web.Visuals.CircularVisualFormatterDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebDesigner))]
    [ComponentController(typeof(CircularVisualFormatterBinding), typeof(IVisualFormatterBinding))]
    [ComponentController("SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeCircularVisualFormatterBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeVisualFormatterBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public sealed class CircularVisualFormatter : VisualFormatter
    {
        /// <summary>
        /// The getter and setter of each property share one key string, so renaming it means
        /// changing both, or the getter stops reading what the setter wrote.
        /// </summary>
        public bool ShowLabels
        {
            get { return Get("ShowLabels", true); }
            set { Set("ShowLabels", value); }
        }

        public bool ShowValues
        {
            get { return Get("ShowValues", true); }
            set { Set("ShowValues", value); }
        }

        /// <summary>
        /// The flag and its text are separate keys. AddValuePrefix keeps its "$" default whether
        /// UseAddValuePrefix is true or false, and the suffix pair works the same way.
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

        public bool AddValueByPercentage
        {
            get { return Get("AddValueByPercentage", false); }
            set { Set("AddValueByPercentage", value); }
        }

        public bool AddTooltipsByPercentage
        {
            get { return Get("AddTooltipsByPercentage", false); }
            set { Set("AddTooltipsByPercentage", value); }
        }

        public string LegendPosition
        {
            get { return Get("LegendPosition", "bottom"); }
            set { Set("LegendPosition", value); }
        }

        public string ColorPalette
        {
            // The default palette is one string holding seven comma-separated hex color codes, so
            // it is read and set as a whole rather than as a list.
            get { return Get("ColorPalette", "#336dca, #5bc4e2, #9260a5, #70b55a, #2f9cbb, #d5534e, #7c4193"); }
            set { Set("ColorPalette", value); }
        }
    }
}
