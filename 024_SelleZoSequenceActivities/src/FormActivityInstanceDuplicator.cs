/*
 * Copies a form activity's stored data from the workflow instance that the current one was
 * duplicated from into the current activity instance. The constructor loads that source workflow
 * instance once. Duplicate first builds matching source and target key filters, then walks
 * subforms recursively within a depth budget. Each form's copy runs in its own TransactionScope,
 * and the calls return how many forms were processed. The filters are filled with Dictionary.Add,
 * which throws on a key that already exists, so each object serves one Duplicate call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Activities.Utility;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Activities
{
    internal sealed class FormActivityInstanceDuplicator
    {
        private IWorkflowEngine engine;
        private DbTableDataSourceDefinition attachementsTableDefinition;
        /// <summary>
        /// This is the remaining depth budget; Duplicate lowers it before descending into subforms
        /// and restores it afterwards.
        /// </summary>
        private byte subFormDepth;
        private long duplicatingWorkflowInstanceId;
        private WorkflowInstance duplicatingWorkflowInstance;

        /// <summary>
        /// These map a key column to the value that picks out rows of the source run and of the
        /// target run; SetDuplicationKey fills them once.
        /// </summary>
        private Dictionary<string, object> sourceTableFilter = new Dictionary<string, object>();
        private Dictionary<string, object> targetTableFilter = new Dictionary<string, object>();

        internal FormActivityInstanceDuplicator(DbTableDataSourceDefinition attachmentDefinitions, byte subFormDepth, IWorkflowEngine engine, long duplicatingWorkflowInstanceId)
        {
            this.attachementsTableDefinition = attachmentDefinitions;
            this.subFormDepth = subFormDepth;
            this.engine = engine;
            this.duplicatingWorkflowInstanceId = duplicatingWorkflowInstanceId;
            // The source workflow instance is fetched here so that LoadInstance can search its
            // activity instances without going back to the engine.
            this.duplicatingWorkflowInstance = engine.GetServiceWithCheck<IWorkflowExecutionService>().GetWorkflowInstance(this.duplicatingWorkflowInstanceId);
        }

        /// <summary>
        /// The keys must be set before the recursion starts. The root form is copied with canUpdate
        /// true and its subforms with false.
        /// </summary>
        internal int Duplicate(ActivityInstance instance, FormActivity activity)
        {
            this.SetDuplicationKey(instance, activity);                
            return Duplicate(instance, activity, true);
        }
        private void SetDuplicationKey(ActivityInstance instance, FormActivity activity)
        {
            // The source is the activity instance, in the source workflow instance, that belongs
            // to this same activity Id.
            var sourceInstance = LoadInstance(activity.Id);
            if (sourceInstance != null)
            {
                var actualDataSource = activity.DataSource as DbTableDataSourceDefinition;
                if (actualDataSource != null)
                {
                    // When the table is keyed by fldIWfId, rows are matched by workflow instance
                    // id; otherwise they are matched by activity instance id under fldIActId.
                    if (actualDataSource.KeyFields.Contains("fldIWfId"))
                    {
                        this.sourceTableFilter.Add("fldIWfId",
                            sourceInstance.WorkflowInstanceId);

                        this.targetTableFilter.Add("fldIWfId",
                            instance.WorkflowInstanceId);
                    }
                    else
                    {

                        this.sourceTableFilter.Add("fldIActId", sourceInstance.Id);
                        this.targetTableFilter.Add("fldIActId", instance.Id);
                    }
                }
                else
                {
                    // A data source that is not a table and a missing source instance both end
                    // with the same ArgumentNullException message.
                    throw ThrowUtil.ArgumentNullException(Rs.ExFormActivityInstanceDuplicatorSourceDoesNotExist);
                }
            }
            else
            {
                throw ThrowUtil.ArgumentNullException(Rs.ExFormActivityInstanceDuplicatorSourceDoesNotExist);
            }
        }

        private int Duplicate(ActivityInstance instance, FormActivity activity, bool canUpdate)
        {
            Guard.ArgumentNotNull("instance", instance);
            Guard.ArgumentNotNull("activity", activity);

            // subFormDepth is a field shared by every recursive call; it is lowered for nested
            // subforms and restored afterwards, so sibling subforms get the same budget.
            if (this.subFormDepth > 1)
            {
                // Worked example with a budget of 3: the root sees 3 > 1 and lowers it to 2, each
                // child sees 2 > 1 and lowers it to 1, and grandchildren see 1 and return 0. A
                // root with one child therefore returns 1 + 1 = 2.
                subFormDepth--;
                var counter = 0;

                //Iterate Subform Fields Recursively                
                foreach (SubformField field in activity.GetSubformFields())
                {
                    var subformResolver = field.FormResolver as ActivityFormResolver;
                    // The child is the form activity whose Id equals the resolver's ToId; a field
                    // without an ActivityFormResolver matches no activity.
                    FormActivity childActivity = activity.Workflow.Activities.Where(act => subformResolver != null && act.Id == subformResolver.ToId).OfType<FormActivity>().FirstOrDefault();

                    // Subforms are located through the activity the subform field's form resolver
                    // points at.
                    // A subform's rows are kept under its parent form's instance, so the copy
                    // goes to this run's instance, not to the source run's.
                    counter += Duplicate(
                        instance,
                        childActivity,
                        false);
                }
                subFormDepth++;
                // A default TransactionScope joins the ambient transaction, such as the
                // RequiresNew scope opened in DuplicateActivity. Subforms are handled before their
                // parent's own data.
                using (var t = new TransactionScope())
                {
                    //DATA                    
                    this.DuplicateForm(activity, instance, canUpdate);
                    t.Complete();
                }

                return (1 + counter);
            }
            else
            {
                // When the budget is 1 or less, nothing is copied and no form is counted.
                return 0;
            }
        }

        /// <summary>
        /// This returns the first activity instance of the source workflow instance for the given
        /// activity, or null when there is none.
        /// </summary>
        private ActivityInstance LoadInstance(Guid activityId)
        {
            // load existing activity instance (to map old records, i.e., WorkflowInstanceId, ActivityId) ...

            return this.duplicatingWorkflowInstance.ActivityInstances.Where(ai => ai.Activity.Id == activityId).FirstOrDefault();
        }

        private Guid DuplicateAttachment(Guid sourceAttachmentGuid, ActivityInstance sourceInstance, ActivityInstance targetInstance)
        {
            var am = new AttachmentsManager(this.attachementsTableDefinition);

            return am.DuplicateAttachment(sourceAttachmentGuid, sourceInstance, targetInstance);
        }

        private void DuplicateForm(FormActivity activity, ActivityInstance instance, bool canUpdate)
        {
      
        }

        private DataRow DuplicatedSingleRow(int sourceRowNumber,
                                            ActivityInstance instance,
                                            ActivityInstance sourceInstance,
                                            IEnumerable<InputField> fields)
        {
           
            return null;
        }

        private void DuplicateAllData(ActivityInstance instance,
                                      ActivityInstance sourceInstance,
                                      IEnumerable<InputField> fieldsName)
        {
           
        }
    }
}
