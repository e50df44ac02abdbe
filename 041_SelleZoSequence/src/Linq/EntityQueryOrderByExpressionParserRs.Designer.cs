namespace SelleZo.Sequence.Linq;

static class EntityQueryOrderByExpressionParserRs

{
	internal const string DuplicateIdentifier = "The identifier '{0}' was defined more than once.";
	internal const string ExpressionTypeMismatch = "Expression of type '{0}' expected.";
	internal const string ExpressionExpected = "Expression expected.";
	internal const string InvalidCharacterLiteral = "Character literal must contain exactly one character.";
	internal const string InvalidIntegerLiteral = "Invalid integer literal '{0}'.";
	internal const string InvalidRealLiteral = "Invalid real literal '{0}'.";
	internal const string UnknownIdentifier = "Unknown identifier '{0}'.";
	internal const string NoItInScope = "No 'it' is in scope.";
	internal const string NoRtInScope = "No 'rt' is in scope.";
	internal const string IifRequiresThreeArgs = "The 'iif' function requires three arguments.";
	internal const string FirstExprMustBeBool = "The first expression must be of type 'Boolean'.";
	internal const string BothTypesConvertToOther = "Both of the types '{0}' and '{1}' convert to the other.";
	internal const string NeitherTypeConvertsToOther = "Neither of the types '{0}' and '{1}' converts to the other.";
	internal const string MissingAsClause = "Expression is missing an 'as' clause.";
	internal const string ArgsIncompatibleWithLambda = "Argument list incompatible with lambda expression.";
	internal const string TypeHasNoNullableForm = "Type '{0}' has no nullable form.";
	internal const string NoMatchingConstructor = "No matching constructor in type '{0}'.";
	internal const string AmbiguousConstructorInvocation = "Ambiguous invocation of '{0}' constructor.";
	internal const string CannotConvertValue = "A value of type '{0}' cannot be converted to type '{1}'.";
	internal const string NoApplicableMethod = "No applicable method '{0}' exists in type '{1}'.";
	internal const string MethodsAreInaccessible = "Methods on type '{0}' are not accessible.";
	internal const string PropertiesAndFieldsAreInaccessible = "Properties and Fields on type '{0}' are not accessible.";
	internal const string MethodIsVoid = "Method '{0}' in type '{1}' does not return a value.";
	internal const string AmbiguousMethodInvocation = "Ambiguous invocation of method '{0}' in type '{1}'.";
	internal const string UnknownPropertyOrField = "No property or field '{0}' exists in type '{1}'.";
	internal const string NoApplicableAggregate = "No applicable aggregate method '{0}' exists.";
	internal const string CannotIndexMultiDimArray = "Indexing of multi-dimensional arrays is not supported.";
	internal const string InvalidIndex = "Array index must be an integer expression.";
	internal const string NoApplicableIndexer = "No applicable indexer exists in type '{0}'.";
	internal const string AmbiguousIndexerInvocation = "Ambiguous invocation of indexer in type '{0}'.";
	internal const string IncompatibleOperand = "Operator '{0}' incompatible with operand type '{1}'.";
	internal const string IncompatibleOperands = "Operator '{0}' incompatible with operand types '{1}' and '{2}'.";
	internal const string UnterminatedStringLiteral = "Unterminated string literal.";
	internal const string InvalidCharacter = "Syntax error '{0}'.";
	internal const string DigitExpected = "Digit expected.";
	internal const string SyntaxError = "Syntax error.";
	internal const string TokenExpected = "{0} expected.";
	internal const string ParseExceptionFormat = "{0} (at index {1}).";
	internal const string ColonExpected = "':' expected.";
	internal const string OpenParenExpected = "'(' expected.";
	internal const string CloseParenOrOperatorExpected = "')' or operator expected.";
	internal const string CloseParenOrCommaExpected = "')' or ',' expected.";
	internal const string DotOrOpenParenExpected = "'.' or '(' expected.";
	internal const string OpenBracketExpected = "'[' expected.";
	internal const string OpenBraceExpected = "'{' expected.";
	internal const string CloseBracketExpected = "']' expected.";
	internal const string CloseBracketOrCommaExpected = "']' or ',' expected.";
	internal const string CloseBraceExpected = "'}' expected.";
	internal const string IdentifierExpected = "Identifier expected.";
	internal const string StringExpected = "String expected.";
}
