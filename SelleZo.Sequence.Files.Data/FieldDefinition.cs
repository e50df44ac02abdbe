using System;

namespace SelleZo.Sequence.Files.Data
{
    /// <summary>
    /// The definition of one field of a file: its name, type and order among the fields shown.
    /// </summary>
    [Serializable]
    public abstract class FieldDefinition : WorkflowElement
    {
        protected FieldDefinition()
        {
        }

        /// <exception cref="ArgumentNullException"><paramref name="name"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="name"/> is empty.</exception>
        protected FieldDefinition(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            if (name.Length == 0)
            {
                throw new ArgumentException("The field name is empty.", nameof(name));
            }
            Name = name;
        }

        public string Name
        {
            get { return Get<string>(nameof(Name)); }
            set { Set(nameof(Name), value); }
        }

        public int DisplayOrder
        {
            get { return Get<int>(nameof(DisplayOrder)); }
            set { Set(nameof(DisplayOrder), value); }
        }

        /// <summary>
        /// The field's type; a field given none is text (read as Auto is), a kind the file data designer (043) maps.
        /// </summary>
        public FieldTypeKind FieldType
        {
            get { return Get(nameof(FieldType), FieldTypeKind.String); }
            set { Set(nameof(FieldType), value); }
        }

        public bool IsNullable
        {
            get { return Get<bool>(nameof(IsNullable)); }
            set { Set(nameof(IsNullable), value); }
        }

        /// <summary>
        /// The expression text of the value a file writer writes in this field.
        /// </summary>
        public string Value
        {
            get { return Get<string>(nameof(Value)); }
            set { Set(nameof(Value), value); }
        }
    }
}
