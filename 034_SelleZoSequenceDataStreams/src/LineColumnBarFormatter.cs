/*
 * Holds the options of a formatter for line, column and bar charts. These are category and value
 * display (each a flag plus its own text), prefix and suffix text, grid lines and colors. Every
 * property maps to a string key through the inherited Get and Set, with the second argument of Get
 * as the default. The attributes link the type to its designer and to its bindings.
 */
using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    [System.ComponentModel.Designer("SelleZo.Sequence.DataStreams.Design.Web.Visuals.LineColumnBarVisualFormatterDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebDesigner))]
    [ComponentController(typeof(LineColumnBarFormatterBinding),
        typeof(IVisualFormatterBinding))]
    [ComponentController("SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeLineColumnBarFormatterBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
        "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeVisualFormatterBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public sealed class LineColumnBarFormatter : VisualFormatter
    {
        /// <summary>
        /// Here ShowCategory and ShowValue are bool flags, and their text sits in ShowCategoryText
        /// and ShowValueText. Both flags default to false and both texts to an empty string.
        /// </summary>
        public bool ShowCategory
        {
            get { return Get("ShowCategory", false); }
            set { Set("ShowCategory", value); }
        }

        public string ShowCategoryText
        {
            get { return Get("ShowCategoryText", string.Empty); }
            set { Set("ShowCategoryText", value); }
        }

        public bool ShowValue
        {
            get { return Get("ShowValue", false); }
            set { Set("ShowValue", value); }
        }

        public string ShowValueText
        {
            get { return Get("ShowValueText", string.Empty); }
            set { Set("ShowValueText", value); }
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
            // The suffix default here is "/Per day", unlike the "/day" default of the other
            // formatters.
            get { return Get("AddValueSuffix", "/Per day"); }
            set { Set("AddValueSuffix", value); }
        }

        public string GridLines
        {
            get { return Get("AddValueByPercentage", "dashed"); }
            set { Set("AddValueByPercentage", value); }
        }

        public string ColorPalette
        {
            // The default palette is a single hex color code, while the circular and multi-series
            // formatters default to seven.
            get { return Get("ColorPalette", "#4e8aeb"); }
            set { Set("ColorPalette", value); }
        }
    }
}
