/*
 * Signals an order-by parsing failure and carries the index in the parsed text where the error was
 * found, which ToString appends after the message.
 */
using SelleZo.Sequence.Properties;
using System;

namespace SelleZo.Sequence.Linq
{
    sealed class EntityQueryOrderByExpressionParseException : ApplicationException
    {
        #region Fields

        private int position;

        #endregion

        #region Constructor

        public EntityQueryOrderByExpressionParseException(string message, int position)
            : base(message)
        {
            this.position = position;
        }

        #endregion

        #region Implementation

        public int Position
        {
            get { return this.position; }
        }

        /// <summary>
        /// Message "Unexpected token" with position 7 gives "Unexpected token (at index 7).", with
        /// no type name or stack trace.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} (at index {1}).", this.Message, this.position);
        }

        #endregion
    }
}
