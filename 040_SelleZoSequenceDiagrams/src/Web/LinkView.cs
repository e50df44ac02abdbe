/*
 * A link between two diagram elements, as sent to the browser as JSON. It writes its own
 * properties through ICustomJsonTextWriter, and its schema lists the same six members in the same
 * order as Write emits them.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;

using SelleZo.Sequence.Web.Json;

namespace SelleZo.Sequence.Diagrams.Web
{
    public sealed class LinkView : ICustomJsonTextWriter
    {
        /// <summary>
        /// Shared by all instances. If a property is added to Write, it must also be added here to
        /// keep the schema and the output in step.
        /// </summary>
        private static readonly JsonTypeInfo typeInfo = new JsonTypeInfo
        {
            TypeKind = JsonTypeKind.Object,
            Type = typeof(LinkView),
            Members =
            {
                "Id",
                "Style",
                "Type",
                "SourceId",
                "TargetId",
                "Decorators",
            },
        };

        public LinkView() { }

        public string Id { get; set; }
        public string Style { get; set; }
        /// <summary>
        /// A number rather than a name, so the client receives the raw value.
        /// </summary>
        public int Type { get; set; }
        public string SourceId { get; set; }
        public string TargetId { get; set; }

        private List<IWorkflowDiagramElementDecorator> decorators;
        /// <summary>
        /// Created on first read, so an untouched link has no list allocated.
        /// </summary>
        public IList<IWorkflowDiagramElementDecorator> Decorators
        {
            get
            {
                if (decorators == null)
                {
                    decorators = new List<IWorkflowDiagramElementDecorator>();
                }

                return decorators;
            }
        }

        void ICustomJsonTextWriter.Write(JsonTextWriter writer)
        {
            writer.WriteProperty("Id", Id);
            writer.WriteProperty("Style", Style);
            writer.WriteProperty("Type", Type);
            writer.WriteProperty("SourceId", SourceId);
            writer.WriteProperty("TargetId", TargetId);
            // Writes the backing field, not Decorators, so a link whose Decorators was never read
            // writes null instead of an empty list.
            writer.WriteProperty("Decorators", decorators);
        }

        JsonTypeInfo ICustomJsonTextWriter.GetSchema()
        {
            return typeInfo;
        }
    }
}
