/*
 * Defines an attachment form field backed by two database columns: a primary column set to a
 * 255-character string, and a secondary Guid column named after the primary column plus ".value".
 * OnCreated fixes both column types and sizes after the base setup runs. GetDbDataFields passes
 * both columns to the data layer. DisplayFieldDesignMode emits designer markup whose $...$ tokens
 * are filled in by DisplayFieldGeneralInformation, and CreateInstance supplies a
 * FileUploadFieldInstance at runtime.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Processes;
using System.Text;
using System.Data;

namespace SelleZo.Sequence.Forms
{
    [Serializable]
    [FormFieldMetadata("{3ab0ad8f-6b58-4557-b8c9-f3974f8f32ae}", "attach")]
    public class FileUploadField : TextField
    {
        /// <summary>
        /// The db field size
        /// </summary>
        protected const int FileDbSecondaryFieldSize = 16;
        /// <summary>
        /// The db secondary field postfix
        /// </summary>
        protected const string FileDbSecondaryFieldNameSuffix = ".value";

        /// <summary>
        /// Derived on every read, so it follows DbFieldName; a DbFieldName of "Attachment" gives
        /// "Attachment.value".
        /// </summary>
        public virtual string DbSecondaryFieldName
        {
            get { return DbFieldName + FileDbSecondaryFieldNameSuffix; }
        }

        public DbType DbSecondaryFieldType
        {
            get { return Get<DbType>("DbSecondaryFieldType"); }
            set { Set("DbSecondaryFieldType", value); }
        }

        public int? DbSecondaryFieldSize
        {
            get { return Get<int?>("DbSecondaryFieldSize"); }
            set { Set("DbSecondaryFieldSize", value); }
        }

        protected override void OnCreated()
        {
            // Runs first, so the column settings below take precedence over anything the base
            // setup assigns.
            base.OnCreated();

            DbFieldType = DbType.String;
            DbFieldSize = 255;

            DbSecondaryFieldType = DbType.Guid;
            DbSecondaryFieldSize = FileDbSecondaryFieldSize;
        }

        /// <summary>
        /// Returns extra fields for the database, in order to write a GUID
        /// </summary>
        /// <returns>Fields to write</returns>
        protected override IEnumerable<IDbDataField> GetDbDataFields()
        {
            // Index 0 is this field itself, which supplies the primary column; index 1 describes
            // the secondary Guid column and reuses the primary column's nullability.
            IDbDataField[] fields = new IDbDataField[2];
            fields[0] = this;
            fields[1] = new DbDataField(DbFieldName + FileDbSecondaryFieldNameSuffix, DbSecondaryFieldName, DbSecondaryFieldType, DbSecondaryFieldSize, DbFieldIsNullable);
            return fields;
        }

        public override string DisplayFieldDesignMode(bool isMultiple, bool isLtr)
        {
            StringBuilder field = new StringBuilder();

            // In multiple-record mode only a bare input is emitted, with its sizing left to the
            // $fieldStyle$ token; otherwise the input is wrapped in a table placed absolutely by
            // Style.Top and Style.Left.
            if (isMultiple)
            {
                field.AppendFormat("<input readonly disabled type=\"file\" id=\"{0}\" name=\"{0}\" class=\"{1}\"", Name, Style.ClassName);
                field.Append(" $fieldStyle$ >");
            }
            else
            {
                // The left value has a "px" unit, like top. The $...$ tokens are replaced later
                // by DisplayFieldGeneralInformation.
                field.AppendFormat("<table $direction$ cellspacing=\"4\" cellpadding=\"0\" title=\"attachment\" tag=\"{0}\" id=\"T{1}\" $customMethod$ valign=\"top\" class=\"FormTable\" style=\"position:absolute;z-index:{2};top:{3}px;left:{4}px;\"><tr><td>", Id, Name, Style.ZIndex, Style.Top, Style.Left);
                field.AppendFormat("<input  readonly disabled type=\"file\" style=\"width:{0}px;height:{1}px;z-index:{2}px\" id=\"{3}\" name=\"{3}\" class=\"{4}\"", Style.Width, Style.Height, Style.ZIndex, Name, Style.ClassName);
                field.Append(" $fieldStyle$ ></td></tr></table>");
            }

            return DisplayFieldGeneralInformation(field.ToString(), isMultiple, isLtr);
        }

        public override InputFieldInstance CreateInstance()
        {
            return new FileUploadFieldInstance(this);
        }
    }
}
