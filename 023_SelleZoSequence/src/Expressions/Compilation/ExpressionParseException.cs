/*
 * Parse error that carries the character index where parsing failed; ToString renders the message
 * followed by that index, e.g. "Bad token (at index 7).".
 */
using System;

namespace SelleZo.Sequence.Expressions.Compilation
{
    public sealed class ExpressionParseException : Exception
    {
        private int position;

        public ExpressionParseException(string message, int position) : base(message)
        {
            this.position = position;
        }

        public int Position
        {
            get { return position; }
        }

        public override string ToString()
        {
            return string.Format("{0} (at index {1}).", Message, position);
        }
    }
}
