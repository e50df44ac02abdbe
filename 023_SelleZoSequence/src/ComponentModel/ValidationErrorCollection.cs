using System.Collections;

namespace SelleZo.Sequence.ComponentModel
{
    public class ValidationErrorCollection : CollectionBase
    {
        private bool throwOnError;

        public ValidationErrorCollection() : this(false) { }

        public ValidationErrorCollection(bool throwOnError)
        {
            this.throwOnError = throwOnError;
        }

        public ValidationError this[int i]
        {
            get {return (ValidationError)InnerList[i];}
        }

        /// <summary>
        /// Goes through List rather than InnerList, so OnInsert's severity check applies.
        /// </summary>
        public void Add(ValidationError error)
        {
            this.List.Add(error);
        }

        protected override void OnValidate(object value)
        {
            base.OnValidate(value);
        }

        protected override void OnInsert(int index, object value)
        {
            ValidationError error = (ValidationError)value;

            // This runs before the item is stored, so a throw leaves the error out of the
            // collection. With throwOnError set, any Level other than Warning or Information
            // stops at once.
            if ( throwOnError && error.Level != ValidationErrorLevel.Warning && error.Level != ValidationErrorLevel.Information)
            {
                throw new ValidationException(error);
            }

            base.OnInsert (index, value);
        }
    }
}
