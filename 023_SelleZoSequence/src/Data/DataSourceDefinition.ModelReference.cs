/*
 * Links a workflow element to a data model through the Guid of a data-bound activity. The activity
 * is looked up through the owning workflow each time the model is read. References compare and
 * hash only by that target Guid, and the typed collection holds them under an owning element.
 */
using System;
using System.Runtime.Serialization;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Xml;

namespace SelleZo.Sequence.Data
{
    [Serializable]
    sealed class DataModelReferenceCollection : WorkflowElementCollection<DataModelReference>
    {
        internal DataModelReferenceCollection(string qualifiedName, WorkflowElement owner)
            : base(qualifiedName, owner)
        { }

        /// <summary>
        /// Deserialization constructor, called by the runtime serializer when the collection is
        /// read back.
        /// </summary>
        DataModelReferenceCollection(SerializationInfo info, StreamingContext context)
            :base(info, context)
        { }
    }

    [Serializable]
    abstract class DataModelReference : WorkflowElementReference
    {
        protected DataModelReference()
            : base()
        { }

        protected DataModelReference(Guid toId)
            : base(toId)
        { }

        public abstract DataModel DataModel
        {
            get;
        }

        /// <summary>
        /// Only ToId is compared, so references of different concrete types to the same target are
        /// equal, while null or any other type gives false.
        /// </summary>
        public override bool Equals(Object obj)
        {
            DataModelReference reference = obj as DataModelReference;

            if (reference == null)
            {
                return false;
            }

            return ToId == reference.ToId;
        }

        public override int GetHashCode()
        {
            return ToId.GetHashCode();
        }
    }

    [Serializable]
    sealed class ActivityDataModelReference : DataModelReference
    {
        public ActivityDataModelReference()
            : base()
        { }

        public ActivityDataModelReference(Guid toId)
            : base(toId)
        { }

        /// <summary>
        /// The model is fetched from the target activity on every read, so it is marked
        /// NonPersistable.
        /// </summary>
        [NonPersistable]
        public override DataModel DataModel
        {
            get
            {
                DataBoundActivity activity = Activity;

                if (activity != null)
                {
                    return activity.DataModel;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns null when ToId is Guid.Empty or no workflow is found for this reference. It also
        /// returns null when the activity with that id is missing or is not a DataBoundActivity.
        /// </summary>
        DataBoundActivity Activity
        {
            get
            {
                if (ToId != Guid.Empty)
                {
                    Workflow workflow = WfUtil.GetWorkflow(this);
                    if (workflow != null)
                    {
                        return workflow.GetActivity(ToId) as DataBoundActivity;
                    }
                }

                return null;
            }
        }
    }
}
