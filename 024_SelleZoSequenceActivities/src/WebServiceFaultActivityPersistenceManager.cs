/*
 * Describes the database table for the fault activity. It has an Int64 primary key, a non-null
 * Int64 column for the activity instance id, and a nullable string column of length -1 for the
 * fault text. GetPersistanceFields adds no further columns. The fault text column uses the same
 * name that the parameters class writes and the fault view reads.
 */
#region

using System.Data;
using System.Collections.Generic;
using SelleZo.Sequence.Data;

#endregion

namespace SelleZo.Sequence.Activities
{
    internal sealed class WebServiceFaultActivityPersistenceManager : ActivityPersistenceManager
    {
        #region Constructors
        internal WebServiceFaultActivityPersistenceManager(DataBoundActivity activity)
            : base(activity)
        {
        }
        #endregion

        #region Methods

        protected override IEnumerable<IDbDataField> GetMandatoryFields()
        {
            return new DbDataField[]
                {
                    new DbDataField(AssemblyInfo.CommonTableFieldId,
                        DbType.Int64, 8, false,
                        DbKeyType.PrimaryKey, true, true, 1, 1),
                    new DbDataField(AssemblyInfo.WebServiceFaultActivityTableFieldActId,
                        DbType.Int64, 8, false),
                    new DbDataField(WebServiceFaultActivityTableParameters.FaultStringField,
                        DbType.String, -1, true)
                };
        }
        /// <summary>
        /// An empty array means this activity adds no per-instance persisted columns beyond the
        /// mandatory ones.
        /// </summary>
        protected override IEnumerable<IDbDataField> GetPersistanceFields()
        {
            return new DbDataField[0];
        }
        #endregion
    }
}
