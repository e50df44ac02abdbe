/*
 * Describes the table used by the listener and output activities. It has an Int64 primary key, a
 * non-null Int64 activity instance id, and two nullable Xml columns for the request and response
 * messages. No columns are added beyond these mandatory ones.
 */
using SelleZo.Sequence.Data;
using System.Collections.Generic;

namespace SelleZo.Sequence.Activities
{
    internal sealed class XmlMessagePersistenceManager : ActivityPersistenceManager
    {
        #region Constructors
        internal XmlMessagePersistenceManager(DataBoundActivity activity)
            : base(activity)
        {
        }
        #endregion

        #region Overrides
        protected override IEnumerable<IDbDataField> GetMandatoryFields()
        {
            // Both Xml columns pass null as their size and allow nulls, so a row can hold only a
            // request or only a response. The output activity, for example, writes only the
            // response.
            return new DbDataField[]
                {
                    new DbDataField(AssemblyInfo.CommonTableFieldId,
                        System.Data.DbType.Int64, 8, false,
                        DbKeyType.PrimaryKey, true, true, 1, 1),
                    new DbDataField(AssemblyInfo.CommonTableFieldActId,
                        System.Data.DbType.Int64, 8, false),
                    new DbDataField(AssemblyInfo.XmlMessageTableFieldRequest,
                        System.Data.DbType.Xml, null, true),
                    new DbDataField(AssemblyInfo.XmlMessageTableFieldResponse,
                        System.Data.DbType.Xml, null, true)
                };
        }

        protected override IEnumerable<IDbDataField> GetPersistanceFields()
        {
            // An empty array means this layout adds no per-instance persisted fields.
            return new DbDataField[0];
        }
        #endregion
    }
}
