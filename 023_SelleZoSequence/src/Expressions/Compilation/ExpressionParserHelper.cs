/*
 * Evaluates a comparison operator on two boxed values at run time and returns the bool that
 * operator gives. Missing values are settled first: null and DBNull.Value both count as missing,
 * two missing values are equal, and a missing value is unequal to a present one. After that the
 * left operand's type, stripped of Nullable, picks the rule: case-insensitive text, one of three
 * numeric conversions or enums, DateTime, TimeSpan, Guid, and finally plain Equals.
 */
using System;
using System.Linq.Expressions;

namespace SelleZo.Sequence.Expressions.Compilation
{
    internal static class ExpressionParserHelper
    {
        private static bool InvokeObjectBinaryCall(Object obj1, Object obj2, ExpressionType exprType)
        {
            // Both missing: operators that include equality yield true and strict ones yield
            // false, so null == DBNull.Value and null <= null are true. Two DBNull.Value operands
            // do not match this test and go on to the type-based branches.
            if ((obj1 == null && obj2 == null) || (obj1 == DBNull.Value && obj2 == null) || (obj1 == null && obj2 == DBNull.Value))
                switch (exprType)
                {
                    case ExpressionType.Equal:
                    case ExpressionType.GreaterThanOrEqual:
                    case ExpressionType.LessThanOrEqual:
                        return true;
                    case ExpressionType.NotEqual:
                    case ExpressionType.GreaterThan:
                    case ExpressionType.LessThan:
                        return false;
                }

            // Exactly one side missing: the operands are unequal, and both strict orderings report
            // true, so 5 > null and 5 < null are each true while 5 >= null is false.
            if ((obj1 != null && obj1 != DBNull.Value && (obj2 == null || obj2 == DBNull.Value)) || ((obj1 == null || obj1 == DBNull.Value) && obj2 != null && obj2 != DBNull.Value))
                switch (exprType)
                {
                    case ExpressionType.Equal:
                    case ExpressionType.GreaterThanOrEqual:
                    case ExpressionType.LessThanOrEqual:
                        return false;
                    case ExpressionType.NotEqual:
                    case ExpressionType.GreaterThan:
                    case ExpressionType.LessThan:
                        return true;
                }

            // From here on the type of obj1 alone selects the comparison; obj2 is cast or
            // converted to match it.
            Type nonNullableType = ExpressionParser.GetNonNullableType(obj1.GetType());
            if (nonNullableType == typeof(string))
            {
                // The true argument makes the comparison ignore case, so "abc" == "ABC" is true
                // and "b" > "A" holds.
                int comparison = String.Compare((string)obj1, (string)obj2, true);
                switch (exprType)
                {
                    case ExpressionType.Equal:
                        return comparison == 0;
                    case ExpressionType.NotEqual:
                        return comparison != 0;
                    case ExpressionType.GreaterThan:
                        return comparison > 0;
                    case ExpressionType.GreaterThanOrEqual:
                        return comparison >= 0;
                    case ExpressionType.LessThan:
                        return comparison < 0;
                    case ExpressionType.LessThanOrEqual:
                        return comparison <= 0;
                }
            }
            // The kind picks the common type: kind 1 compares as Decimal, kind 2 as long, kind 3
            // as ulong; a result of zero or less skips the numeric branches.
            int numericTypeKind = ExpressionParser.GetNumericTypeKind(nonNullableType);
            if (numericTypeKind > 0)
            {
                if (numericTypeKind == 1)
                {
                    // Convert.ChangeType brings both operands to one type, so a right operand of
                    // another numeric type is converted too, e.g. 3.0 becomes Decimal 3.
                    Decimal left = (Decimal)Convert.ChangeType(obj1, typeof(Decimal));
                    Decimal right = (Decimal)Convert.ChangeType(obj2, typeof(Decimal));
                    switch (exprType)
                    {
                        case ExpressionType.Equal:
                            return left == right;
                        case ExpressionType.NotEqual:
                            return left != right;
                        case ExpressionType.GreaterThan:
                            return left > right;
                        case ExpressionType.GreaterThanOrEqual:
                            return left >= right;
                        case ExpressionType.LessThan:
                            return left < right;
                        case ExpressionType.LessThanOrEqual:
                            return left <= right;
                    }
                }
                if (numericTypeKind == 2)
                {
                    long left = (long)Convert.ChangeType(obj1, typeof(long));
                    long right = (long)Convert.ChangeType(obj2, typeof(long));
                    switch (exprType)
                    {
                        case ExpressionType.Equal:
                            return left == right;
                        case ExpressionType.NotEqual:
                            return left != right;
                        case ExpressionType.GreaterThan:
                            return left > right;
                        case ExpressionType.GreaterThanOrEqual:
                            return left >= right;
                        case ExpressionType.LessThan:
                            return left < right;
                        case ExpressionType.LessThanOrEqual:
                            return left <= right;
                    }
                }
                // Enums share the unsigned path: both values are converted to ulong and compared
                // numerically.
                if (numericTypeKind == 3 || ExpressionParser.IsEnumType(nonNullableType))
                {
                    ulong left = (ulong)Convert.ChangeType(obj1, typeof(ulong));
                    ulong right = (ulong)Convert.ChangeType(obj2, typeof(ulong));
                    switch (exprType)
                    {
                        case ExpressionType.Equal:
                            return left == right;
                        case ExpressionType.NotEqual:
                            return left != right;
                        case ExpressionType.GreaterThan:
                            return left > right;
                        case ExpressionType.GreaterThanOrEqual:
                            return left >= right;
                        case ExpressionType.LessThan:
                            return left < right;
                        case ExpressionType.LessThanOrEqual:
                            return left <= right;
                    }
                }
            }
            // DateTime and TimeSpan use their own operators; obj2 must unbox to the same type as
            // obj1.
            if (nonNullableType == typeof(DateTime))
            {
                DateTime left = (DateTime)obj1;
                DateTime right = (DateTime)obj2;
                switch (exprType)
                {
                    case ExpressionType.Equal:
                        return left == right;
                    case ExpressionType.NotEqual:
                        return left != right;
                    case ExpressionType.GreaterThan:
                        return left > right;
                    case ExpressionType.GreaterThanOrEqual:
                        return left >= right;
                    case ExpressionType.LessThan:
                        return left < right;
                    case ExpressionType.LessThanOrEqual:
                        return left <= right;
                }
            }
            if (nonNullableType == typeof(TimeSpan))
            {
                TimeSpan left = (TimeSpan)obj1;
                TimeSpan right = (TimeSpan)obj2;
                switch (exprType)
                {
                    case ExpressionType.Equal:
                        return left == right;
                    case ExpressionType.NotEqual:
                        return left != right;
                    case ExpressionType.GreaterThan:
                        return left > right;
                    case ExpressionType.GreaterThanOrEqual:
                        return left >= right;
                    case ExpressionType.LessThan:
                        return left < right;
                    case ExpressionType.LessThanOrEqual:
                        return left <= right;
                }
            }
            // Guid answers only Equal here; any other operator reaches the exception below.
            if (nonNullableType == typeof(Guid))
            {
                Guid left = (Guid)obj1;
                Guid right = (Guid)obj2;
                if (exprType == ExpressionType.Equal)
                    return left == right;
            }
            // Any operator other than Equal that no branch has answered is rejected, naming the
            // operator and both operand types.
            if (exprType != ExpressionType.Equal)
                throw new Exception(string.Format("Expression Type '{0}' cannot be applied to operands of type '{1}' and {2}", exprType, obj1.GetType(), obj2.GetType()));

            // Remaining Equal cases defer to obj1's own Equals override.
            return obj1.Equals(obj2);
        }
    }
}
