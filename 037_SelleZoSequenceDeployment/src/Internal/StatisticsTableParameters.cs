/*
 * Gives the statistics table's database parameters named, untyped properties over the keyed
 * Parameters collection inherited from TableParameters. EnsureParametersKey seeds all seven keys
 * with DBNull.Value, and every property reads or writes one of those keys, so a field the caller
 * never sets reaches the database as a null.
 */
using System;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Deployment.Internal
{
    /// <summary>
    /// Data transfer object used to trasport semi-typed data between the .Net layer and the underlying relational database.
    /// </summary>
    internal sealed class StatisticsTableParameters
    : TableParameters
    {
        /// <summary>
        /// Three keys are held in constants and shared by the seeding call and their properties.
        /// The other four appear as literals in both places, so renaming one of those columns means
        /// changing both the seeding call and the matching property.
        /// </summary>
        private const string FieldDescription = "fldDescription";
        private const string FieldExpression = "fldExpression";
        private const string FieldHistoryInterval = "fldHistoryInterval";

        protected override void EnsureParametersKey()
        {
            Parameters.Add("fldGuid", DBNull.Value);
            Parameters.Add("fldId", DBNull.Value);
            Parameters.Add("fldTWfGuid", DBNull.Value);
            Parameters.Add("fldName", DBNull.Value);
            Parameters.Add(FieldDescription, DBNull.Value);
            Parameters.Add(FieldExpression, DBNull.Value);
            Parameters.Add(FieldHistoryInterval, DBNull.Value);
        }

        /// <summary>
        /// Properties are typed object so a caller can store either a typed value or DBNull.Value.
        /// </summary>
        internal object Guid
        {
            get => this.Parameters["fldGuid"];
            set => this.Parameters["fldGuid"] = value;
        }

        internal object Id
        {
            get => this.Parameters["fldId"];
            set => this.Parameters["fldId"] = value;
        }

        internal object WorkflowId
        {
            get => this.Parameters["fldTWfGuid"];
            set => this.Parameters["fldTWfGuid"] = value;
        }

        internal object Name
        {
            get => this.Parameters["fldName"];
            set => this.Parameters["fldName"] = value;
        }

        internal object Description
        {
            get => this.Parameters[FieldDescription];
            set => this.Parameters[FieldDescription] = value;
        }

        internal object Expression
        {
            get => this.Parameters[FieldExpression];
            set => this.Parameters[FieldExpression] = value;
        }

        internal object HistoryInterval
        {
            get => this.Parameters[FieldHistoryInterval];
            set => this.Parameters[FieldHistoryInterval] = value;
        }
    }

}
