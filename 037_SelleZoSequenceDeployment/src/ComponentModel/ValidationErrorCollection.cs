using System;
using SelleZo.Sequence.ComponentModel;
using System.Collections;

namespace SelleZo.Sequence.Deployment.ComponentModel
{

    /// <summary>
    /// A collection of validation errors for the Validation component.
    /// </summary>
    [Serializable]
    public sealed class ValidationErrorCollection : CollectionBase
    {
        /// <summary>
        /// When true, inserting any result that is not a Warning throws, so Success results throw
        /// too.
        /// </summary>
        bool throwOnError;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationErrorCollection"/> class.
        /// </summary>
        public ValidationErrorCollection()
            : this(false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationErrorCollection"/> class.
        /// </summary>
        /// <param name="throwOnError">The throw on error.</param>
        public ValidationErrorCollection(bool throwOnError)
        {
            // Fixed for the collection's lifetime; the default constructor passes false, which
            // collects every result without throwing.
            this.throwOnError = throwOnError;
        }

        /// <summary>
        /// Gets the <see cref="ValidationError"/> at the specified index.
        /// </summary>
        public ValidationError this[int i]
        {
            // Reads InnerList directly, so getting an item raises no CollectionBase hooks.
            get { return ((ValidationError)(InnerList[i])); }
        }

        /// <summary>
        /// Adds the specified error.
        /// </summary>
        /// <param name="error">The error.</param>
        public void Add(ValidationError error)
        {
            List.Add(error);
        }

        /// <summary>
        /// Performs additional custom processes before validating a value.
        /// </summary>
        /// <param name="value">The object to validate.</param>
        protected override void OnValidate(object value)
        {
            base.OnValidate(value);
        }

        /// <summary>
        /// Performs additional custom processes after inserting a new element into the <see cref="T:System.Collections.ArrayList"></see>.
        /// </summary>
        /// <param name="index">The zero-based index at which the new element should be inserted.</param>
        /// <param name="value">The new value of the element at index.</param>
        /// <exception cref="T:SelleZo.Sequence.ComponentModel.ValidationException">The error is not a warning and ThrowOnError is set to true.</exception>
        protected override void OnInsert(int index, object value)
        {
            // The cast throws for anything that is not a ValidationError, which keeps the list
            // homogeneous.
            ValidationError error = (ValidationError)value;
            // Only Warning escapes the throw; Error and Success both raise ValidationException
            // before the item is stored.
            if (throwOnError && error.Level != ValidationErrorLevel.Warning)
            {
                throw new SelleZo.Sequence.ComponentModel.ValidationException(error.ErrorText);
            }
            // The item is added only after the check passes, so a throwing insert leaves the list
            // unchanged.
            base.OnInsert(index, value);
        }

    }
}
