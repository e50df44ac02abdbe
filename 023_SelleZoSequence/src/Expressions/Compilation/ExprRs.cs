/*
 * Error message texts for expression parsing and compilation, kept as string constants. The {0}
 * and {1} placeholders are composite-format slots filled by position, so callers must pass
 * arguments in the order the text implies. The syntax messages near the end describe tokens the
 * parser expected at a position.
 */
using SelleZo.Sequence.Internal;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Expressions.Compilation
{
	static class ExprRs
    {
        public const string DuplicateIdentifier = "The identifier '{0}' was defined more than once.";
        public const string ExpressionTypeMismatch = "Expression of type '{0}' expected.";
        public const string ExpressionExpected = "Expression expected.";
        public const string InvalidCharacterLiteral = "Character literal must contain exactly one character.";
        public const string InvalidIntegerLiteral = "Invalid integer literal '{0}'.";
        public const string InvalidRealLiteral = "Invalid real literal '{0}'.";
        public const string UnknownIdentifier = "Unknown identifier '{0}'.";
        public const string UnknownExtension = "Unknown extension '{0}'.";
        public const string NoItInScope = "No 'it' is in scope.";
        public const string NoRtInScope = "No 'rt' is in scope.";
        public const string IifRequiresThreeArgs = "The 'iif' function requires three arguments.";
        public const string FirstExprMustBeBool = "The first expression must be of type 'Boolean'.";
        /// <summary>
        /// Both messages take the two type names in the same order: the first reports ambiguity
        /// when each type converts to the other, the second reports that no conversion exists in
        /// either direction.
        /// </summary>
        public const string BothTypesConvertToOther = "Both of the types '{0}' and '{1}' convert to the other.";
        public const string NeitherTypeConvertsToOther = "Neither of the types '{0}' and '{1}' converts to the other.";
        public const string MissingAsClause = "Expression is missing an 'as' clause.";
        public const string ArgsIncompatibleWithLambda = "Argument list incompatible with lambda expression.";
        public const string TypeHasNoNullableForm = "Type '{0}' has no nullable form.";
        public const string NoMatchingConstructor = "No matching constructor in type '{0}'.";
        public const string AmbiguousConstructorInvocation = "Ambiguous invocation of '{0}' constructor.";
        /// <summary>
        /// Source type goes in {0} and target type in {1}; for example Int32 and Guid give "A value
        /// of type 'Int32' cannot be converted to type 'Guid'."
        /// </summary>
        public const string CannotConvertValue = "A value of type '{0}' cannot be converted to type '{1}'.";
        /// <summary>
        /// Member name comes first and declaring type second, as in MethodIsVoid,
        /// AmbiguousMethodInvocation and UnknownPropertyOrField below.
        /// </summary>
        public const string NoApplicableMethod = "No applicable method '{0}' exists in type '{1}'.";
        public const string MethodsAreInaccessible = "Methods on type '{0}' are not accessible.";
        public const string PropertiesAndFieldsAreInaccessible = "Properties and Fields on type '{0}' are not accessible.";
        public const string MethodIsVoid = "Method '{0}' in type '{1}' does not return a value.";
        public const string AmbiguousMethodInvocation = "Ambiguous invocation of method '{0}' in type '{1}'.";
        public const string UnknownPropertyOrField = "No property or field '{0}' exists in type '{1}'.";
        public const string NoApplicableAggregate = "No applicable aggregate method '{0}' exists.";
        public const string CannotIndexMultiDimArray = "Indexing of multi-dimensional arrays is not supported.";
        public const string InvalidIndex = "Array index must be an integer expression.";
        public const string NoApplicableIndexer = "No applicable indexer exists in type '{0}'.";
        public const string AmbiguousIndexerInvocation = "Ambiguous invocation of indexer in type '{0}'.";
        /// <summary>
        /// The unary form takes the operator and one operand type; the binary form below takes the
        /// operator, then the left and right operand types.
        /// </summary>
        public const string IncompatibleOperand = "Operator '{0}' incompatible with operand type '{1}'.";
        public const string IncompatibleOperands = "Operator '{0}' incompatible with operand types '{1}' and '{2}'.";
        public const string UnterminatedStringLiteral = "Unterminated string literal.";
        /// <summary>
        /// Quotes the offending character in {0}; SyntaxError below is the variant with no slot.
        /// </summary>
        public const string InvalidCharacter = "Syntax error '{0}'.";
        public const string DigitExpected = "Digit expected.";
        public const string SyntaxError = "Syntax error.";
        /// <summary>
        /// {0} is the whole token description including any quotes, so passing "';'" gives "';'
        /// expected."
        /// </summary>
        public const string TokenExpected = "{0} expected.";
        /// <summary>
        /// Wraps an already formatted message with a position, so "Syntax error." with 12 yields
        /// "Syntax error. (at index 12)."
        /// </summary>
        public const string ParseExceptionFormat = "{0} (at index {1}).";
        public const string ColonExpected = "':' expected.";
        public const string OpenParenExpected = "'(' expected.";
        public const string CloseParenOrOperatorExpected = "')' or operator expected.";
        public const string CloseParenOrCommaExpected = "')' or ',' expected.";
        public const string DotOrOpenParenExpected = "'.' or '(' expected.";
        public const string OpenBracketExpected = "'[' expected.";
        public const string OpenBracketOrQuestionOpenBracketExpected = "'[' or '?[' expected.";
        /// <summary>
        /// This text and CloseBraceExpected contain a literal brace and no placeholder, so they are
        /// valid only as plain text and not as a composite format string unless the brace is
        /// doubled.
        /// </summary>
        public const string OpenBraceExpected = "'{' expected.";
        public const string CloseBracketExpected = "']' expected.";
        public const string CloseBracketOrCommaExpected = "']' or ',' expected.";
        public const string CloseBraceExpected = "'}' expected.";
        public const string IdentifierExpected = "Identifier expected.";
        /// <summary>
        /// {0} is inserted without quotes, so the caller decides how the token is shown.
        /// </summary>
        public const string UnexpectedToken = "Unexpected token {0}.";
    }
}
