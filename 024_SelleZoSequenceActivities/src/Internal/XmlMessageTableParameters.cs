namespace SelleZo.Sequence.Activities.Internal
{
    using System; 

    using SelleZo.Sequence.Data;

    /// <summary>
    /// Provides a wrapper for a <see cref="TableParameters"/> object with fields of the XML message table.
    /// </summary>
    /// <remarks>Parameters are used when inserting or updating a record in the table.</remarks>
    internal sealed class XmlMessageTableParameters : TableParameters
    {
        /// <summary>
        /// Gets or sets the activity instance id.
        /// </summary>
        /// <value>The activity instance id.</value>
        internal object ActivityInstanceId
        {
            // The keys used here must match those registered in EnsureParametersKey.
            get
            {
                return this.Parameters["fldIActId"];
            }
            set
            {
                this.Parameters["fldIActId"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the xml request.
        /// </summary>
        /// <value>The xml request.</value>
        internal object RequestField
        {
            get
            {
                return this.Parameters["fldRequest"];
            }
            set
            {
                this.Parameters["fldRequest"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the xml response.
        /// </summary>
        /// <value>The xml response.</value>
        internal object ResponseField
        {
            get
            {
                return this.Parameters["fldResponse"];
            }
            set
            {
                this.Parameters["fldResponse"] = value;
            }
        }

        /// <summary>
        /// Adds the XML message table fields to the parameters.
        /// </summary>
        protected override void EnsureParametersKey()
        {
            // All three columns start as DBNull.Value, so an unset request or response is stored
            // as null.
            this.Parameters.Add("fldIActId", DBNull.Value);
            this.Parameters.Add("fldRequest", DBNull.Value);
            this.Parameters.Add("fldResponse", DBNull.Value);
        }
    }
}
