/*
 * Turns a diagram element template description into usable pieces: a decoration string, a toolbox
 * bitmap and a built workflow diagram element. DiagramElementTemplateBuilder wraps a
 * DiagramElementTemplateBuilderInfo and mostly passes its values through. For decoration and
 * content it hands itself to a template processor through one of two context classes, which give
 * the templates a case-insensitive copy of the builder's parameters. The content context also
 * carries the workflow and diagram, which it needs to work out a name for the new element. Build
 * then reads the processed XML back into an element and applies the builder's style, overlay and
 * size overrides.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;

using SelleZo.Sequence.Security;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Diagrams.Templating
{
    internal class DiagramElementTemplateBuilder
    {
        /// <summary>
        /// Holds every configured value; the builder keeps no state of its own.
        /// </summary>
        private readonly DiagramElementTemplateBuilderInfo rawBuilder;

        internal DiagramElementTemplateBuilder(DiagramElementTemplateBuilderInfo rawBuilder)
        {
            this.rawBuilder = rawBuilder;
        }

        internal Guid Id
        {
            get { return rawBuilder.Id; }
        }

        internal string Name
        {
            get { return rawBuilder.Name; }
        }

        internal string DisplayName
        {
            get { return rawBuilder.DisplayName; }
        }

        internal string DecorationTemplatePath
        {
            get { return rawBuilder.DecorationTemplatePath; }
        }

        internal Type DiagramElementType
        {
            get { return rawBuilder.DiagramElementType; }
        }

        internal string ContentTemplatePath
        {
            get { return rawBuilder.ContentTemplatePath; }
        }

        internal string Category
        {
            get { return rawBuilder.Category; }
        }

        internal string StyleName
        {
            get { return rawBuilder.StyleName; }
        }

        internal string OverlayName
        {
            get { return rawBuilder.OverlayName; }
        }

        internal string OverlayImagePath
        {
            get { return rawBuilder.OverlayImagePath; }
        }

        internal string ToolboxImagePath
        {
            get { return rawBuilder.ToolboxImagePath; }
        }

        internal int Width
        {
            get { return rawBuilder.Width; }
        }

        internal int Height
        {
            get { return rawBuilder.Height; }
        }

        internal bool Hidden
        {
            // True when the info says hidden, or when the element type is exactly
            // ActivityWorkflowDiagramElement (a subclass does not match).
            get { return rawBuilder.Hidden || typeof(ActivityWorkflowDiagramElement) == DiagramElementType; }
        }

        internal IDictionary Parameters
        {
            get { return rawBuilder.Parameters; }
        }

        internal string GetDecoration()
        {
            // The decorator context carries only the builder, with no workflow or diagram.
            var processor = new DiagramElementDecoratorTemplateProcessor(new DiagramElementDecoratorTemplateBuilderContext(this));

            return processor.ProcessFileContent(DecorationTemplatePath);
        }

        internal Bitmap GetToolboxImage()
        {
            if (!string.IsNullOrEmpty(ToolboxImagePath))
            {
                // Reading the image file runs inside the scope returned by
                // SecurityManager.RevertToSelf and ends when the using block disposes it.
                using (SecurityManager.RevertToSelf())
                {
                    if (File.Exists(ToolboxImagePath))
                    {
                        // The "as" cast yields null for a non-Bitmap image (such as a metafile),
                        // and that null is returned without the transparency step.
                        var bitmap = Image.FromFile(ToolboxImagePath) as Bitmap;

                        if (bitmap != null)
                        {
                            MakeBackgroundAlphaZero(bitmap);
                        }

                        return bitmap;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The element comes from one of two sources: a public parameterless constructor of
        /// DiagramElementType when there is no content template, or else the processed template XML
        /// deserialized by XmlWorkflowElementSerializer. Either way the builder's overrides are
        /// applied afterwards.
        /// </summary>
        internal WorkflowDiagramElement Build(Workflow workflow, WorkflowDiagram diagram)
        {
            WorkflowDiagramElement element = null;

            var templatePath = ContentTemplatePath;

            if (string.IsNullOrEmpty(templatePath))
            {
                element = (WorkflowDiagramElement)Activator.CreateInstance(DiagramElementType);
            }
            else
            {
                var processor = new DiagramElementTemplateContentProcessor(new DiagramElementTemplateBuilderContext(this, workflow, diagram));

                var elementXml = processor.ProcessFileContent(templatePath);

                // The XML text comes from template processing, so DTDs are refused and external
                // resources are never resolved. Whitespace and comment nodes are skipped before
                // deserialization.
                var settings = new XmlReaderSettings
                {
                    IgnoreWhitespace = true,
                    IgnoreComments = true,
                    ProhibitDtd = true,
                    XmlResolver = null,
                };

                using (var reader = XmlReader.Create(new StringReader(elementXml), settings))
                {
                    // Moves past the XML declaration to the root element, where the serializer
                    // starts reading.
                    reader.MoveToContent();

                    element = (WorkflowDiagramElement)new XmlWorkflowElementSerializer().Deserialize(reader);
                }
            }

            // Each override applies only when it is set: an empty style or overlay name, or a zero
            // size, keeps the element's own value. For example, Width 0 and Height 40 sets only
            // Height.
            if (!string.IsNullOrEmpty(StyleName))
            {
                element.StyleName = StyleName;
            }

            if (!string.IsNullOrEmpty(OverlayName))
            {
                element.OverlayName = OverlayName;
            }

            if (Width != 0)
            {
                element.Width = Width;
            }

            if (Height != 0)
            {
                element.Height = Height;
            }

            return element;
        }

        /// <summary>
        /// Bitmap.MakeTransparent() with no arguments treats the lower-left pixel's colour as the
        /// background and clears it everywhere. That pixel is then rewritten explicitly with alpha
        /// 0 and its original RGB.
        /// </summary>
        private static void MakeBackgroundAlphaZero(Bitmap bitmap)
        {
            //  Get the color of the bottom left pixel,
            //  the last line pixel of the first column
            var background = bitmap.GetPixel(0, bitmap.Height - 1);

            //  Make background color transparent
            bitmap.MakeTransparent();

            //  Set background alpha to zero
            var transparent = Color.FromArgb(0, background);

            bitmap.SetPixel(0, bitmap.Height - 1, transparent);
        }
    }

    /// <summary>
    /// Context handed to content templates during Build. It exposes the builder, the target
    /// workflow and diagram, the parameters and a generated element name.
    /// </summary>
    internal class DiagramElementTemplateBuilderContext
    {
        private readonly DiagramElementTemplateBuilder builder;

        private readonly Workflow workflow;
        private readonly WorkflowDiagram diagram;

        /// <summary>
        /// Created on first use; see Parameters.
        /// </summary>
        private IDictionary parameters;

        private string name;

        internal DiagramElementTemplateBuilderContext(DiagramElementTemplateBuilder builder, Workflow workflow, WorkflowDiagram diagram)
        {
            this.builder = builder;
            this.workflow = workflow;
            this.diagram = diagram;
        }

        internal DiagramElementTemplateBuilder Builder
        {
            get { return builder; }
        }

        internal Workflow Workflow
        {
            get { return workflow; }
        }

        internal WorkflowDiagram Diagram
        {
            get { return diagram; }
        }

        /// <summary>
        /// Copies the builder's parameters once into a Hashtable with ordinal case-insensitive
        /// keys, so "Label" and "label" find the same entry. Templates can change the copy without
        /// touching the builder's table. If the source has keys that differ only in case, the copy
        /// throws ArgumentException for the duplicate key.
        /// </summary>
        internal IDictionary Parameters
        {
            get
            {
                if (parameters == null)
                {
                    if (builder.Parameters == null)
                    {
                        parameters = new Hashtable(StringComparer.OrdinalIgnoreCase);
                    }
                    else
                    {
                        parameters = new Hashtable(builder.Parameters, StringComparer.OrdinalIgnoreCase);
                    }
                }

                return parameters;
            }
        }

        public string Name
        {
            get
            {
                // Computed once and then cached. With no workflow it stays null, and an empty
                // result is recomputed on the next read.
                if (string.IsNullOrEmpty(name) && workflow != null)
                {
                    // Passes the names of the diagram's container elements, with the builder's
                    // Name as the base, to WfUtil.GetNewName.
                    name = WfUtil.GetNewName(
                          diagram.Elements.OfType<ContainerWorkflowDiagramElement>()
                        , e => e.Name
                        , builder.Name);
                }

                return name;
            }
        }
    }

    /// <summary>
    /// Same parameter handling as DiagramElementTemplateBuilderContext, but for decoration
    /// templates, which get no workflow, diagram or name.
    /// </summary>
    internal class DiagramElementDecoratorTemplateBuilderContext
    {
        private readonly DiagramElementTemplateBuilder builder;

        private IDictionary parameters;

        internal DiagramElementDecoratorTemplateBuilderContext(DiagramElementTemplateBuilder builder)
        {
            this.builder = builder;
        }

        internal DiagramElementTemplateBuilder Builder
        {
            get { return builder; }
        }

        internal IDictionary Parameters
        {
            get
            {
                if (parameters == null)
                {
                    if (builder.Parameters == null)
                    {
                        parameters = new Hashtable(StringComparer.OrdinalIgnoreCase);
                    }
                    else
                    {
                        parameters = new Hashtable(builder.Parameters, StringComparer.OrdinalIgnoreCase);
                    }
                }

                return parameters;
            }
        }
    }
}
