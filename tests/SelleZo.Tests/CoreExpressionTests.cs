/*
 * Tests the expression language from end to end. SqExpression.Object takes expression text, and
 * Invoke evaluates it, with or without named parameters. Parse reports a syntax error with its
 * character position, and a timer expression turns an interval and a unit into a TimeSpan.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using Xunit;

namespace SelleZo.Tests
{
    public class CoreExpressionTests
    {
        [Fact]
        public void ObjectExpressionIsCompiledAndEvaluated()
        {
            // 2 * (3 + 4) is 14, so ">= 14" holds, and "!false" is true; IIF therefore returns
            // "yes".
            var expression = SqExpression.Object("IIF(2 * (3 + 4) >= 14 and !false, \"yes\", \"no\")");

            Assert.Equal("yes", expression.Invoke<string>());
        }

        [Fact]
        public void NamedParametersAndAggregatesAreEvaluated()
        {
            var parameters = new SqExpressionParameters(new Dictionary<string, object>
            {
                { "items", new[] { 1, 2, 3, 4 } },
                { "factor", 10 },
            });

            // "$" marks a parameter and "it" is the current element. Items above 2 are 3 and 4,
            // which sum to 7; multiplied by factor 10 this gives 70.
            var expression = SqExpression.Object("$items.Where(it > 2).Sum() * $factor");

            Assert.Equal(70, expression.Invoke<int>(parameters));
        }

        [Fact]
        public void ValueComparedWithDatabaseNullIsNotEqual()
        {
            var parameters = new SqExpressionParameters(new Dictionary<string, object>
            {
                { "items", new object[] { "a", DBNull.Value } },
            });

            // DBNull is expected to compare unequal to "a", so only the first element counts and
            // the result is 1.
            var expression = SqExpression.Object("$items.Where(\"a\" = it).Count()");

            Assert.Equal(1, expression.Invoke<int>(parameters));
        }

        [Fact]
        public void ParseErrorReportsMessageAndPosition()
        {
            // "1 + " is four characters long; the missing operand is reported at position 4, the
            // end of the text.
            var error = Assert.Throws<ExpressionParseException>(() => SqExpression.Object("1 + ").Parse());

            Assert.Equal("Expression expected.", error.Message);
            Assert.Equal(4, error.Position);
        }

        [Fact]
        public void UnknownMemberIsAParseError()
        {
            var error = Assert.Throws<ExpressionParseException>(() => SqExpression.Object("rt.NoSuchMember").Parse());

            // Position 3 is just after "rt.", where the unknown member name starts.
            Assert.Equal(3, error.Position);
        }

        [Fact]
        public void TimerExpressionGivesItsInterval()
        {
            var timer = new StandardTimerExpression { Interval = 5, TimeUnits = TimerExpressionUnits.Hours };

            Assert.Equal(TimeSpan.FromHours(5), timer.InvokeInterval());
        }
    }
}
