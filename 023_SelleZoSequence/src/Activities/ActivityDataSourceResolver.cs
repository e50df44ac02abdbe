/*
 * Resolves the data source definition behind a referenced activity. The ActivityReference base
 * supplies the Activity, and only a DataBoundActivity yields a definition.
 */
using System;
using SelleZo.Sequence.Data;
using DiagManager = SelleZo.Sequence.Diagnostics.Manager<SelleZo.Sequence.Diagnostics.Componentmodel.CommonConstants>;

namespace SelleZo.Sequence.Activities
{
    [Serializable]
    public sealed class ActivityDataSourceResolver : ActivityReference, IDataSourceResolver
    {
        #region Constructors

        public ActivityDataSourceResolver()
        { }

        public ActivityDataSourceResolver(Guid toId)
            : base(toId)
        { }

        #endregion

        #region IDataSourceResolver Members

        /// <summary>
        /// Returns the activity's DataSource when it is a DataBoundActivity. Any other activity
        /// type, or no resolved activity, gives null, so callers must handle a missing definition.
        /// </summary>
        public IDataSourceDefinition ResolveDataSource()
        {            
            DataBoundActivity dataBoundActivity = this.Activity as DataBoundActivity;
            if (dataBoundActivity != null)
                return dataBoundActivity.DataSource;

            return null;
        }
        #endregion
    }
}
