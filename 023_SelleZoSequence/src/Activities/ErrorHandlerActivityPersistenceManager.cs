/*
 * Declares the columns the error handler table must have: an Int64 fldId primary key, the Int64
 * fldIActId link to the activity instance, and the four exception columns named by
 * ErrorHandlerTableParameters. The insert in ErrorHandlerActivity and the read in
 * ErrorHandlerActivityView use these same names.
 */
using System;
using System.Collections.Generic;

using System.Data;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Activities
{
    internal sealed class ErrorHandlerActivityPersistenceManager : ActivityPersistenceManager
    {
        #region Constructors

        internal ErrorHandlerActivityPersistenceManager(ErrorHandlerActivity activity) : base(activity) { }

        #endregion

        #region Methods

        /// <summary>
        /// Column names here must stay equal to those in ErrorHandlerTableParameters, or inserts
        /// and reads would name columns absent from this list.
        /// </summary>
        protected override IEnumerable<IDbDataField> GetMandatoryFields()
        {
            return new DbDataField[] {
                new DbDataField("fldId", DbType.Int64, 8, false, DbKeyType.PrimaryKey, !IsActivityInstanceIdKeyExists, true, 1, 1),             
                new DbDataField("fldIActId", DbType.Int64, 8, false),
                new DbDataField(ErrorHandlerTableParameters.ExceptionNameFieldName, DbType.String, 255, true),
                new DbDataField(ErrorHandlerTableParameters.ExceptionAssemblyQualifiedFieldName, DbType.String, -1, true),
                new DbDataField(ErrorHandlerTableParameters.ExceptionMessageFieldName, DbType.String, -1, true),
                new DbDataField(ErrorHandlerTableParameters.ExceptionXmlFieldName, DbType.Xml, null, true)
            };
        }

        #endregion
    }
}
