/*
 * Carries the column values for one inserted error row, keyed by column name in the base class's
 * Parameters. The static names are shared with ErrorHandlerActivityPersistenceManager and
 * ErrorHandlerActivityView, so renaming a column means changing it in all three.
 */
using System;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Activities
{
    internal sealed class ErrorHandlerTableParameters : TableParameters
    {
        internal static readonly string ExceptionNameFieldName = "fldName";
        internal static readonly string ExceptionAssemblyQualifiedFieldName = "fldAssemblyQualifiedName";
        internal static readonly string ExceptionMessageFieldName = "fldMessage";
        internal static readonly string ExceptionXmlFieldName = "fldExceptionXml";

        /// <summary>
        /// Properties are typed object so callers can store an Int64 Id, strings or null. Each
        /// property reads and writes the Parameters entry for its column name.
        /// </summary>
        internal object ActivityInstanceId
        {
            get { return this.Parameters["fldIActId"]; }
            set { this.Parameters["fldIActId"] = value; }
        }

        internal object Name
        {
            get { return this.Parameters[ErrorHandlerTableParameters.ExceptionNameFieldName]; }
            set { this.Parameters[ErrorHandlerTableParameters.ExceptionNameFieldName] = value; }
        }

        internal object AssemblyQualifiedName
        {
            get { return this.Parameters[ErrorHandlerTableParameters.ExceptionAssemblyQualifiedFieldName]; }
            set { this.Parameters[ErrorHandlerTableParameters.ExceptionAssemblyQualifiedFieldName] = value; }
        }

        internal object Message
        {
            get { return this.Parameters[ErrorHandlerTableParameters.ExceptionMessageFieldName]; }
            set { this.Parameters[ErrorHandlerTableParameters.ExceptionMessageFieldName] = value; }
        }

        internal object ExceptionXml
        {
            get { return this.Parameters[ErrorHandlerTableParameters.ExceptionXmlFieldName]; }
            set { this.Parameters[ErrorHandlerTableParameters.ExceptionXmlFieldName] = value; }
        }
        
        /// <summary>
        /// Pre-fills the listed columns with DBNull.Value, so each of them has an entry even when
        /// its property is never set.
        /// </summary>
        protected override void EnsureParametersKey()
        {
            Parameters.Add("fldIActId", DBNull.Value);
            Parameters.Add(ErrorHandlerTableParameters.ExceptionNameFieldName, DBNull.Value);
            Parameters.Add(ErrorHandlerTableParameters.ExceptionAssemblyQualifiedFieldName, DBNull.Value);
            Parameters.Add(ErrorHandlerTableParameters.ExceptionXmlFieldName, DBNull.Value);
        }
    }
}
