using System.Collections.Generic;
using System.Data;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Activities
{
    /// <summary>
    /// Declares the token table. No extra persisted fields are added beyond the mandatory key
    /// columns.
    /// </summary>
    internal sealed class GatewayActivityPersistenceManager : ActivityPersistenceManager
    {
        internal GatewayActivityPersistenceManager(DataBoundActivity activity) : base(activity)
        {
        }

        protected override IEnumerable<IDbDataField> GetMandatoryFields()
        {
            return new DbDataField[]
            {
                new DbDataField("fldId", DbType.Int64, 8, false, DbKeyType.PrimaryKey, true, true, 1L, 1L),
                new DbDataField("fldIWfId", DbType.Int64, 8, true),

                // The Unique Identifier column of the incoming link.
                new DbDataField("fldLinkGuid", DbType.Guid, 16, true),
                // The unique identifier of the activity instance.
                new DbDataField("fldIActId", DbType.Int64, 8, true),
                // the unique identifier of the source activity instance.
                new DbDataField("fldSourceIActId", DbType.Int64, 8, true),
            };
        }

        protected override IEnumerable<IDbDataField> GetPersistanceFields()
        {
            // Empty on purpose: the token columns are all mandatory fields.
            return new IDbDataField[] { };
        }
    }
}
