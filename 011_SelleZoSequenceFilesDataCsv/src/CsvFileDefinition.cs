using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Files.Data.Csv.ComponentModel.Validation;
using SelleZo.Sequence.Runtime;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SelleZo.Sequence.Files.Data.Csv
{
    /// <summary>
    /// Represents a CSV file definition that can be used to read from and write to a CSV file.
    /// </summary>
    [Designer("SelleZo.Sequence.Files.Data.Design.Web.CsvFileDefinitionDesigner, SelleZo.Sequence.Files.Data.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebDesigner))]
    [ValidationProvider(typeof(CsvFileDefinitionValidationProvider))]
    [Serializable]
    public class CsvFileDefinition : FileDefinition
    {
        /// <summary>
        /// Gets or sets a <see cref="Boolean"/> value indicating whether the first line in the file defines the field names.
        /// </summary>
        public bool FirstRowContainsHeaders
        {
            get { return Get<bool>(nameof(FirstRowContainsHeaders)); }
            set { Set(nameof(FirstRowContainsHeaders), value); }
        }

        /// <summary>
        /// Gets or sets a <see cref="Boolean"/> value indicating whether white space characters should be trimmed from 
        /// field values. The default value is true and means that white space characters are trimmed by default.
        /// </summary>
        /// IMPLEMENTATION NOTES: default is true because I can't think of a reason, a client 
        /// would desire to preserve the extra white spaces.
        public bool TrimWhiteSpaces
        {
            get { return Get<bool>(nameof(TrimWhiteSpaces), true); }
            set { Set(nameof(TrimWhiteSpaces), value); }
        }

        /// <summary>
        /// Gets or sets the field type.
        /// </summary>
        public CsvFieldType FieldType
        {
            get { return Get<CsvFieldType>(nameof(FieldType)); }
            set { Set(nameof(FieldType), value); }
        }

        /// <summary>
        /// Gets or sets the collection of field separator characters. Provide this collection for instance, 
        /// when the fields in the file are delimited. Is null if <see cref="FieldType"/> is 
        /// <see cref="CsvFieldType.FixedWidth"/>.
        /// </summary>
        public CsvFieldDelimiterCollection FieldDelimiters
        {
            // GetOrCreate means this getter never returns null, even for fixed-width files, so
            // serialization always finds a collection to write.
            get { return GetOrCreate<CsvFieldDelimiterCollection>(nameof(FieldDelimiters)); } //IMPLEMENTATION NOTES: Needed for serialization.
            set { Set(nameof(FieldDelimiters), value); }
        }

        /// <summary>
        /// Gets or sets a <see cref="Boolean"/> value indicating whether to quote characters should be interpreted as delimiting 
        /// the start and the end of a field, whenever the field value is enclosed in the quotes. If the value is false, the quote 
        /// characters are interpreted literally. 
        /// </summary>
        public bool HasFieldsEnclosedInQuotes
        {
            get { return Get<bool>(nameof(HasFieldsEnclosedInQuotes)); }
            set { Set(nameof(HasFieldsEnclosedInQuotes), value); }
        }

        /// <summary>
        /// Gets the <see cref="CsvFieldDefinitionCollection"/> collection reference that serves as the collection of fields which is going to be read from the file.
        /// </summary>
        public CsvFieldDefinitionCollection Fields
        {
            get { return GetOrCreate<CsvFieldDefinitionCollection>(nameof(Fields)); }
        }

        /// <summary>
        /// Gets or sets a <see cref="String"/> array of tokens that represents the comment line in the file. Whenever the 
        /// line starts with this token it is skipped.
        /// </summary>
        public string[] CommentTokens
        {
            get { return Get<string[]>(nameof(CommentTokens)); }
            set { Set(nameof(CommentTokens), value); }
        }

        internal override FileDataReader GetDataReader(Stream stream)
        {
            // Validation runs before either reader or writer is built, so an invalid definition
            // fails here instead of partway through a file.
            Validate();
            // Fields are keyed by SourceIndex, which the validation requires to be non-negative
            // and unique.
            var fieldsDictionary = new FieldsDictionary<CsvFieldDefinition>(Fields, field => field.SourceIndex);
            var factory = new CsvFieldToTypeKindConverterFactory(fieldsDictionary);
            return new CsvFileDataReader(this, factory, fieldsDictionary, stream);
        }

        internal override IDataWriter GetDataWriter(Stream stream)
        {
            Validate();
            var writer = new CsvRawWriter(stream, this);
            return new CsvWriter(writer);
        }

        /// <summary>
        /// Set before the checks run, so a definition that failed validation once is not checked
        /// again on later calls.
        /// </summary>
        private bool isValidated;

        private void Validate()
        {
            // Only in a workflow definition context is the definition checked; elsewhere an
            // invalid definition reaches the reader or writer unchecked.
            if (Context is WorkflowDefinitionContext && !isValidated) // IMPLEMENTATION NOTES: validation should only happen in the testing and server environments.
            {
                isValidated = true;
                // Only the first error becomes the exception message; the remaining messages are
                // never evaluated because the iterator is lazy.
                string errorMessage = GetValidationErrorMessages().FirstOrDefault();
                if (errorMessage != null)
                {
                    throw new ArgumentException(errorMessage);
                }
            }
        }

        /// <summary>
        /// Errors are yielded in a fixed order: encoding, then fields, then delimiters; callers
        /// that take the first message depend on this order.
        /// </summary>
        private IEnumerable<string> GetValidationErrorMessages()
        {
            // common errors
            if(Encoding == null)
            {
                yield return Rs.CmValEncodingIsNull;
            }

            // field errors
            CsvFieldDefinitionCollection fields = Fields;
            if (fields.Count == 0)
            {
                yield return Rs.CmValNoFields;
            }
            else
            {
                if (fields.Any(f => f.SourceIndex < 0))
                {
                    yield return Rs.CmValFieldsWIthNegativeSourceIndex;
                }
                // Two fields reading the same column would collide in the fields dictionary keyed
                // by SourceIndex.
                if (fields.GroupBy(f => f.SourceIndex).Any(f => f.Count() > 1))
                {
                    yield return Rs.CmValFieldsWithDuplicateSourceIndex;
                }
                if (fields.Any(f => string.IsNullOrEmpty(f.Name)))
                {
                    yield return Rs.CmValFieldsWithNoName;
                }
                // Null names group together too, so several unnamed fields also count as a
                // duplicate name.
                if (fields.GroupBy(f => f.Name).Any(f => f.Count() > 1))
                {
                    yield return Rs.CmValFieldsWithDuplicateName;
                }
                // The reader and writer both read FieldWidth.Value for fixed-width files, so a
                // missing width would fail there.
                if (FieldType == CsvFieldType.FixedWidth && fields.Any(f => !f.FieldWidth.HasValue))
                {
                    yield return Rs.CmValFieldsWithNoFieldWidth;
                }
            }

            // delimiter type errors
            if (FieldType == CsvFieldType.Delimited && (FieldDelimiters == null || FieldDelimiters.Count == 0))
            {
                yield return Rs.CmValNoFieldDelimiters;
            }
        }

        /// <summary>
        /// Warnings do not block reading or writing; they are reported only through
        /// ValidateInstance.
        /// </summary>
        private IEnumerable<string> GetValidationWarningMessages()
        {
            var culture = Culture;
            var roundtripMightFail = Fields
                .Where(f => f.FieldType == FieldTypeKind.Date || (f.FieldType == FieldTypeKind.DateTime && f.FromConverter != null))
                .Select(f => new { Field = f, Converter = f.FromConverter as StringToDateTimeConverter })
                .Where(f => f.Converter != null && f.Converter.StandardFormat.HasValue && !f.Converter.CanRoundtripConvert(culture));
            foreach (var item in roundtripMightFail)
            {
                yield return string.Format(CultureInfo.InvariantCulture, Rs.CmValDateTimeConverterMightFail, item.Field.Name, culture.EnglishName, item.Converter.StandardFormat.Value.AsString());
            }
        }

        /// <summary>
        /// Design-time validation reports every error and warning, unlike Validate, which stops at
        /// the first error.
        /// </summary>
        internal override void ValidateInstance(ValidationContext context)
        {
            foreach(string message in GetValidationErrorMessages())
            {
                context.Errors.Add(new ValidationError(message, ValidationErrorLevel.Error, null, context.CurrentSource, null));
            }
            foreach (string message in GetValidationWarningMessages())
            {
                context.Errors.Add(new ValidationError(message, ValidationErrorLevel.Warning, null, context.CurrentSource, null));
            }
        }
    }
}
