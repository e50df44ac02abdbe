using System;
using System.Runtime.Serialization;
using SelleZo.Sequence.Utility;
using System.Globalization;

namespace SelleZo.Sequence.Forms
{
    [Serializable]
    public class SubformInstance : FormInstance
    {
        #region Fields (1) 

        /// <summary>
        /// The hosting field is fixed once construction finishes and cannot be replaced afterwards.
        /// </summary>
        private readonly SubformField subformField;

        #endregion Fields 

        #region Constructors (2) 

        /// <summary>
        /// Passes a null culture, so the base FormInstance decides how a missing culture is
        /// handled.
        /// </summary>
        public SubformInstance(SubformField subformField)
            : this(subformField, null)
        { }

        /// <summary>
        /// The form is taken from the host field's Subform, so the instance always matches the
        /// subform that field declares.
        /// </summary>
        public SubformInstance(SubformField subformField, CultureInfo culture)
            : base(subformField.Subform,culture)
        {
            Guard.ArgumentNotNull("subformField", subformField);
            this.subformField = subformField;
        }

        /// <summary>
        /// Creates a new <c>SubformInstance</c> from serialization data
        /// </summary>
        /// <remarks>
        /// Redirects the call to the <see cref="FormInstance"/>'s serialization constructor
        /// </remarks>
        /// <param name="info">The object holding the serialized data</param>
        /// <param name="context">The serialization context</param>
        protected SubformInstance(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion Constructors 

        #region Properties (1) 

        public SubformField SubformField 
        {
            get { return subformField; }
        }

        #endregion Properties
    }
}
