/*
 * Maps the attachments table's columns onto the inherited Parameters dictionary through typed-name
 * properties. These cover a primary key, two foreign keys, and the content type, length and body.
 * EnsureParametersKey seeds all six keys with DBNull.Value. Once it has run, a column that was
 * never assigned reads back as DBNull rather than being absent. Each setter replaces the seeded
 * value through the indexer instead of adding a new key. Every property is typed object so that
 * DBNull and provider-specific values can be stored unchanged.
 */
namespace SelleZo.Sequence.Activities.Internal
{
    using System;

    using SelleZo.Sequence.Data;

    /// <summary>
    /// Provides a wrapper for a <see cref="TableParameters"/> object with fields of the attachments table.
    /// </summary>
    /// <remarks>Parameters are used when inserting or updating a record in the table.</remarks>
    internal sealed class AttachmentsTableParameters : TableParameters
    {
        /// <summary>
        /// The content column names are exposed as constants, while the id columns use inline
        /// literals. Either way, each key must match the spelling used in EnsureParametersKey.
        /// </summary>
        internal const string FieldContentType = "fldContentType";
        internal const string FieldContentLength = "fldContentLength";
        internal const string FieldContent = "fldContent";

        /// <summary>
        /// Attachment id (primary key)
        /// </summary>
        internal object AttachmentId
        {
            get
            {
                // Reads the same key that EnsureParametersKey seeds; changing either spelling
                // alone would make this indexer miss the seeded entry.
                return this.Parameters["fldId"];
            }
            set
            {
                this.Parameters["fldId"] = value;
            }
        }

        /// <summary>
        /// Activity instance id (foreign key)
        /// </summary>
        internal object ActivityInstanceId
        {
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
        /// Message instance id (foreign key)
        /// </summary>
        internal object MessageInstanceId
        {
            get
            {
                return this.Parameters["fldAIId"];
            }
            set
            {
                this.Parameters["fldAIId"] = value;
            }
        }

        internal object ContentType
        {
            get
            {
                return this.Parameters[FieldContentType];
            }
            set
            {
                this.Parameters[FieldContentType] = value;
            }
        }

        internal object ContentLength
        {
            get
            {
                return this.Parameters[FieldContentLength];
            }
            set
            {
                this.Parameters[FieldContentLength] = value;
            }
        }

        internal object Content
        {
            get
            {
                return this.Parameters[FieldContent];
            }
            set
            {
                this.Parameters[FieldContent] = value;
            }
        }

        /// <summary>
        /// Seeds one entry per property with DBNull.Value, so an insert or update sends NULL for
        /// any column the caller leaves unset.
        /// </summary>
        protected override void EnsureParametersKey()
        {
            this.Parameters.Add("fldId", DBNull.Value);
            this.Parameters.Add("fldIActId", DBNull.Value);
            this.Parameters.Add("fldAIId", DBNull.Value);
            this.Parameters.Add(FieldContentType, DBNull.Value);
            this.Parameters.Add(FieldContentLength, DBNull.Value);
            this.Parameters.Add(FieldContent, DBNull.Value);
        }
    }
}
