/*
 * Maps comparison-operator text to a fixed set of shared instances, one per operator, so callers
 * can compare by reference and get the canonical symbol back through ToString. GetOperator folds
 * alternate spellings onto the same instance, and it turns any input it does not recognize into
 * None.
 */
using System;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource {

    [Serializable]
    sealed class EntityDataSourceOperators {
        /// <summary>
        /// GetOperator returns None for input it does not recognize, including null, because the
        /// static string.Equals returns false rather than throwing when an argument is null.
        /// </summary>
        public static EntityDataSourceOperators None = new  EntityDataSourceOperators(string.Empty);
        public static EntityDataSourceOperators EQ = new  EntityDataSourceOperators("==");
        public static EntityDataSourceOperators NE = new  EntityDataSourceOperators("!=");
        public static EntityDataSourceOperators LT = new  EntityDataSourceOperators("<");
        public static EntityDataSourceOperators LE = new  EntityDataSourceOperators("<=");
        public static EntityDataSourceOperators GT = new  EntityDataSourceOperators(">");
        public static EntityDataSourceOperators GE = new  EntityDataSourceOperators(">=");

        private string symbol;

        /// <summary>
        /// The constructor is private, so code outside the class can only use the static fields and
        /// cannot create its own operators.
        /// </summary>
        private EntityDataSourceOperators(string symbol) {
            this.symbol = symbol;
        }

        /// <summary>
        /// Both "=" and "==" give EQ, and both "!=" and "&lt;&gt;" give NE. For example,
        /// GetOperator("&lt;&gt;").ToString() returns "!=", so parsing and then printing normalizes
        /// the spelling.
        /// </summary>
        public static EntityDataSourceOperators GetOperator(string symbol) {
            if (string.Equals("=", symbol, StringComparison.OrdinalIgnoreCase)) {
                return EntityDataSourceOperators.EQ;
            }
            if (string.Equals("==", symbol, StringComparison.OrdinalIgnoreCase)) {
                return EntityDataSourceOperators.EQ;
            }
            if (string.Equals("!=", symbol, StringComparison.OrdinalIgnoreCase)) {
                return EntityDataSourceOperators.NE;
            }
            if (string.Equals("<>", symbol, StringComparison.OrdinalIgnoreCase)) {
                return EntityDataSourceOperators.NE;
            }
            if (string.Equals(">", symbol, StringComparison.OrdinalIgnoreCase)) {
                return EntityDataSourceOperators.GT;
            }
            if (string.Equals(">=", symbol, StringComparison.OrdinalIgnoreCase)) {
                return EntityDataSourceOperators.GE;
            }
            if (string.Equals("<", symbol, StringComparison.OrdinalIgnoreCase)) {
                return EntityDataSourceOperators.LT;
            }
            if (string.Equals("<=", symbol, StringComparison.OrdinalIgnoreCase)) {
                return EntityDataSourceOperators.LE;
            }
            return EntityDataSourceOperators.None;
        }

        public override string ToString() {
            return this.symbol;
        }

    }
}
