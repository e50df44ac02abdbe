/*
 * Holds the raw settings for one diagram element template as plain settable properties.
 * DiagramElementTemplateBuilder reads them directly, and Build treats empty strings and zero sizes
 * as "not set".
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Drawing;

namespace SelleZo.Sequence.Diagrams.Templating
{
    internal class DiagramElementTemplateBuilderInfo
    {
        internal Guid Id { get; set; }
        internal string Name { get; set; }
        /// <summary>
        /// Not exposed through DiagramElementTemplateBuilder.
        /// </summary>
        internal Color Color { get; set; }
        internal Type DiagramElementType { get; set; }
        internal string StyleName { get; set; }
        internal string DisplayName { get; set; }
        internal string OverlayName { get; set; }
        internal string DecorationTemplatePath { get; set; }
        internal string ContentTemplatePath { get; set; }
        internal string ToolboxImagePath { get; set; }
        internal string OverlayImagePath { get; set; }
        internal string Category { get; set; }
        internal int Width { get; set; }
        internal int Height { get; set; }
        internal bool Hidden { get; set; }
        /// <summary>
        /// May be null; the builder contexts then start from an empty parameter table.
        /// </summary>
        internal Hashtable Parameters { get; set; }
    }
}
