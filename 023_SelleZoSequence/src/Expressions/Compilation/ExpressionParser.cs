/*
 * Turns expression text into a typed LINQ expression tree in one pass. A tokenizer fills the
 * single token field one token at a time. A recursive-descent parser with one method per
 * precedence level consumes that token and builds typed nodes as it goes. Types are checked during
 * parsing: PromoteExpression and IsCompatibleWith decide the implicit conversions between
 * operands, arguments and results. Names resolve through the ExpressionParseContext and by
 * reflection on the operand types, and member normalizers have the last word on each access or
 * call. The position is kept in fields, so an instance parses one text at a time.
 */
namespace SelleZo.Sequence.Expressions.Compilation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;

    /// <summary>
    /// Parses the object expression language into a LINQ expression tree over the parameters of an
    /// <see cref="ExpressionParseContext"/>.
    /// </summary>
    /// <remarks>
    /// Operators, lowest precedence first: ?: (conditional), ?? , || (or), &amp;&amp; (and),
    /// = == != &lt;&gt; &lt; &lt;= &gt; &gt;=, + - &amp; (string concatenation), * / % (mod),
    /// unary - ! (not). Primaries: literals ("text" with "" for a quote, 'c', numbers with an
    /// optional M/F/D suffix, true, false, null), (expr), iif(test, a, b), rt, it, wf (the workflow
    /// instance), act (the activity instance), ds (the data source), $name (a named parameter),
    /// {id} or id (an extension of the context), well known type names (static members), built-in
    /// functions, then member access a.b, a?.b, calls a.b(x), indexers a[x], a?[x], and the
    /// aggregate methods over sequences (Where, Select, Count, Sum, ...) whose arguments are parsed
    /// with 'it' bound to the element. Member and keyword names are matched without case.
    /// </remarks>
    internal sealed class ExpressionParser
    {
        /// <summary>
        /// Types reachable by bare name for static members and conversions, e.g. Math.Abs(x) or
        /// Int64(x); the context's WellKnownTypes are searched after these.
        /// </summary>
        private static readonly Type[] predefinedTypes = {
            typeof(Object), typeof(Boolean), typeof(Char), typeof(String), typeof(SByte), typeof(Byte),
            typeof(Int16), typeof(UInt16), typeof(Int32), typeof(UInt32), typeof(Int64), typeof(UInt64),
            typeof(Single), typeof(Double), typeof(Decimal), typeof(DateTime), typeof(TimeSpan),
            typeof(Guid), typeof(Math), typeof(Convert), typeof(StringComparison), typeof(DBNull)
        };

        /// <summary>
        /// Keywords that read a member of the rt parameter, e.g. wf stands for rt.WorkflowInstance.
        /// </summary>
        private static readonly Dictionary<string, string> shortcuts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "wf", "WorkflowInstance" },
            { "act", "ActivityInstance" },
            { "ds", "DataSource" },
        };

        /// <summary>
        /// The untyped null constant (of type object) that IsNullLiteral recognises; comparisons
        /// and conditionals replace it with a typed null once the other side's type is known.
        /// </summary>
        private static readonly Expression nullLiteral = Expression.Constant(null);

        private readonly ExpressionParseContext context;
        /// <summary>
        /// Tokenizer state: textPos and ch are the current character, ch being '\0' past the end,
        /// and token is the single lookahead token that every parse method reads.
        /// </summary>
        private string text;
        private int offset;
        private int textPos;
        private int textLen;
        private char ch;
        private Token token;

        /// <summary>
        /// The context supplies every name the parser resolves and holds the it stacks that
        /// ParseAggregate pushes onto.
        /// </summary>
        internal ExpressionParser(ExpressionParseContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Parses the text and converts the result to resultType; null or void leaves it as parsed.
        /// </summary>
        internal Expression Parse(string expression, Type resultType)
        {
            // Parsed with offset 0, so errors point into this text itself.
            var e = Parse(expression, 0);
            if (resultType != null && resultType != typeof(void) && e.Type != resultType)
            {
                // exact true keeps real constants from narrowing, so 1.5 never silently becomes an
                // int result.
                var promoted = PromoteExpression(e, resultType, true);
                if (promoted == null)
                {
                    // An explicit Convert is the last resort, only where the target is object or
                    // assignable from the parsed type; any other mismatch is reported at the start
                    // of the text.
                    if (resultType == typeof(object) || resultType.IsAssignableFrom(e.Type))
                        promoted = Expression.Convert(e, resultType);
                    else
                        throw ParseError(0, ExprRs.ExpressionTypeMismatch, GetTypeName(resultType));
                }
                e = promoted;
            }
            return e;
        }

        /// <summary>
        /// Parses the text; error positions are reported shifted by position, the place of the text
        /// inside an enclosing template.
        /// </summary>
        internal Expression Parse(string expression, int position)
        {
            // A null text is parsed as empty, which ends in an expression-expected error from
            // ParsePrimaryStart.
            this.text = expression ?? String.Empty;
            this.offset = position;
            this.textLen = this.text.Length;
            // Primes ch and then token; every parse method assumes token already holds the next
            // unread token.
            SetTextPos(0);
            NextToken();
            int exprPos = token.pos;
            Expression e = ParseExpression();
            // Anything left after a complete expression, such as a stray ')', is a syntax error.
            ValidateToken(TokenId.End, ExprRs.SyntaxError);
            return e;
        }

        #region Type helpers

        internal static Type GetNonNullableType(Type type)
        {
            // e.g. int? gives int; every other type is returned as is.
            return IsNullableType(type) ? type.GetGenericArguments()[0] : type;
        }

        internal static bool IsNullableType(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        /// <summary>
        /// A nullable enum counts as an enum too.
        /// </summary>
        internal static bool IsEnumType(Type type)
        {
            return GetNonNullableType(type).IsEnum;
        }

        /// <summary>
        /// 1 for char, float, double and decimal, 2 for signed integers, 3 for unsigned integers,
        /// 0 otherwise.
        /// </summary>
        internal static int GetNumericTypeKind(Type type)
        {
            type = GetNonNullableType(type);
            // Enums are not numeric here even though their type code is an integer one, so they
            // take no part in numeric promotion.
            if (type.IsEnum) return 0;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Char:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return 1;
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                    return 2;
                case TypeCode.Byte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return 3;
                default:
                    return 0;
            }
        }

        private static bool IsNumericType(Type type)
        {
            return GetNumericTypeKind(type) != 0;
        }

        private static string GetTypeName(Type type)
        {
            Type baseType = GetNonNullableType(type);
            string s = baseType.Name;
            // e.g. int? is shown as Int32? in error messages.
            if (type != baseType) s += '?';
            return s;
        }

        /// <summary>
        /// Walks type and its base classes, and for an interface pattern also their interfaces
        /// recursively, returning the first closed form of generic, e.g. List&lt;int&gt; searched
        /// for IEnumerable&lt;&gt; gives IEnumerable&lt;int&gt;; null if none is met before object.
        /// </summary>
        private static Type FindGenericType(Type generic, Type type)
        {
            while (type != null && type != typeof(object))
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == generic) return type;
                if (generic.IsInterface)
                {
                    foreach (Type intfType in type.GetInterfaces())
                    {
                        Type found = FindGenericType(generic, intfType);
                        if (found != null) return found;
                    }
                }
                type = type.BaseType;
            }
            return null;
        }

        private static Type GetElementType(Type sequenceType)
        {
            // A string is IEnumerable<char> but is not treated as a sequence, so aggregates such
            // as Count do not apply to it.
            if (sequenceType == typeof(string)) return null;
            if (sequenceType.IsArray) return sequenceType.GetElementType();
            var enumerable = FindGenericType(typeof(IEnumerable<>), sequenceType);
            // A type known only through non-generic IEnumerable has no element type and gives
            // null.
            return enumerable == null ? null : enumerable.GetGenericArguments()[0];
        }

        #endregion

        #region Expressions

        /// <summary>
        /// Lowest precedence level; errorPos marks the start of the condition, where a non-bool
        /// test is reported.
        /// </summary>
        private Expression ParseExpression()
        {
            int errorPos = token.pos;
            Expression expr = ParseCoalesce();
            // Each branch is a full expression, so the conditional is right-associative: a ? b : c
            // ? d : e groups as a ? b : (c ? d : e).
            if (token.id == TokenId.Question)
            {
                NextToken();
                Expression expr1 = ParseExpression();
                ValidateToken(TokenId.Colon, ExprRs.ColonExpected);
                NextToken();
                Expression expr2 = ParseExpression();
                expr = GenerateConditional(expr, expr1, expr2, errorPos);
            }
            return expr;
        }

        private Expression ParseCoalesce()
        {
            Expression left = ParseLogicalOr();
            while (token.id == TokenId.DoubleQuestion)
            {
                Token op = token;
                NextToken();
                Expression right = ParseLogicalOr();
                // The left side must be able to hold null, as a reference or nullable type does; 5
                // ?? 3 is rejected.
                if (left.Type.IsValueType && !IsNullableType(left.Type))
                    throw IncompatibleOperandsError(op.text, left, right, op.pos);
                if (right.Type != left.Type)
                {
                    // The right side is converted to the left type, else to its non-nullable form,
                    // so x ?? 0 with int? x gives an int result.
                    var r = PromoteExpression(right, left.Type, true) ?? PromoteExpression(right, GetNonNullableType(left.Type), true);
                    if (r == null) throw IncompatibleOperandsError(op.text, left, right, op.pos);
                    right = r;
                }
                left = Expression.Coalesce(left, right);
            }
            return left;
        }

        private Expression ParseLogicalOr()
        {
            Expression left = ParseLogicalAnd();
            // Both || and the word or are accepted, in any case; they compile to short-circuit
            // OrElse.
            while (token.id == TokenId.DoubleBar || TokenIdentifierIs("or"))
            {
                Token op = token;
                NextToken();
                Expression right = ParseLogicalAnd();
                // Both sides must convert to bool; a bool? operand is refused, because
                // IsCompatibleWith never converts nullable to non-nullable.
                CheckBoolean(op, ref left, ref right);
                left = Expression.OrElse(left, right);
            }
            return left;
        }

        /// <summary>
        /// &amp;&amp; and the word and bind tighter than ||, so a || b &amp;&amp; c is a || (b
        /// &amp;&amp; c).
        /// </summary>
        private Expression ParseLogicalAnd()
        {
            Expression left = ParseComparison();
            while (token.id == TokenId.DoubleAmphersand || TokenIdentifierIs("and"))
            {
                Token op = token;
                NextToken();
                Expression right = ParseComparison();
                CheckBoolean(op, ref left, ref right);
                left = Expression.AndAlso(left, right);
            }
            return left;
        }

        private void CheckBoolean(Token op, ref Expression left, ref Expression right)
        {
            left = PromoteExpression(left, typeof(bool), true);
            right = PromoteExpression(right, typeof(bool), true);
            if (left == null || right == null)
                throw ParseError(op.pos, ExprRs.IncompatibleOperands, op.text, "?", "?");
        }

        private Expression ParseComparison()
        {
            Expression left = ParseAdditive();
            // All comparison operators share one left-associative level, so a = b = c compares the
            // bool a = b with c.
            while (token.id == TokenId.Equal || token.id == TokenId.DoubleEqual ||
                token.id == TokenId.ExclamationEqual || token.id == TokenId.LessGreater ||
                token.id == TokenId.GreaterThan || token.id == TokenId.GreaterThanEqual ||
                token.id == TokenId.LessThan || token.id == TokenId.LessThanEqual)
            {
                Token op = token;
                NextToken();
                Expression right = ParseAdditive();
                ExpressionType type;
                switch (op.id)
                {
                    // = and == both mean equality; != and <> both mean inequality.
                    case TokenId.Equal:
                    case TokenId.DoubleEqual: type = ExpressionType.Equal; break;
                    case TokenId.ExclamationEqual:
                    case TokenId.LessGreater: type = ExpressionType.NotEqual; break;
                    case TokenId.GreaterThan: type = ExpressionType.GreaterThan; break;
                    case TokenId.GreaterThanEqual: type = ExpressionType.GreaterThanOrEqual; break;
                    case TokenId.LessThan: type = ExpressionType.LessThan; break;
                    default: type = ExpressionType.LessThanOrEqual; break;
                }
                left = GenerateComparison(type, op, left, right);
            }
            return left;
        }

        private Expression GenerateComparison(ExpressionType type, Token op, Expression left, Expression right)
        {
            // Untyped operands are compared at run time by value, so that "x.Value = 5" works on
            // object members.
            if (left.Type == typeof(object) || right.Type == typeof(object))
            {
                // The operator kind is passed as a constant, so one helper serves every
                // comparison; both sides are boxed to object first.
                var method = typeof(ExpressionParserHelper).GetMethod("InvokeObjectBinaryCall", BindingFlags.NonPublic | BindingFlags.Static);
                return Expression.Call(method, Expression.Convert(left, typeof(object)), Expression.Convert(right, typeof(object)), Expression.Constant(type));
            }

            if (left.Type != right.Type)
            {
                // A null literal takes the other side's type; against a plain value type both
                // sides become nullable, so x = null with int x compiles to (int?)x == null.
                if (IsNullLiteral(right)) right = NullFor(left.Type, out left, left);
                else if (IsNullLiteral(left)) left = NullFor(right.Type, out right, right);
                else
                {
                    // Right converts to left's type first, and left to right's only if that fails.
                    // As a last resort both are widened numerically, e.g. int against long becomes
                    // long against long.
                    Expression r = PromoteExpression(right, left.Type, true);
                    Expression l = r == null ? PromoteExpression(left, right.Type, true) : null;
                    if (r != null) right = r;
                    else if (l != null) left = l;
                    else if (!PromoteNumeric(ref left, ref right))
                        throw IncompatibleOperandsError(op.text, left, right, op.pos);
                }
            }

            // Strings are ordered with CompareOrdinal against 0, e.g. a < b becomes
            // CompareOrdinal(a, b) < 0, because string defines no < operator.
            if (left.Type == typeof(string) && type != ExpressionType.Equal && type != ExpressionType.NotEqual)
            {
                var compare = Expression.Call(typeof(string).GetMethod("CompareOrdinal", new[] { typeof(string), typeof(string) }), left, right);
                return Expression.MakeBinary(type, compare, Expression.Constant(0));
            }

            // Booleans allow only equality and inequality.
            if (left.Type == typeof(bool) && type != ExpressionType.Equal && type != ExpressionType.NotEqual)
                throw IncompatibleOperandsError(op.text, left, right, op.pos);

            try
            {
                // MakeBinary throws InvalidOperationException for types without the operator; that
                // is reported as incompatible operands at the operator.
                return Expression.MakeBinary(type, left, right);
            }
            catch (InvalidOperationException)
            {
                throw IncompatibleOperandsError(op.text, left, right, op.pos);
            }
        }

        private static bool IsNullLiteral(Expression e)
        {
            var c = e as ConstantExpression;
            // Only the untyped null counts; a null already typed, e.g. Constant(null,
            // typeof(string)), is treated as an ordinary value.
            return c != null && c.Value == null && c.Type == typeof(object);
        }

        /// <summary>
        /// Gives a null constant of the other side's type, lifting a value-type side to nullable.
        /// </summary>
        private static Expression NullFor(Type type, out Expression other, Expression otherExpr)
        {
            if (type.IsValueType && !IsNullableType(type))
            {
                // e.g. for int the constant becomes an int? null and the other side is converted
                // to int?.
                type = typeof(Nullable<>).MakeGenericType(type);
                other = Expression.Convert(otherExpr, type);
            }
            else
            {
                other = otherExpr;
            }
            return Expression.Constant(null, type);
        }

        /// <summary>
        /// The + - &amp; level sits above comparison, so a + 1 = b parses as (a + 1) = b.
        /// </summary>
        private Expression ParseAdditive()
        {
            Expression left = ParseMultiplicative();
            while (token.id == TokenId.Plus || token.id == TokenId.Minus || token.id == TokenId.Amphersand)
            {
                Token op = token;
                NextToken();
                Expression right = ParseMultiplicative();
                // & always concatenates, and + does so when either side is a string; both sides
                // are boxed for string.Concat(object, object), so "n=" + 5 gives n=5.
                if (op.id == TokenId.Amphersand || (op.id == TokenId.Plus && (left.Type == typeof(string) || right.Type == typeof(string))))
                {
                    left = GenerateStringConcat(left, right);
                }
                else if (op.id == TokenId.Plus && left.Type == typeof(DateTime) && GetNonNullableType(right.Type) == typeof(TimeSpan))
                {
                    // DateTime plus TimeSpan or TimeSpan?; the right side is converted to TimeSpan
                    // so the DateTime addition operator applies.
                    left = Expression.Add(left, Expression.Convert(right, typeof(TimeSpan)));
                }
                else if (op.id == TokenId.Minus && left.Type == typeof(DateTime) && (right.Type == typeof(DateTime) || right.Type == typeof(TimeSpan)))
                {
                    // DateTime minus DateTime gives a TimeSpan, and DateTime minus TimeSpan gives
                    // a DateTime, through DateTime's own operators.
                    left = Expression.Subtract(left, right);
                }
                else
                {
                    // Two operands of one non-numeric type, e.g. two TimeSpans, go on to Add or
                    // Subtract, which uses the type's operator or throws.
                    if (!PromoteNumeric(ref left, ref right) && left.Type != right.Type)
                        throw IncompatibleOperandsError(op.text, left, right, op.pos);
                    try
                    {
                        left = op.id == TokenId.Plus ? Expression.Add(left, right) : Expression.Subtract(left, right);
                    }
                    catch (InvalidOperationException)
                    {
                        throw IncompatibleOperandsError(op.text, left, right, op.pos);
                    }
                }
            }
            return left;
        }

        private Expression ParseMultiplicative()
        {
            Expression left = ParseUnary();
            // % and the word mod are both modulo.
            while (token.id == TokenId.Asterisk || token.id == TokenId.Slash ||
                token.id == TokenId.Percent || TokenIdentifierIs("mod"))
            {
                Token op = token;
                NextToken();
                Expression right = ParseUnary();
                // Operands are widened to a common numeric type first: 7 / 2 stays int and gives
                // 3, while 7 / 2.0 widens to double and gives 3.5.
                if (!PromoteNumeric(ref left, ref right) && left.Type != right.Type)
                    throw IncompatibleOperandsError(op.text, left, right, op.pos);
                try
                {
                    switch (op.id)
                    {
                        case TokenId.Asterisk: left = Expression.Multiply(left, right); break;
                        case TokenId.Slash: left = Expression.Divide(left, right); break;
                        default: left = Expression.Modulo(left, right); break;
                    }
                }
                catch (InvalidOperationException)
                {
                    throw IncompatibleOperandsError(op.text, left, right, op.pos);
                }
            }
            return left;
        }

        private Expression ParseUnary()
        {
            // -, ! and the word not are prefix operators and may repeat, e.g. not !b.
            if (token.id == TokenId.Minus || token.id == TokenId.Exclamation || TokenIdentifierIs("not"))
            {
                Token op = token;
                NextToken();
                // A minus directly before a number literal is folded into the literal, so
                // -2147483648 is read as one int constant instead of negating an out-of-range
                // positive value.
                if (op.id == TokenId.Minus && (token.id == TokenId.IntegerLiteral || token.id == TokenId.RealLiteral))
                {
                    token.text = "-" + token.text;
                    token.pos = op.pos;
                    return ParsePrimary();
                }
                Expression expr = ParseUnary();
                if (op.id == TokenId.Minus)
                {
                    // Negation needs a numeric or TimeSpan operand.
                    if (!IsNumericType(expr.Type) && GetNonNullableType(expr.Type) != typeof(TimeSpan))
                        throw ParseError(op.pos, ExprRs.IncompatibleOperand, op.text, GetTypeName(expr.Type));
                    return Expression.Negate(expr);
                }
                // ! and not need an operand that converts to bool.
                var b = PromoteExpression(expr, typeof(bool), true);
                if (b == null)
                    throw ParseError(op.pos, ExprRs.IncompatibleOperand, op.text, GetTypeName(expr.Type));
                return Expression.Not(b);
            }
            return ParsePrimary();
        }

        private Expression ParsePrimary()
        {
            Expression expr = ParsePrimaryStart();
            while (true)
            {
                // Member access and indexing chain left to right after the primary, e.g.
                // a.b[0]?.c.
                if (token.id == TokenId.Dot || token.id == TokenId.QuestionDot)
                {
                    bool nullConditional = token.id == TokenId.QuestionDot;
                    NextToken();
                    var instance = expr;
                    // The member is looked up on the static type of the expression parsed so far.
                    expr = NullConditional(instance, nullConditional, i => ParseMemberAccess(null, i));
                }
                else if (token.id == TokenId.OpenBracket || token.id == TokenId.QuestionOpenBracket)
                {
                    bool nullConditional = token.id == TokenId.QuestionOpenBracket;
                    expr = NullConditional(expr, nullConditional, ParseElementAccess);
                }
                else
                {
                    break;
                }
            }
            return expr;
        }

        /// <summary>
        /// a?.b gives null (or the nullable form of b) when a is null.
        /// </summary>
        private Expression NullConditional(Expression instance, bool nullConditional, Func<Expression, Expression> access)
        {
            // ?. or ?[ on a non-nullable value type can never see null, so it acts like a plain
            // access.
            if (!nullConditional || (instance.Type.IsValueType && !IsNullableType(instance.Type)))
                return access(instance);

            var result = access(instance);
            // A value-type result is lifted to nullable so the null branch has a type, e.g.
            // s?.Length has type int?.
            var type = result.Type.IsValueType && !IsNullableType(result.Type) ? typeof(Nullable<>).MakeGenericType(result.Type) : result.Type;
            return Expression.Condition(
                Expression.Equal(instance, Expression.Constant(null, instance.Type)),
                Expression.Constant(null, type),
                result.Type == type ? result : Expression.Convert(result, type));
        }

        /// <summary>
        /// Chooses the primary by the token kind; an operator or the end where a value is needed
        /// gives an expression-expected error.
        /// </summary>
        private Expression ParsePrimaryStart()
        {
            switch (token.id)
            {
                case TokenId.Identifier:
                    return ParseIdentifier();
                case TokenId.StringLiteral:
                    return ParseStringLiteral();
                case TokenId.IntegerLiteral:
                    return ParseIntegerLiteral();
                case TokenId.RealLiteral:
                    return ParseRealLiteral();
                case TokenId.OpenParen:
                    return ParseParenExpression();
                case TokenId.OpenBrace:
                    return ParseExtension();
                default:
                    throw ParseError(token.pos, ExprRs.ExpressionExpected);
            }
        }

        private Expression ParseStringLiteral()
        {
            char quote = token.text[0];
            // A doubled quote inside the literal stands for one quote, e.g. "say ""hi""" gives say
            // "hi".
            string s = token.text.Substring(1, token.text.Length - 2).Replace(new string(quote, 2), new string(quote, 1));
            if (quote == '\'')
            {
                // Single quotes make a char literal, which must hold exactly one character after
                // undoubling.
                if (s.Length != 1)
                    throw ParseError(token.pos, ExprRs.InvalidCharacterLiteral);
                NextToken();
                return Expression.Constant(s[0]);
            }
            NextToken();
            return Expression.Constant(s);
        }

        private Expression ParseIntegerLiteral()
        {
            string t = token.text;
            object value;
            // A leading minus comes from ParseUnary's folding; such values are read as long and
            // narrowed to int when they fit.
            if (t.StartsWith("-"))
            {
                long l;
                if (!Int64.TryParse(t, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
                    throw ParseError(token.pos, ExprRs.InvalidIntegerLiteral, t);
                value = l >= Int32.MinValue ? (object)(int)l : l;
            }
            else
            {
                ulong u;
                if (!UInt64.TryParse(t, NumberStyles.None, CultureInfo.InvariantCulture, out u))
                    throw ParseError(token.pos, ExprRs.InvalidIntegerLiteral, t);
                // The smallest of int, long and ulong that holds the value is used, e.g.
                // 3000000000 becomes a long.
                if (u <= Int32.MaxValue) value = (int)u;
                else if (u <= Int64.MaxValue) value = (long)u;
                else value = u;
            }
            NextToken();
            return Expression.Constant(value);
        }

        private Expression ParseRealLiteral()
        {
            string t = token.text;
            // The suffix picks the type: M is decimal, F is float, D or none is double, e.g. 1.5M
            // is a decimal constant.
            char last = Char.ToUpperInvariant(t[t.Length - 1]);
            object value = null;
            if (last == 'M')
            {
                decimal d;
                if (Decimal.TryParse(t.Substring(0, t.Length - 1), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) value = d;
            }
            else if (last == 'F')
            {
                float f;
                if (Single.TryParse(t.Substring(0, t.Length - 1), NumberStyles.Float, CultureInfo.InvariantCulture, out f)) value = f;
            }
            else
            {
                double d;
                if (Double.TryParse(last == 'D' ? t.Substring(0, t.Length - 1) : t, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) value = d;
            }
            // A literal the chosen parse rejects is reported at the literal.
            if (value == null)
                throw ParseError(token.pos, ExprRs.InvalidRealLiteral, t);
            NextToken();
            return Expression.Constant(value);
        }

        private Expression ParseParenExpression()
        {
            ValidateToken(TokenId.OpenParen, ExprRs.OpenParenExpected);
            NextToken();
            Expression e = ParseExpression();
            ValidateToken(TokenId.CloseParen, ExprRs.CloseParenOrOperatorExpected);
            NextToken();
            return e;
        }

        /// <summary>
        /// {id}: the extension the context holds under id.
        /// </summary>
        private Expression ParseExtension()
        {
            // Skips the '{', then requires an identifier and a '}'; an unknown id is reported at
            // the id itself.
            NextToken();
            ValidateToken(TokenId.Identifier, ExprRs.IdentifierExpected);
            Token id = token;
            NextToken();
            ValidateToken(TokenId.CloseBrace, ExprRs.CloseBraceExpected);
            NextToken();
            Expression e;
            if (!context.TryGetExtension(id.text, out e))
                throw ParseError(id.pos, ExprRs.UnknownExtension, id.text);
            return e;
        }

        private Expression ParseIdentifier()
        {
            string name = token.text;
            int pos = token.pos;

            // Keywords are checked first, so a member or type named true, null, it or rt cannot be
            // reached by bare name.
            if (Is(name, "true")) { NextToken(); return Expression.Constant(true); }
            if (Is(name, "false")) { NextToken(); return Expression.Constant(false); }
            if (Is(name, "null")) { NextToken(); return nullLiteral; }
            if (Is(name, "iif")) return ParseIif();

            if (Is(name, "it"))
            {
                // 'it' exists only inside aggregate arguments or where the context supplies one;
                // elsewhere it is an error.
                if (context.ItParameter == null)
                    throw ParseError(pos, ExprRs.NoItInScope);
                NextToken();
                return context.ItParameter;
            }

            if (Is(name, "rt"))
            {
                if (context.RuntimeExprParameter == null)
                    throw ParseError(pos, ExprRs.NoRtInScope);
                NextToken();
                return context.RuntimeExprParameter;
            }

            // "@name" reads the expression's input by name, as rt.Input["name"] does.
            if (name[0] == '@')
            {
                NextToken();
                // The '@' is dropped, so @Amount reads the input named Amount.
                return ParseInputReference(name.Substring(1), pos);
            }

            // $ names keep their '$' and are compared with the context parameters' names without
            // case, so those names must include it.
            if (name[0] == '$')
            {
                var parameter = context.Parameters.FirstOrDefault(p => String.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
                if (parameter == null)
                    throw ParseError(pos, ExprRs.UnknownIdentifier, name);
                NextToken();
                return parameter;
            }

            string rtMember;
            // e.g. wf reads rt.WorkflowInstance from the runtime parameter.
            if (shortcuts.TryGetValue(name, out rtMember))
            {
                NextToken();
                return GetMember(context.RuntimeExprParameter, rtMember, pos);
            }

            Expression extension;
            // Extensions are tried before type names, so an extension can shadow a type of the
            // same name.
            if (context.TryGetExtension(name, out extension))
            {
                NextToken();
                return extension;
            }

            Type type = FindType(name);
            if (type != null)
            {
                NextToken();
                // After a type name, '(' means a conversion, e.g. Int64(x), and '.' a static
                // member, e.g. Math.Max(a, b).
                if (token.id == TokenId.OpenParen)
                    return ParseConversion(type, pos);
                ValidateToken(TokenId.Dot, ExprRs.DotOrOpenParenExpected);
                NextToken();
                return ParseMemberAccess(type, null);
            }

            // A name followed by '(' that nothing above knows is a built-in function.
            if (PeekIsOpenParen())
            {
                // PeekIsOpenParen checks for '(' without consuming the name. If no built-in
                // function matches, the name falls through and, inside an it scope, may still be a
                // method of it.
                var methods = FindBuiltInFunctions(name);
                if (methods.Length > 0)
                {
                    NextToken();
                    Expression[] args = ParseArgumentList();
                    return CallMethod(methods, null, args, name, typeof(Built_in.BuiltInFunctions), pos);
                }
            }

            // Inside an aggregate or a template loop, names are members of 'it'.
            if (context.ItParameter != null)
                return ParseMemberAccess(null, context.ItParameter);

            // Reached only outside any it scope, for a name nothing above resolves.
            throw ParseError(pos, ExprRs.UnknownIdentifier, name);
        }

        /// <summary>
        /// The input value of the given name, read through the indexer of the input's own type, so
        /// that a normalizer on that indexer can bind the value when the expression is parsed.
        /// </summary>
        private Expression ParseInputReference(string name, int pos)
        {
            Expression input = GetMember(context.RuntimeExprParameter, "Input", pos);
            // The runtime Input object is inspected only when the context holds a runtime
            // expression; otherwise the IDictionary<string, object> indexer is used.
            object value = context.RuntimeExpr != null ? context.RuntimeExpr.Input : null;
            PropertyInfo indexer = value == null ? null : value.GetType().GetProperty("Item", new[] { typeof(string) });
            if (indexer == null)
                indexer = typeof(IDictionary<string, object>).GetProperty("Item");

            MethodInfo getter = indexer.GetGetMethod(true);
            // Input is cast to the indexer's declaring type so the getter applies, e.g. @Amount
            // becomes ((IDictionary<string, object>)rt.Input)["Amount"].
            Expression e = Expression.Call(Expression.Convert(input, indexer.DeclaringType), getter, Expression.Constant(name));
            return Normalize(e, getter);
        }

        private Expression ParseIif()
        {
            int errorPos = token.pos;
            NextToken();
            Expression[] args = ParseArgumentList();
            // Exactly three arguments; iif(c, a, b) builds the same node as c ? a : b.
            if (args.Length != 3)
                throw ParseError(errorPos, ExprRs.IifRequiresThreeArgs);
            return GenerateConditional(args[0], args[1], args[2], errorPos);
        }

        private Expression GenerateConditional(Expression test, Expression expr1, Expression expr2, int errorPos)
        {
            var t = PromoteExpression(test, typeof(bool), true);
            if (t == null)
                throw ParseError(errorPos, ExprRs.FirstExprMustBeBool);
            test = t;
            // Branches of different types must meet at one type before Expression.Condition
            // accepts them.
            if (expr1.Type != expr2.Type)
            {
                if (IsNullLiteral(expr2)) expr2 = NullFor(expr1.Type, out expr1, expr1);
                else if (IsNullLiteral(expr1)) expr1 = NullFor(expr2.Type, out expr2, expr2);
                else
                {
                    // A null literal takes the other branch's type. Otherwise the branch that
                    // converts to the other is converted. If each converts to the other, there is
                    // no preferred direction and an error is raised. If neither does, two
                    // reference types meet at object, and anything else is an error.
                    Expression expr1as2 = PromoteExpression(expr1, expr2.Type, true);
                    Expression expr2as1 = PromoteExpression(expr2, expr1.Type, true);
                    if (expr1as2 != null && expr2as1 == null) expr1 = expr1as2;
                    else if (expr2as1 != null && expr1as2 == null) expr2 = expr2as1;
                    else if (expr1as2 != null && expr2as1 != null)
                        throw ParseError(errorPos, ExprRs.BothTypesConvertToOther, GetTypeName(expr1.Type), GetTypeName(expr2.Type));
                    else if (!expr1.Type.IsValueType && !expr2.Type.IsValueType)
                    {
                        // e.g. a string branch and a list branch give an object result.
                        expr1 = Expression.Convert(expr1, typeof(object));
                        expr2 = Expression.Convert(expr2, typeof(object));
                    }
                    else
                        throw ParseError(errorPos, ExprRs.NeitherTypeConvertsToOther, GetTypeName(expr1.Type), GetTypeName(expr2.Type));
                }
            }
            return Expression.Condition(test, expr1, expr2);
        }

        private Expression ParseConversion(Type type, int errorPos)
        {
            Expression[] args = ParseArgumentList();
            if (args.Length != 1)
                throw ParseError(errorPos, ExprRs.NoMatchingConstructor, GetTypeName(type));
            // First an implicit conversion is tried, then an explicit cast between numeric types
            // or along an inheritance line, e.g. Int32(2.7) casts the double and truncates it to
            // 2.
            var e = PromoteExpression(args[0], type, true);
            if (e != null) return e;
            if (IsNumericType(type) && IsNumericType(args[0].Type) || type.IsAssignableFrom(args[0].Type) || args[0].Type.IsAssignableFrom(type))
                return Expression.Convert(args[0], type);
            throw ParseError(errorPos, ExprRs.CannotConvertValue, GetTypeName(args[0].Type), GetTypeName(type));
        }

        private Type FindType(string name)
        {
            // Predefined types win over the context's types of the same name; null entries and
            // open generic definitions never match.
            foreach (var type in predefinedTypes.Concat(context.WellKnownTypes))
            {
                if (type != null && !type.IsGenericTypeDefinition && String.Equals(type.Name, name, StringComparison.OrdinalIgnoreCase))
                    return type;
            }
            return null;
        }

        /// <summary>
        /// Matches the public static methods of BuiltInFunctions by name in any case; CallMethod
        /// then picks the overload.
        /// </summary>
        private static MethodInfo[] FindBuiltInFunctions(string name)
        {
            return typeof(Built_in.BuiltInFunctions).GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(m => String.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)).ToArray();
        }

        private bool PeekIsOpenParen()
        {
            // Looks ahead in the raw text past whitespace without moving textPos.
            int p = textPos;
            while (p < textLen && Char.IsWhiteSpace(text[p])) p++;
            return p < textLen && text[p] == '(';
        }

        /// <summary>
        /// Parses the member after a '.': a property or field, a method call, an aggregate over a
        /// sequence or a member a <see cref="CustomMemberProviderAttribute"/> of the type supplies.
        /// </summary>
        private Expression ParseMemberAccess(Type type, Expression instance)
        {
            // With an instance, members are searched on its static type; without one, type is the
            // type named before the dot.
            if (instance != null) type = instance.Type;
            ValidateToken(TokenId.Identifier, ExprRs.IdentifierExpected);
            int errorPos = token.pos;
            string id = token.text;
            NextToken();

            if (token.id == TokenId.OpenParen)
            {
                // On a sequence other than a string, an aggregate name followed by '(' wins over
                // any instance method of that name, e.g. items.Where(it.Price > 10).
                if (instance != null && type != typeof(string))
                {
                    Type elementType = GetElementType(type);
                    var aggregate = elementType == null ? null : FindAggregate(id);
                    if (aggregate != null)
                        return ParseAggregate(instance, elementType, aggregate, errorPos);
                }

                Expression[] args = ParseArgumentList();
                // No instance means a type name came before the dot, so only static members are
                // searched.
                var flags = BindingFlags.Public | BindingFlags.IgnoreCase | (instance == null ? BindingFlags.Static : BindingFlags.Instance);
                // Open generic methods are never candidates.
                var methods = GetAllMembers(type, flags).OfType<MethodInfo>().Where(m => String.Equals(m.Name, id, StringComparison.OrdinalIgnoreCase) && !m.IsGenericMethodDefinition).ToArray();
                if (methods.Length == 0)
                    throw ParseError(errorPos, ExprRs.NoApplicableMethod, id, GetTypeName(type));
                return CallMethod(methods, instance, args, id, type, errorPos);
            }

            return GetMember(instance, type, id, errorPos);
        }

        private Expression GetMember(Expression instance, string name, int errorPos)
        {
            return GetMember(instance, instance.Type, name, errorPos);
        }

        private Expression GetMember(Expression instance, Type type, string name, int errorPos)
        {
            var flags = BindingFlags.Public | BindingFlags.IgnoreCase | (instance == null ? BindingFlags.Static : BindingFlags.Instance);
            // Only fields and properties without index parameters qualify; the first match in
            // reflection order wins.
            MemberInfo member = GetAllMembers(type, flags).FirstOrDefault(m => (m is PropertyInfo && ((PropertyInfo)m).GetIndexParameters().Length == 0 || m is FieldInfo)
                && String.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));

            if (member == null)
            {
                if (instance != null)
                {
                    // If the type has no such member, each CustomMemberProviderAttribute on the
                    // type, inherited ones included, may supply one; the first non-null result
                    // wins.
                    foreach (CustomMemberProviderAttribute provider in type.GetCustomAttributes(typeof(CustomMemberProviderAttribute), true))
                    {
                        var custom = provider.GetMember(name, instance, context);
                        if (custom != null) return custom;
                    }
                }
                throw ParseError(errorPos, ExprRs.UnknownPropertyOrField, name, GetTypeName(type));
            }

            Expression e = member is PropertyInfo ? Expression.Property(instance, (PropertyInfo)member) : Expression.Field(instance, (FieldInfo)member);
            return Normalize(e, member);
        }

        /// <summary>
        /// Members are looked up on the type and, for interfaces, on the interfaces it extends.
        /// </summary>
        private static IEnumerable<MemberInfo> GetAllMembers(Type type, BindingFlags flags)
        {
            var types = new List<Type> { type };
            // GetMembers on an interface returns neither the members of the interfaces it extends
            // nor those of object, so both are added explicitly.
            if (type.IsInterface)
            {
                types.AddRange(type.GetInterfaces());
                types.Add(typeof(object));
            }
            // FlattenHierarchy adds the public static members of base classes.
            return types.SelectMany(t => t.GetMembers(flags | BindingFlags.FlattenHierarchy));
        }

        /// <summary>
        /// Applies the <see cref="ExpressionNormalizerAttribute"/>s of the member, in order.
        /// </summary>
        private Expression Normalize(Expression e, MemberInfo member)
        {
            // Inherited normalizer attributes apply too; each one receives the output of the
            // previous one.
            foreach (ExpressionNormalizerAttribute normalizer in member.GetCustomAttributes(typeof(ExpressionNormalizerAttribute), true))
            {
                e = normalizer.Normalize(e, context);
            }
            return e;
        }

        private Expression CallMethod(MethodInfo[] methods, Expression instance, Expression[] args, string name, Type type, int errorPos)
        {
            MethodInfo best = null;
            Expression[] bestArgs = null;
            int bestScore = -1;
            bool ambiguous = false;
            foreach (var method in methods)
            {
                var parameters = method.GetParameters();
                var promoted = PromoteArguments(parameters, args);
                // Skips overloads whose parameter count differs, that take ref or out parameters,
                // or whose arguments do not convert.
                if (promoted == null) continue;

                // Each argument scores 3 for its own type, 2 for an implicit conversion and 1 for a
                // constant that only fits; the best total wins.
                int score = 0;
                for (int i = 0; i < args.Length; i++)
                {
                    var parameterType = parameters[i].ParameterType;
                    // e.g. for f(1) with overloads f(int) and f(long), f(int) scores 3 and f(long)
                    // 2, so f(int) is chosen; two overloads tied at the top score are ambiguous.
                    score += args[i].Type == parameterType ? 3 : IsCompatibleWith(args[i].Type, parameterType) ? 2 : 1;
                }
                if (score == bestScore)
                {
                    ambiguous = true;
                }
                else if (score > bestScore)
                {
                    best = method;
                    bestArgs = promoted;
                    bestScore = score;
                    ambiguous = false;
                }
            }
            if (ambiguous)
                throw ParseError(errorPos, ExprRs.AmbiguousMethodInvocation, name, GetTypeName(type));
            if (best == null)
                throw ParseError(errorPos, ExprRs.NoApplicableMethod, name, GetTypeName(type));
            // A void method cannot give a value, so calling one is an error.
            if (best.ReturnType == typeof(void))
                throw ParseError(errorPos, ExprRs.MethodIsVoid, name, GetTypeName(type));

            Expression call = Expression.Call(instance, best, bestArgs);
            return Normalize(call, best);
        }

        private Expression[] PromoteArguments(ParameterInfo[] parameters, Expression[] args)
        {
            if (parameters.Length != args.Length) return null;
            var result = new Expression[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                var type = parameters[i].ParameterType;
                if (type.IsByRef) return null;
                // exact false here, so a real constant may narrow for an argument, e.g. 1.5 to a
                // float parameter, because it survives the round trip.
                result[i] = PromoteExpression(args[i], type, false);
                if (result[i] == null) return null;
            }
            return result;
        }

        private Expression ParseElementAccess(Expression expr)
        {
            int errorPos = token.pos;
            NextToken();
            Expression[] args = ParseArguments();
            ValidateToken(TokenId.CloseBracket, ExprRs.CloseBracketOrCommaExpected);
            NextToken();
            if (expr.Type.IsArray)
            {
                // Arrays must have one dimension and take one index that converts to int.
                if (expr.Type.GetArrayRank() != 1 || args.Length != 1)
                    throw ParseError(errorPos, ExprRs.CannotIndexMultiDimArray);
                Expression index = PromoteExpression(args[0], typeof(int), true);
                if (index == null)
                    throw ParseError(errorPos, ExprRs.InvalidIndex);
                return Expression.ArrayIndex(expr, index);
            }

            // Indexers are filtered by index count; the first whose parameters accept the
            // arguments is used, in reflection order, without scoring.
            var indexers = GetAllMembers(expr.Type, BindingFlags.Public | BindingFlags.Instance).OfType<PropertyInfo>()
                .Where(p => p.GetIndexParameters().Length == args.Length).ToArray();
            foreach (var indexer in indexers)
            {
                var promoted = PromoteArguments(indexer.GetIndexParameters(), args);
                if (promoted != null)
                {
                    // An indexer is read through its getter (a get_Item call), and the getter
                    // carries the normalizers.
                    MethodInfo getter = indexer.GetGetMethod();
                    return Normalize(Expression.Call(expr, getter, promoted), getter);
                }
            }
            throw ParseError(errorPos, ExprRs.NoApplicableIndexer, GetTypeName(expr.Type));
        }

        private static AggregateExpressionNormalizer.AggregateAttribute FindAggregate(string name)
        {
            // Matches the name without case against IEnumerableSignatures and returns the
            // aggregate attribute on that method, or null.
            var method = typeof(IEnumerableSignatures).GetMethods().FirstOrDefault(m => String.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
            return method == null ? null : (AggregateExpressionNormalizer.AggregateAttribute)method.GetCustomAttributes(typeof(AggregateExpressionNormalizer.AggregateAttribute), false).FirstOrDefault();
        }

        /// <summary>
        /// seq.Method(args): the arguments are parsed with 'it' bound to an element of the sequence.
        /// </summary>
        private Expression ParseAggregate(Expression instance, Type elementType, AggregateExpressionNormalizer.AggregateAttribute aggregate, int errorPos)
        {
            // A fresh element parameter is pushed as 'it', and the sequence is pushed with it.
            // Both are popped in finally, so nested aggregates see their own element and a parse
            // error leaves the stacks balanced.
            ParameterExpression it = Expression.Parameter(elementType, String.Empty);
            context.ItParameterStack.Push(it);
            context.AggregateExpressionStack.Push(instance);
            Expression[] args;
            try
            {
                args = ParseArgumentList();
            }
            finally
            {
                context.AggregateExpressionStack.Pop();
                context.ItParameterStack.Pop();
            }

            try
            {
                // An InvalidOperationException or ArgumentException from Normilize is reported as
                // no applicable aggregate, named after the attribute's class without Attribute.
                return aggregate.Normilize(instance, it, args, context);
            }
            catch (InvalidOperationException)
            {
                throw ParseError(errorPos, ExprRs.NoApplicableAggregate, aggregate.GetType().Name.Replace("Attribute", String.Empty));
            }
            catch (ArgumentException)
            {
                throw ParseError(errorPos, ExprRs.NoApplicableAggregate, aggregate.GetType().Name.Replace("Attribute", String.Empty));
            }
        }

        private Expression[] ParseArgumentList()
        {
            ValidateToken(TokenId.OpenParen, ExprRs.OpenParenExpected);
            NextToken();
            // An empty () gives no arguments instead of an expression-expected error.
            Expression[] args = token.id != TokenId.CloseParen ? ParseArguments() : new Expression[0];
            ValidateToken(TokenId.CloseParen, ExprRs.CloseParenOrCommaExpected);
            NextToken();
            return args;
        }

        private Expression[] ParseArguments()
        {
            var argList = new List<Expression>();
            while (true)
            {
                // Each argument is a full expression, conditional included.
                argList.Add(ParseExpression());
                if (token.id != TokenId.Comma) break;
                NextToken();
            }
            return argList.ToArray();
        }

        #endregion

        #region Conversions

        /// <summary>
        /// Converts expr to type when that is an implicit conversion (identity, reference, boxing,
        /// nullable lifting, numeric widening, null to a reference or nullable type, a numeric
        /// constant that fits). With exact false, a numeric constant may also narrow.
        /// </summary>
        private static Expression PromoteExpression(Expression expr, Type type, bool exact)
        {
            if (expr.Type == type) return expr;

            var ce = expr as ConstantExpression;
            // The untyped null converts to any reference or nullable type, never to a plain value
            // type.
            if (ce != null && IsNullLiteral(ce))
            {
                if (!type.IsValueType || IsNullableType(type))
                    return Expression.Constant(null, type);
                return null;
            }

            // Numeric constants are handled here so that literals can fit their targets; enum
            // targets are left out.
            if (ce != null && ce.Value != null && IsNumericType(ce.Type) && IsNumericType(type) && !IsEnumType(type))
            {
                var target = GetNonNullableType(type);
                if (IsCompatibleWith(ce.Type, type))
                    return Expression.Convert(expr, type);
                // An integer constant may become any numeric type it fits; a real constant only
                // another real type, and only for a method argument (not exact).
                if (GetNumericTypeKind(ce.Type) != 1 || ce.Type == typeof(char) || !exact && GetNumericTypeKind(target) == 1 && target != typeof(char))
                {
                    try
                    {
                        // Converts and converts back, and only an exact round trip counts. e.g.
                        // long 5 to int gives int 5, 300 to byte overflows and is refused, and 'a'
                        // to int gives 97.
                        var value = Convert.ChangeType(ce.Value, target, CultureInfo.InvariantCulture);
                        if (Convert.ChangeType(value, ce.Type, CultureInfo.InvariantCulture).Equals(ce.Value))
                            return Expression.Constant(value, type == target ? target : type);
                    }
                    catch (OverflowException) { }
                    catch (InvalidCastException) { }
                }
            }

            if (IsCompatibleWith(expr.Type, type))
            {
                // A value type on either side gets a Convert node for boxing, lifting or widening,
                // and so does a reference to object in exact mode.
                if (type.IsValueType || expr.Type.IsValueType || exact && type == typeof(object))
                    return Expression.Convert(expr, type);
                return expr.Type == type ? expr : Expression.Convert(expr, type);
            }
            return null;
        }

        private static bool IsCompatibleWith(Type source, Type target)
        {
            if (source == target) return true;
            // Reference targets take anything assignable, boxing included, e.g. int to object or
            // IComparable.
            if (!target.IsValueType) return target.IsAssignableFrom(source);
            Type st = GetNonNullableType(source);
            Type tt = GetNonNullableType(target);
            // A nullable source never converts to a non-nullable target, e.g. int? to int; int to
            // int? or long? is allowed.
            if (st != source && tt == target) return false;
            if (st == tt) return true;
            // Enums convert only to their own type or its nullable form.
            if (st.IsEnum || tt.IsEnum) return false;
            TypeCode sc = Type.GetTypeCode(st);
            TypeCode tc = Type.GetTypeCode(tt);
            // Widening by type code: e.g. Int32 goes to Int64, Single, Double or Decimal but never
            // to UInt32; Char, Double and Decimal widen to nothing here.
            switch (sc)
            {
                case TypeCode.SByte:
                    return tc == TypeCode.Int16 || tc == TypeCode.Int32 || tc == TypeCode.Int64 || tc == TypeCode.Single || tc == TypeCode.Double || tc == TypeCode.Decimal;
                case TypeCode.Byte:
                    return tc == TypeCode.Int16 || tc == TypeCode.UInt16 || tc == TypeCode.Int32 || tc == TypeCode.UInt32 || tc == TypeCode.Int64 || tc == TypeCode.UInt64 || tc == TypeCode.Single || tc == TypeCode.Double || tc == TypeCode.Decimal;
                case TypeCode.Int16:
                    return tc == TypeCode.Int32 || tc == TypeCode.Int64 || tc == TypeCode.Single || tc == TypeCode.Double || tc == TypeCode.Decimal;
                case TypeCode.UInt16:
                    return tc == TypeCode.Int32 || tc == TypeCode.UInt32 || tc == TypeCode.Int64 || tc == TypeCode.UInt64 || tc == TypeCode.Single || tc == TypeCode.Double || tc == TypeCode.Decimal;
                case TypeCode.Int32:
                    return tc == TypeCode.Int64 || tc == TypeCode.Single || tc == TypeCode.Double || tc == TypeCode.Decimal;
                case TypeCode.UInt32:
                    return tc == TypeCode.UInt32 || tc == TypeCode.Int64 || tc == TypeCode.UInt64 || tc == TypeCode.Single || tc == TypeCode.Double || tc == TypeCode.Decimal;
                case TypeCode.Int64:
                    return tc == TypeCode.Single || tc == TypeCode.Double || tc == TypeCode.Decimal;
                case TypeCode.UInt64:
                    return tc == TypeCode.Single || tc == TypeCode.Double || tc == TypeCode.Decimal;
                case TypeCode.Single:
                    return tc == TypeCode.Double;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Brings two numeric operands to one type, the wider of the two.
        /// </summary>
        private static bool PromoteNumeric(ref Expression left, ref Expression right)
        {
            // Non-numeric operands are left untouched and false is returned; callers then check
            // whether the types already match.
            if (!IsNumericType(left.Type) || !IsNumericType(right.Type)) return false;
            if (left.Type == right.Type) return true;
            bool nullable = IsNullableType(left.Type) || IsNullableType(right.Type);
            // Candidates go from narrowest to widest, and the first that both sides convert to
            // wins, e.g. short and uint meet at long. If either side is nullable, the candidates
            // are nullable too.
            foreach (var t in new[] { typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal) })
            {
                var type = nullable ? typeof(Nullable<>).MakeGenericType(t) : t;
                var l = PromoteExpression(left, type, true);
                var r = PromoteExpression(right, type, true);
                if (l != null && r != null)
                {
                    left = l;
                    right = r;
                    return true;
                }
            }
            return false;
        }

        private static Expression GenerateStringConcat(Expression left, Expression right)
        {
            // Boxing both sides lets string.Concat(object, object) take any operand; a null side
            // adds nothing.
            return Expression.Call(typeof(string).GetMethod("Concat", new[] { typeof(object), typeof(object) }),
                Expression.Convert(left, typeof(object)), Expression.Convert(right, typeof(object)));
        }

        private Exception IncompatibleOperandsError(string opName, Expression left, Expression right, int pos)
        {
            return ParseError(pos, ExprRs.IncompatibleOperands, opName, GetTypeName(left.Type), GetTypeName(right.Type));
        }

        #endregion

        #region Tokenizer

        private void SetTextPos(int pos)
        {
            // ch becomes '\0' at or past the end, which NextToken takes as the end of text.
            textPos = pos;
            ch = textPos < textLen ? text[textPos] : '\0';
        }

        private void NextChar()
        {
            // Never moves past textLen, so repeated calls at the end keep ch at '\0'.
            if (textPos < textLen) textPos++;
            ch = textPos < textLen ? text[textPos] : '\0';
        }

        private void NextToken()
        {
            while (Char.IsWhiteSpace(ch)) NextChar();
            TokenId t;
            // Start of the token, kept for its text and its error position.
            int tokenPos = textPos;
            switch (ch)
            {
                // Two-character operators are told apart by the character after the first, e.g. !=
                // against !.
                case '!':
                    NextChar();
                    if (ch == '=') { NextChar(); t = TokenId.ExclamationEqual; }
                    else t = TokenId.Exclamation;
                    break;
                case '%': NextChar(); t = TokenId.Percent; break;
                case '&':
                    NextChar();
                    if (ch == '&') { NextChar(); t = TokenId.DoubleAmphersand; }
                    else t = TokenId.Amphersand;
                    break;
                case '(': NextChar(); t = TokenId.OpenParen; break;
                case ')': NextChar(); t = TokenId.CloseParen; break;
                case '*': NextChar(); t = TokenId.Asterisk; break;
                case '+': NextChar(); t = TokenId.Plus; break;
                case ',': NextChar(); t = TokenId.Comma; break;
                case '-': NextChar(); t = TokenId.Minus; break;
                case '.': NextChar(); t = TokenId.Dot; break;
                case '/': NextChar(); t = TokenId.Slash; break;
                case ':': NextChar(); t = TokenId.Colon; break;
                case '<':
                    NextChar();
                    if (ch == '=') { NextChar(); t = TokenId.LessThanEqual; }
                    else if (ch == '>') { NextChar(); t = TokenId.LessGreater; }
                    else t = TokenId.LessThan;
                    break;
                case '=':
                    NextChar();
                    if (ch == '=') { NextChar(); t = TokenId.DoubleEqual; }
                    else t = TokenId.Equal;
                    break;
                case '>':
                    NextChar();
                    if (ch == '=') { NextChar(); t = TokenId.GreaterThanEqual; }
                    else t = TokenId.GreaterThan;
                    break;
                case '?':
                    NextChar();
                    if (ch == '?') { NextChar(); t = TokenId.DoubleQuestion; }
                    else if (ch == '.') { NextChar(); t = TokenId.QuestionDot; }
                    else if (ch == '[') { NextChar(); t = TokenId.QuestionOpenBracket; }
                    else t = TokenId.Question;
                    break;
                case '[': NextChar(); t = TokenId.OpenBracket; break;
                case ']': NextChar(); t = TokenId.CloseBracket; break;
                case '{': NextChar(); t = TokenId.OpenBrace; break;
                case '}': NextChar(); t = TokenId.CloseBrace; break;
                case '|':
                    NextChar();
                    // A single '|' is not an operator; only || is.
                    if (ch == '|') { NextChar(); t = TokenId.DoubleBar; }
                    else throw ParseError(textPos, ExprRs.InvalidCharacter, '|');
                    break;
                case '"':
                case '\'':
                    // A literal ends at its matching quote unless another quote follows at once,
                    // the doubled-quote escape, and scanning then goes on, e.g. "a""b" is one
                    // token; reaching the end first is an error.
                    char quote = ch;
                    do
                    {
                        NextChar();
                        while (textPos < textLen && ch != quote) NextChar();
                        if (textPos == textLen)
                            throw ParseError(textPos, ExprRs.UnterminatedStringLiteral);
                        NextChar();
                    } while (ch == quote);
                    t = TokenId.StringLiteral;
                    break;
                default:
                    // Names may start with $, _ or @, so $param and @input are single tokens, but
                    // may continue only with letters, digits and _.
                    if (Char.IsLetter(ch) || ch == '$' || ch == '_' || ch == '@')
                    {
                        do { NextChar(); } while (Char.IsLetterOrDigit(ch) || ch == '_');
                        t = TokenId.Identifier;
                        break;
                    }
                    if (Char.IsDigit(ch))
                    {
                        t = TokenId.IntegerLiteral;
                        do { NextChar(); } while (Char.IsDigit(ch));
                        // A '.' belongs to the number only when a digit follows, so 1.ToString()
                        // stays an integer followed by a dot.
                        if (ch == '.' && textPos + 1 < textLen && Char.IsDigit(text[textPos + 1]))
                        {
                            t = TokenId.RealLiteral;
                            NextChar();
                            do { NextChar(); } while (Char.IsDigit(ch));
                        }
                        // An exponent, e.g. 1e3 or 2.5E-2, makes the literal real and must have at
                        // least one digit.
                        if (ch == 'E' || ch == 'e')
                        {
                            t = TokenId.RealLiteral;
                            NextChar();
                            if (ch == '+' || ch == '-') NextChar();
                            if (!Char.IsDigit(ch))
                                throw ParseError(textPos, ExprRs.DigitExpected);
                            do { NextChar(); } while (Char.IsDigit(ch));
                        }
                        // A type suffix ends the literal and makes it real even without a dot or
                        // exponent, e.g. 5M is decimal 5.
                        if ("FfDdMm".IndexOf(ch) >= 0 && ch != '\0')
                        {
                            t = TokenId.RealLiteral;
                            NextChar();
                        }
                        break;
                    }
                    // Only the end of text gives End; any other unknown character, e.g. #, is an
                    // error.
                    if (textPos == textLen)
                    {
                        t = TokenId.End;
                        break;
                    }
                    throw ParseError(textPos, ExprRs.InvalidCharacter, ch);
            }
            token.id = t;
            // Token text is a slice of the source with quotes and suffixes included; the parse
            // methods strip them.
            token.text = text.Substring(tokenPos, textPos - tokenPos);
            token.pos = tokenPos;
        }

        private bool TokenIdentifierIs(string id)
        {
            // Word operators such as and, or, not and mod are ordinary identifier tokens,
            // recognised by their text in any case.
            return token.id == TokenId.Identifier && Is(token.text, id);
        }

        private static bool Is(string a, string b)
        {
            return String.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reports the message at the current token when it is not of the expected kind; the token
        /// is not consumed.
        /// </summary>
        private void ValidateToken(TokenId t, string errorMessage)
        {
            if (token.id != t)
                throw ParseError(token.pos, errorMessage);
        }

        private Exception ParseError(int pos, string format, params object[] args)
        {
            // The message is formatted with the current culture.
            return new ExpressionParseException(String.Format(CultureInfo.CurrentCulture, format, args), pos + offset);
        }

        /// <summary>
        /// A mutable struct held in the token field; ParseUnary edits its text and pos in place to
        /// fold a minus into a number.
        /// </summary>
        private struct Token
        {
            public TokenId id;
            public string text;
            public int pos;
        }

        private enum TokenId
        {
            Unknown,
            End,
            Identifier,
            StringLiteral,
            IntegerLiteral,
            RealLiteral,
            Exclamation,
            Percent,
            Amphersand,
            OpenParen,
            CloseParen,
            Asterisk,
            Plus,
            Comma,
            Minus,
            Dot,
            Slash,
            Colon,
            LessThan,
            Equal,
            GreaterThan,
            Question,
            OpenBracket,
            CloseBracket,
            OpenBrace,
            CloseBrace,
            Bar,
            ExclamationEqual,
            DoubleAmphersand,
            LessThanEqual,
            LessGreater,
            DoubleEqual,
            GreaterThanEqual,
            DoubleBar,
            DoubleQuestion,
            QuestionDot,
            QuestionOpenBracket
        }

        #endregion

        /// <summary>
        /// The aggregate methods a sequence offers in expressions; the attribute of each names the
        /// LINQ method it becomes.
        /// </summary>
        private interface IEnumerableSignatures
        {
            /// <summary>
            /// Only the names and attributes matter: FindAggregate matches a method name and reads
            /// its attribute, and the methods are never called.
            /// </summary>
            [AggregateExpressionNormalizer.Where] void Where();
            [AggregateExpressionNormalizer.SkipWhile] void SkipWhile();
            [AggregateExpressionNormalizer.TakeWhile] void TakeWhile();
            [AggregateExpressionNormalizer.Select] void Select();
            [AggregateExpressionNormalizer.SelectMany] void SelectMany();
            [AggregateExpressionNormalizer.OrderBy] void OrderBy();
            [AggregateExpressionNormalizer.OrderByDescending] void OrderByDescending();
            [AggregateExpressionNormalizer.GroupBy] void GroupBy();
            [AggregateExpressionNormalizer.Reverse] void Reverse();
            [AggregateExpressionNormalizer.Distinct] void Distinct();
            [AggregateExpressionNormalizer.Skip] void Skip();
            [AggregateExpressionNormalizer.Take] void Take();
            [AggregateExpressionNormalizer.ElementAt] void ElementAt();
            [AggregateExpressionNormalizer.FirstOrDefault] void FirstOrDefault();
            [AggregateExpressionNormalizer.LastOrDefault] void LastOrDefault();
            [AggregateExpressionNormalizer.Any] void Any();
            [AggregateExpressionNormalizer.All] void All();
            [AggregateExpressionNormalizer.Count] void Count();
            [AggregateExpressionNormalizer.LongCount] void LongCount();
            [AggregateExpressionNormalizer.Min] void Min();
            [AggregateExpressionNormalizer.Max] void Max();
            [AggregateExpressionNormalizer.Sum] void Sum();
            [AggregateExpressionNormalizer.Average] void Average();
            [AggregateExpressionNormalizer.StDev] void StDev();
            [AggregateExpressionNormalizer.StDevP] void StDevP();
            [AggregateExpressionNormalizer.Var] void Var();
            [AggregateExpressionNormalizer.VarP] void VarP();
            [AggregateExpressionNormalizer.ToArray] void ToArray();
        }
    }
}
