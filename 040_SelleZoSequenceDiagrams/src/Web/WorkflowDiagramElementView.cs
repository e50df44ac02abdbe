/*
 * Serializable view of one diagram element that the view factory fills in and decorators adjust,
 * written to JSON through its own ICustomJsonTextWriter implementation.
 */
namespace SelleZo.Sequence.Diagrams.Web
{
    using System.Collections.Generic;
    using SelleZo.Sequence.Web.Json;

    public sealed class WorkflowDiagramElementView : ICustomJsonTextWriter
    {
        private static readonly JsonTypeInfo typeInfo;

        static WorkflowDiagramElementView()
        {
            // The schema member order matches the order in which Write emits properties. Order
            // appears in neither, so it never reaches the client.
            typeInfo = new JsonTypeInfo()
            {
                TypeKind = JsonTypeKind.Array,
                Type = typeof(WorkflowDiagramElementView),
                Members = 
                {
                    "Id", 
                    "TypeId",
                    "PointX",
                    "PointY",
                    "Width",
                    "Height",
                    "Title",
                    "Description",
                    "ShowDescription",
                    "Style",
                    "Overlay",
                    "TypeKind",
                    "Decorators"
                }
            };
        }

        /// <summary>
        /// Stays null until Decorators is first read.
        /// </summary>
        private List<IWorkflowDiagramElementDecorator> decorators;

        /// <summary>
        /// The activity id for activity views and the element id for all other views, so that link
        /// endpoints resolved by the factory match it.
        /// </summary>
        public string Id
        {
            get;
            internal set;
        }

        public string TypeId
        {
            get;
            internal set;
        }

        public int PointX
        {
            get;
            set;
        }

        public int PointY
        {
            get;
            set;
        }

        public int Width
        {
            get;
            set;
        }

        public int Height
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public bool ShowDescription
        {
            get;
            set;
        }

        /// <summary>
        /// Semicolon-separated style string that starts with the element's style name and fill
        /// settings; decorators may append further entries, such as "dashed=1".
        /// </summary>
        public string Style
        {
            get;
            set;
        }

        public string Overlay
        {
            get;
            set;
        }

        public int TypeKind
        {
            get;
            set;
        }

        public IList<IWorkflowDiagramElementDecorator> Decorators
        {
            get
            {
                if(decorators == null)
                {
                    decorators = new List<IWorkflowDiagramElementDecorator>();
                }

                return decorators;
            }
        }

        /// <summary>
        /// Drawing layer set by the factory: 1 for swimlanes, 5 for activities and containers, 10
        /// for comments and labels.
        /// </summary>
        internal int Order
        {
            get;
            set;
        }

        void ICustomJsonTextWriter.Write(JsonTextWriter writer)
        {
            writer.WriteProperty("Id", Id);
            writer.WriteProperty("TypeId", TypeId);
            writer.WriteProperty("PointX", PointX);
            writer.WriteProperty("PointY", PointY);
            writer.WriteProperty("Width", Width);
            writer.WriteProperty("Height", Height);
            writer.WriteProperty("Title", Title);
            writer.WriteProperty("Description", Description);
            writer.WriteProperty("ShowDescription", ShowDescription);
            writer.WriteProperty("Style", Style);
            writer.WriteProperty("Overlay", Overlay);
            writer.WriteProperty("TypeKind", TypeKind);
            // Writes the backing field rather than the property, so a view whose Decorators was
            // never read passes null instead of an empty list.
            writer.WriteProperty("Decorators", decorators);
        }

        JsonTypeInfo ICustomJsonTextWriter.GetSchema()
        {
            return typeInfo;
        }
    }
}
