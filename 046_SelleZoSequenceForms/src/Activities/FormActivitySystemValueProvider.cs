/*
 * Supplies values for entity properties mapped to the data source names fldIActId, fldIWfId and
 * fldMasterIWfId. These values are taken from the activity instance given at construction: its Id,
 * its workflow instance's Id and that workflow's MasterWorkflowInstanceId. The explicit interface
 * members forward to internal virtual ones.
 */
using System;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Forms.Data.Modeling;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Forms.Activities
{
    class FormActivitySystemValueProvider : ISystemValueProvider
    {
        private ActivityInstance activityInstance;

        internal FormActivitySystemValueProvider(ActivityInstance activityInstance)
        {
            this.activityInstance = activityInstance;
        }

        internal virtual bool IsSupported(EntityProperty member)
        {
            var dataSourceName = member.DataSourceName;

            // Comparisons ignore case, so "FLDIACTID" also matches. IsSupported and GetValue must
            // list the same names to stay consistent.
            if (String.Equals(dataSourceName, "fldIActId", StringComparison.OrdinalIgnoreCase))
                return true;

            if (String.Equals(dataSourceName, "fldIWfId", StringComparison.OrdinalIgnoreCase))
                return true;

            if (String.Equals(dataSourceName, "fldMasterIWfId", StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        internal virtual object GetValue(EntityProperty member)
        {
            var dataSourceName = member.DataSourceName;

            if (String.Equals(dataSourceName, "fldIActId", StringComparison.OrdinalIgnoreCase))
                return this.activityInstance.Id;

            if (String.Equals(dataSourceName, "fldIWfId", StringComparison.OrdinalIgnoreCase))
                return this.activityInstance.WorkflowInstance.Id;

            if (String.Equals(dataSourceName, "fldMasterIWfId", StringComparison.OrdinalIgnoreCase))
                return this.activityInstance.WorkflowInstance.MasterWorkflowInstanceId;            

            // A name that is not recognised yields the default of the property's CLR type, such as
            // 0 for int or null for string, instead of an exception.
            return TypeUtil.GetDefaultValue(member.ClrType);
        }

        #region ISystemValueProvider Members

        bool ISystemValueProvider.IsSupported(EntityProperty member)
        {
            return IsSupported(member);
        }

        object ISystemValueProvider.GetValue(EntityProperty member)
        {
            return GetValue(member);
        }

        #endregion
    }
}
