namespace SelleZo.Sequence.HotOperations.ComponentModel.Validation
{
    using System.Collections.Generic;
    using System.Linq;

    using SelleZo.Sequence.ComponentModel;

    /// <summary>
    /// Represents the validation logic for a solution.
    /// </summary>
    public class HotOperationSolutionValidator : Validator
    {
        /// <inheritdoc />
        protected internal HotOperationSolutionValidator(Solution instance)
            : base(instance)
        {
        }

        /// <summary>
        /// Gets the instance to validate.
        /// </summary>
        private new HotOperationSolution Instance
        {
            get
            {
                return (HotOperationSolution)base.Instance;
            }
        }

        /// <summary>
        /// Validates the instance.
        /// </summary>
        /// <param name="context">The current validation context.</param>
        protected override void ValidateInstance(ValidationContext context)
        {
            // No extra checks yet; validation is fully delegated to the base class.
            base.ValidateInstance(context);
        }

        /// <summary>
        /// Retrieves the condition part name for the specified member.
        /// </summary>
        internal static string GetConditionPartName(string memberName)
        {
            // A null member name maps to an empty part name, the same as an unrecognized one.
            if (memberName == null)
            {
                return string.Empty;
            }

            switch (memberName)
            {
                case "IfCondition": return "IF";
                case "ThenStatement": return "THEN";
                case "ElseStatement": return "ELSE";
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds up a rule result message based on the violation count and group collection.
        /// </summary>
        internal static string GetRuleResultMessage<T>(string[] messageFormat, int violationCount, IEnumerable<T> groups)
        {
            // Example: one violation in group A gives format 0 with "A" in quotes.
            if (violationCount == 1)
            {
                return string.Format(messageFormat[0], "\"" + groups.First() + "\"");
            }

            // With two or three violations the groups are joined inside format 1; the format
            // supplies the outer quotes, e.g. A, B becomes A", "B.
            if (violationCount <= 3)
            {
                return string.Format(messageFormat[1], string.Join("\", \"", groups));
            }

            // Above three only the count is passed, so format 1 must also work with a number as
            // its argument, e.g. 5.
            return string.Format(messageFormat[1], violationCount);
        }
    }
}
