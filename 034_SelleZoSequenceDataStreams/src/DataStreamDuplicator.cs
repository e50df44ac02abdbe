/*
 * Deep-copies a workflow element by writing it to XML in memory and reading it back, then repairs
 * the copy so it does not share identity with its source. The repair runs in a fixed order. First,
 * new Ids are assigned across the whole tree and each old-to-new pair is recorded in idsMap. Then
 * reference children and the workflow links are rewritten through that map, which is why the Ids
 * have to be replaced before anything else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Internal;

namespace SelleZo.Sequence.DataStreams
{
    class DataStreamDuplicator
    {
        internal WorkflowElement Root { get; private set; }

        /// <summary>
        /// Maps each old Id to its new Id. The map lives as long as the duplicator, and FixCloneId
        /// only assigns a new Id to an old Id that is not yet a key.
        /// </summary>
        Dictionary<Guid, Guid> idsMap = new Dictionary<Guid, Guid>();

        public DataStreamDuplicator(WorkflowElement root)
        {
            Root = root;
        }

        public WorkflowElement Duplicate(string newName)
        {
            // This overload passes true for cloneTables.
            return Duplicate(newName, true);
        }
        public WorkflowElement Duplicate(string newName, bool cloneTables)
        {
            WorkflowElement newWorkflowElement = null;

            XmlWorkflowElementSerializer serializer = new XmlWorkflowElementSerializer();
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream))
                {
                    // ExcludePersistedObjects is turned off so that persisted objects are written
                    // into the XML as well.
                    serializer.Options.ExcludePersistedObjects = false;
                    serializer.Serialize(writer, Root);
                }
                // The writer has been disposed by this point, so its output is in the stream.
                // Rewinding to position zero lets the reader start from the first byte.
                stream.Flush();
                stream.Seek(0, SeekOrigin.Begin);
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    // Moves past the XML declaration to the root element before deserializing.
                    reader.MoveToContent();
                    newWorkflowElement = serializer.Deserialize(reader);
                }
            }

            FixClone(newWorkflowElement, newName, cloneTables);

            return newWorkflowElement;
        }

        private void FixClone(WorkflowElement workflowElement, string newName, bool cloneTables)
        {
            // Only an element whose bag already had Name set gets the new name.
            if (workflowElement.PropertyBag.ContainsSet("Name"))
            {
                workflowElement.PropertyBag.Set<string>("Name", newName);
            }
            FixCloneId(workflowElement);
            FixCloneIdReferences(workflowElement);
            FixCloneLinks(workflowElement);

            if (workflowElement.IsOwner)
            {
                workflowElement.SetAsOwner();
            }
        }

        /// <summary>
        /// Recurses through the child elements and gives each element that has an Id a fresh Guid.
        /// For example, old Id A becomes A', and idsMap[A] = A' is recorded.
        /// </summary>
        private void FixCloneId(WorkflowElement workflowElement)
        {
            Guid id;
            if (workflowElement.PropertyBag.TryGet<Guid>("Id", out id))
            {
                if (!idsMap.ContainsKey(id))
                {
                    Guid newId = Guid.NewGuid();
                    workflowElement.PropertyBag.Set<Guid>("Id", newId);
                    idsMap.Add(id, newId);
                }
            }
            IPersistedPropertyBag pb = workflowElement.PropertyBag as IPersistedPropertyBag;
            if (pb != null)
            {
                pb.Key = null;
            }

            foreach (WorkflowElement child in WfUtil.EnumerateChildWorkflowElements(workflowElement, true, false))
            {
                FixCloneId(child);
            }
        }

        /// <summary>
        /// Reference children get their ToId rewritten and are not descended into. All other
        /// children are searched recursively.
        /// </summary>
        private void FixCloneIdReferences(WorkflowElement workflowElement)
        {
            foreach (WorkflowElement child in WfUtil.EnumerateChildWorkflowElements(workflowElement, true, false))
            {
                if (child is IDataStreamElementReference)
                {
                    ReplaceIdReference((IDataStreamElementReference)child);
                }
                else
                {
                    FixCloneIdReferences(child);
                }
            }
        }

        private void ReplaceIdReference(IDataStreamElementReference reference)
        {
            Guid id;
            // A target outside the copied tree has no map entry, so the reference keeps pointing
            // at the original element.
            if (idsMap.TryGetValue(reference.ToId, out id))
            {
                reference.ToId = id;
            }
        }

        /// <summary>
        /// Only the element passed in is checked for being a Workflow. The links are iterated over
        /// a ToArray snapshot, so removing a link inside the loop does not disturb the enumeration.
        /// </summary>
        private void FixCloneLinks(WorkflowElement workflowElement)
        {
            Workflow workflow = workflowElement as Workflow;
            if (workflow != null)
            {
                foreach (Link link in workflow.Links.ToArray())
                {
                    try
                    {
                        link.SourceActivityId = GetReplaceId(link.SourceActivityId);
                        link.TargetActivityId = GetReplaceId(link.TargetActivityId);
                    }
                    catch
                    {
                        // A link with an endpoint that can't be mapped is dropped, even if its
                        // source Id was already rewritten.
                        workflow.Links.Remove(link);
                    }
                }
            }
        }

        /// <summary>
        /// An empty id is returned unchanged. Any other id missing from the map throws, and
        /// FixCloneLinks catches that to drop the link.
        /// </summary>
        private Guid GetReplaceId(Guid id)
        {
            Guid newId;
            if (idsMap.TryGetValue(id, out newId))
            {
                return newId;
            }
            if (id == Guid.Empty)
            {
                return id;
            }
            throw new Exception("The id is not found in the references collection");
        }
    }
}
