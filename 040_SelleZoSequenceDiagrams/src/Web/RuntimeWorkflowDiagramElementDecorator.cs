/*
 * Carries one diagram element's runtime state to the client as JSON: the fixed name "Runtime", an
 * activity instance id and a status, written by its own ICustomJsonTextWriter methods.
 */
namespace SelleZo.Sequence.Diagrams.Web
{
    using SelleZo.Sequence.Web.Json;

    public sealed class RuntimeWorkflowDiagramElementDecorator : IWorkflowDiagramElementDecorator, ICustomJsonTextWriter
    {
        private static readonly JsonTypeInfo typeInfo;

        static RuntimeWorkflowDiagramElementDecorator()
        {
            // The schema lists the members in the same order Write emits them; keep both in step
            // when adding a member.
            typeInfo = new JsonTypeInfo()
            {
                TypeKind = JsonTypeKind.Array,
                Type = typeof(RuntimeWorkflowDiagramElementDecorator),
                Members =
                {
                    "Name",
                    "ActivityInstanceId",
                    "Status"
                }
            };
        }

        public string Name
        {
            get
            {
                return "Runtime";
            }
        }

        /// <summary>
        /// Left at 0 for container elements, where no single instance applies.
        /// </summary>
        public long ActivityInstanceId
        {
            get;
            set;
        }

        public RuntimeWorkflowDiagramElementStatus Status
        {
            get;
            set;
        }

        void ICustomJsonTextWriter.Write(JsonTextWriter writer)
        {
            writer.WriteProperty("Name", Name);
            writer.WriteProperty("ActivityInstanceId", ActivityInstanceId);
            // Written as its integer value, the number the client script's switch compares.
            writer.WriteProperty("Status", (int)Status);
        }

        JsonTypeInfo ICustomJsonTextWriter.GetSchema()
        {
            return typeInfo;
        }
    }
}
