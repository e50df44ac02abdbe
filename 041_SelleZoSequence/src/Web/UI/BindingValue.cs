using System;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
    #region BindingValue

    /// <summary>
    /// Exposes the information about value of binding expression.
    /// </summary>
    public sealed class BindingValue
    {
        #region Fields

        private readonly object value;
        private readonly bool isDefault;
        private readonly Type type;

        #endregion

        #region Constructors

        internal BindingValue(object value, Type type, bool isDefault)
        {
            this.value = value;
            this.type = type;
            this.isDefault = isDefault;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the value of binding expression.
        /// </summary>
        /// <value>The value of binding expression.</value>
        public object Value
        {
            get { return value; }
        }

        /// <summary>
        /// Gets an value indicating whether binding value is empty.
        /// </summary>
        /// <value><c>true</c> if the binding value is empty; otherwise, <c>false</c>.</value>
        public bool IsEmpty
        {
            // A default value counts as empty when it equals the type default, so 0 is empty for
            // an int; a read value is empty only when it is null or DBNull.
            get
            {
                if (isDefault)
                {
                    return TypeUtil.IsDefaultValue(value, type);
                }

                return Equals(null, value) || (value == DBNull.Value);
            }
        }

        /// <summary>
        /// Gets an value indicating whether binding value is just a default value.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the binding value is default; otherwise, <c>false</c>.
        /// </value>
        public bool IsDefault
        {
            get { return isDefault; }
        }

        internal Type Type
        {
            get { return type; }
        }

        #endregion
    }

    #endregion
}
