/*
 * Supplies system values for entity properties in data contexts built for one activity instance.
 * Properties mapped to the fldIActId or fldIWfId columns get the activity instance Id or its
 * workflow instance Id, with column names matched case-insensitively.
 */
using System;

using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Activities
{
    internal class EmailListenerActivitySystemValueProvider : ISystemValueProvider
    {
        private ActivityInstance activityInstance;

        internal EmailListenerActivitySystemValueProvider(ActivityInstance activityInstance)
        {
            this.activityInstance = activityInstance;
        }

        /// <summary>
        /// Returns true only for the two column names, so any change here must be made in GetValue
        /// as well.
        /// </summary>
        internal virtual bool IsSupported(EntityProperty member)
        {
            string dataSourceName = member.DataSourceName;

            if (String.Equals(dataSourceName, "fldIActId", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (String.Equals(dataSourceName, "fldIWfId", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any other column falls through to the default value for the property's CLR type.
        /// </summary>
        internal virtual object GetValue(EntityProperty member)
        {
            string dataSourceName = member.DataSourceName;

            if (String.Equals(dataSourceName, "fldIActId", StringComparison.OrdinalIgnoreCase))
            {
                return activityInstance.Id;
            }

            if (String.Equals(dataSourceName, "fldIWfId", StringComparison.OrdinalIgnoreCase))
            {
                return activityInstance.WorkflowInstance.Id;
            }

            // Named in full: for "Utility" 059's SelleZo.Sequence.Jobs.Utility namespace is found first.
            return global::SelleZo.Sequence.Utility.TypeUtil.GetDefaultValue(member.ClrType);
        }

        #region ISystemValueProvider Members

        /// <summary>
        /// The interface members forward to the internal virtual methods, so a derived provider can
        /// change both answers by overriding them.
        /// </summary>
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
