/*
 * Supplies a workflow element serializer whose internal serializer maps four workflow diagram
 * element types to other element types while reading. The public class only installs the internal
 * one. The internal class asks its base to resolve a type name, then substitutes the mapped type
 * when the result is one of the four keys.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Diagrams;

namespace SelleZo.Sequence.Deployment.Serialization
{
    public sealed class XmlWorkflowElementSerializer
    : Sequence.Serialization.XmlWorkflowElementSerializer
    {
        public XmlWorkflowElementSerializer()
            : base()
        {
            SetSerializer(new XmlWorkflowElementSerializerInternal());
        }
    }

    internal class XmlWorkflowElementSerializerInternal
        : Sequence.Serialization.XmlWorkflowElementSerializerInternal
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards.
        /// </summary>
        static Dictionary<Type, Type> TypeMappings;

        static XmlWorkflowElementSerializerInternal()
        {
            TypeMappings = new Dictionary<Type, Type>();
            TypeMappings[typeof(WorkflowDiagramActivityElement)] = typeof(ActivityWorkflowDiagramElement);
            TypeMappings[typeof(WorkflowDiagramCommentElement)] = typeof(CommentWorkflowDiagramElement);
            TypeMappings[typeof(WorkflowDiagramLabelElement)] = typeof(LabelWorkflowDiagramElement);
            TypeMappings[typeof(WorkflowDiagramSwimlaneElement)] = typeof(SwimlaneWorkflowDiagramElement);
        }

        public XmlWorkflowElementSerializerInternal()
        {
        }

        protected override Type ResolveType(string typeName)
        {
            Type type = base.ResolveType(typeName);
            // Types outside the map are returned exactly as the base resolved them.
            if (TypeMappings.ContainsKey(type))
                return TypeMappings[type];
            else
                return type;
        }
    }
}
