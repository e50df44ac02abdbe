/*
 * Extends a form activity data source so that it works on behalf of one task instance. It
 * remembers the task's data key when constructed, and prefers that key when loading the activity's
 * own form. On the first insert or update of that form, it binds the task to the saved row, and it
 * puts the remembered key back if an update throws. The field "fldAIId" is treated as a system key
 * filled from the task id, and inserted attachments are stamped with the same id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Activities.Utility;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Activities
{
    public class TaskActivityDataSource : FormActivityDataSource
    {
        private TaskInstance taskInstance;
        /// <summary>
        /// Snapshot of the task's key taken in the constructor, so that a failed update can undo a
        /// key assigned by OnInserted or OnUpdated during that update.
        /// </summary>
        private DataKey originalDataKey;

        public TaskActivityDataSource(TaskInstance taskInstance)
            :this(taskInstance.ActivityInstance, taskInstance, null)
        {
        }

        public TaskActivityDataSource(Sequence.ActivityInstance activityInstance, TaskInstance taskInstance)
            :this(activityInstance, taskInstance, null)
        {
        }

        public TaskActivityDataSource(Sequence.ActivityInstance activityInstance,
            TaskInstance taskInstance, AttachmentsManager attachmentsManager)
            : base(activityInstance, attachmentsManager)
        {
            Guard.ArgumentNotNull("taskInstance", taskInstance);

            this.taskInstance = taskInstance;
            this.originalDataKey = this.taskInstance.DataKeyValue;
        }

        internal override void UpdateInternal(FormInstance inputData)
        {
            try
            {
                base.UpdateInternal(inputData);
            }
            catch
            {
                // The key is restored only when the task already had one; if it started without a
                // key, any key bound by the failed update is left in place.
                if (this.originalDataKey != null)
                {
                    this.taskInstance.DataKeyValue = this.originalDataKey;
                }

                // Rethrowing with a bare throw keeps the original exception and its stack trace
                // for the caller.
                throw;
            }
        }

        protected override DataKey GetDataKey(
            Sequence.Forms.Form form,
            Sequence.Data.DbTableDataSourceDefinition ds)
        {
            // The task's bound key wins only for the activity's own form. For example, a task
            // bound to key 42 loads row 42 of that form, while every other form falls back to the
            // definition's keys.
            if (this.FormActivity.Form.Id == form.Id
                && this.taskInstance.DataKeyValue != null)
            {
                return this.taskInstance.DataKeyValue;
            }

            // Secondary key fields, when defined, take priority over the primary key fields.
            if (ds.SecondaryKeyFields != null)
            {
                return this.GetDataKey(ds.SecondaryKeyFields, ds.SecondaryKeyValues);
            }

            return this.GetDataKey(ds.KeyFields, ds.KeyValues);
        }

        protected override bool IsSystemKey(string key)
        {
            // Compared ignoring case, so "FLDAIID" and "fldaiid" are also reported as system keys.
            return base.IsSystemKey(key) || 
                string.Compare(key, "fldAIId", StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        protected override bool IsSystemKey(string key, out Func<object> setDelegate)
        {
            if (string.Compare(key, "fldAIId", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                // The lambda reads taskInstance.Id when it is invoked, not when this method
                // returns.
                setDelegate = () => { return taskInstance.Id; };
                return true;
            }

            return base.IsSystemKey(key, out setDelegate);
        }

        protected override void OnInserted(
            Sequence.Forms.Form form,
            Sequence.Data.DbTableDataSourceDefinition ds,
            object identityValue,
            IDictionary<string, object> values)
        {
            base.OnInserted(form, ds, identityValue, values);

            // If it's the first save for this form, the task is bound to this form
            if ((object)this.FormActivity.Form == form
                && this.taskInstance.DataKeyValue == null)
            {
                // The key is built from the secondary key fields when present, otherwise from the
                // key fields, using the values just inserted.
                this.taskInstance.DataKeyValue =
                    this.CreateNewDataKey(ds.SecondaryKeyFields ?? ds.KeyFields, values);
            }
        }

        protected override void OnUpdated(
            Sequence.Forms.Form form,
            Sequence.Data.DbTableDataSourceDefinition ds,
            DataKey dataKey,
            IDictionary<string, object> values)
        {
            base.OnUpdated(form, ds, dataKey, values);

            // If it's the first update for this form, the task is bound to this form
            if ((object)this.FormActivity.Form == form
                && this.taskInstance.DataKeyValue == null)
            {
                // The existing key's values are merged in, so key fields absent from the updated
                // values can still be found; a null dataKey passes null to the merge.
                this.taskInstance.DataKeyValue =
                    this.CreateNewDataKey(ds.SecondaryKeyFields ?? ds.KeyFields, MergeDictionaries(values, dataKey?.ToDictionary()));
            }
        }

        protected override void OnAttachmentInserting(AttachmentInfo attachmentInfo)
        {
            base.OnAttachmentInserting(attachmentInfo);

            // Set after the base call, so the task id is the value the attachment ends up with.
            attachmentInfo.MessageInstanceId = this.taskInstance.Id;
        }
    }
}
