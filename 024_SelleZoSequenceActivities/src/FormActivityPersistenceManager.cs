/*
 * Gathers the database fields to persist for a form activity: its own form's updatable input
 * fields plus those of other form activities in the same space whose data source names the same
 * table, ignoring case.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Activities
{
    internal sealed class FormActivityPersistenceManager : ActivityPersistenceManager
    {
        internal FormActivityPersistenceManager(DataBoundActivity activity)
            : base(activity)
        {
        }

        protected override IEnumerable<IDbDataField> GetPersistanceFields()
        {
            var activity = (FormActivity)Activity;

            var tableName = activity.DataSource.CommandText;
            // Without a workflow reference, the workflow is looked up by activity id through the
            // engine.
            var workflow = (activity.Workflow ?? WfUtil.GetWorkflowByActivityId(Engine, activity.Id));
            
            // Union removes duplicates by the fields' equality, so a field shared across forms
            // appears once.
            return GetFormFields(activity.Form).Union(
                    workflow
                        .Space
                        .Workflows
                        .SelectMany(wf => wf.Activities)
                        .OfType<FormActivity>()
                        .Where(act => act.Id != activity.Id && string.Compare(act.DataSource.CommandText, tableName, true) == 0)
                        .Select(act => act.Form)
                        .SelectMany(f => GetFormFields(f)));
        }

        private static IEnumerable<IDbDataField> GetFormFields(Forms.Form form)
        {
            // A null form gives an empty sequence so the union still works.
            if (form == null)
            {
                return new IDbDataField[0];
            }

            return form.Fields
                .OfType<Forms.InputField>()
                .Where(f => f.IsUpdatable)
                .OfType<IDbDataFieldProvider>()
                .SelectMany(p => p.GetFields());
        }
    }
}
