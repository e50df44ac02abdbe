/*
 * Converts a data view's where clause between its saved text and the term objects that the visual
 * filter editors work with. The VisualWhereStatement constructor splits the clause on "&&" and
 * matches each piece against ComparisonTerm or MethodTerm. It keeps only the terms whose parameter
 * is among the where-parameters and takes each term's TypeKind from the query's element members
 * or, failing that, from its parameters. A term can yield a ParameterFilterAssignment that says
 * where its parameter's value comes from, and ToString on a term or statement writes the clause
 * back in the same shape. Comparisons is the name-to-symbol table that both directions share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// The where clause the visual filter editors write for a data view: each filter row is one term
    /// "Field op @name" (or "Field.Contains(@name)" and the like), the terms joined with "&&", each with a
    /// where-parameter of the same name that gives its value. These are the operators' spellings and the
    /// patterns a saved term is read back with.
    /// </summary>
    public static class WhereExpressionBuilder
    {
        /// <summary>
        /// Each pair is an operator name, which matches a VisualWhereOperators member, and its
        /// symbol. Parsing looks a pair up by symbol (index 1) and writing looks it up by name
        /// (index 0).
        /// </summary>
        internal static readonly string[][] Comparisons =
        {
            new[] { "EQ", "==" }, new[] { "NE", "!=" }, new[] { "GE", ">=" }, new[] { "LE", "<=" }, new[] { "GT", ">" }, new[] { "LT", "<" }
        };

        internal static readonly Regex ComparisonTerm = new Regex(@"^\(?\s*(?<field>[\w\.]+)\s*(?<op>==|!=|>=|<=|>|<)\s*@(?<name>\w+)\s*\)?$");

        internal static readonly Regex MethodTerm = new Regex(@"^\(?\s*(?<field>[\w\.]+)\.(?<op>Contains|StartsWith|EndsWith)\(\s*@(?<name>\w+)\s*\)\s*\)?$");

    }
}

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    /// <summary>
    /// One filter row of a visual: the query field, the operator, the where-parameter's name and where its
    /// value comes from.
    /// </summary>
    [Serializable]
    public sealed class ParameterFilterAssignment
    {
        /// <summary>
        /// The where-parameter's name, without the @.
        /// </summary>
        public string Name { get; set; }

        public string FieldName { get; set; }

        /// <summary>
        /// The operator's name as VisualWhereOperators spells it (e.g. "GE" or "Contains"), not its
        /// symbol.
        /// </summary>
        public string Operator { get; set; }

        public EntityTypeKind TypeKind { get; set; }

        public bool Valid { get; set; }

        public bool Use { get; set; }

        public VisualSourceType SourceType { get; set; }

        /// <summary>
        /// Set by GetParameterFilter to the expression's text, or "null" when there is no
        /// expression, or to the request parameter name for dashboard filter and context sources.
        /// </summary>
        public string Value { get; set; }
    }


    /// <summary>
    /// Holds the term and statement types that turn a where clause into filter rows and back into
    /// text.
    /// </summary>
    public static class VisualWhereExpressionBuilder
    {
        /// <summary>
        /// The names a term's Operator may hold. The six comparison names must also appear as first
        /// entries in WhereExpressionBuilder.Comparisons, or the First lookup in ToString throws.
        /// </summary>
        public enum VisualWhereOperators
        {
            EQ,
            NE,
            GT,
            GE,
            LT,
            LE,
            Contains,
            StartsWith,
            EndsWith
        }

        /// <summary>
        /// One term of the where clause.
        /// </summary>
        [Serializable]
        public sealed class VisualWhereExpression
        {
            /// <summary>
            /// Stores the values as given. ToString writes an Operator it can't parse as EQ.
            /// </summary>
            public VisualWhereExpression(string fieldName, string op, string parameterName)
            {
                FieldName = fieldName;
                Operator = op;
                ParameterName = parameterName;
            }

            public string FieldName { get; private set; }

            public string Operator { get; private set; }

            public string ParameterName { get; private set; }

            /// <summary>
            /// Settable after construction because the parsing constructor fills it from the query
            /// once the term exists. It keeps its default when no member or parameter matches.
            /// </summary>
            public EntityTypeKind TypeKind { get; set; }

            /// <summary>
            /// The filter row this term and its where-parameter stand for.
            /// </summary>
            public ParameterFilterAssignment GetParameterFilter(Parameter parameter)
            {
                // Rows built from a term are always marked used and valid. SourceType and Value
                // are set below from the parameter's runtime type.
                var assignment = new ParameterFilterAssignment
                {
                    Name = ParameterName,
                    FieldName = FieldName,
                    Operator = Operator,
                    TypeKind = TypeKind,
                    Use = true,
                    Valid = true
                };

                // The first matching branch wins. A null parameter, or one of none of these types,
                // leaves SourceType and Value at their defaults.
                if (parameter is ExpressionParameter)
                {
                    SqExpression expression = ((ExpressionParameter)parameter).Expression;
                    // A missing expression is recorded as source None with the literal text "null"
                    // as its value.
                    assignment.SourceType = expression == null ? VisualSourceType.None : VisualSourceType.Expression;
                    assignment.Value = expression == null ? "null" : expression.ToString();
                }
                else if (parameter is DashboardFilterParameter)
                {
                    assignment.SourceType = VisualSourceType.DashboardFilter;
                    assignment.Value = ((DashboardFilterParameter)parameter).RequestParameterName;
                }
                else if (parameter is RequestParameter)
                {
                    assignment.SourceType = VisualSourceType.Context;
                    assignment.Value = ((RequestParameter)parameter).RequestParameterName;
                }

                return assignment;
            }

            public override string ToString()
            {
                VisualWhereOperators op;
                // The parse is case-sensitive, so an unknown, null or differently cased Operator
                // such as "contains" is written as an equality comparison.
                if (!Enum.TryParse(Operator, out op))
                {
                    op = VisualWhereOperators.EQ;
                }

                switch (op)
                {
                    case VisualWhereOperators.Contains:
                    case VisualWhereOperators.StartsWith:
                    case VisualWhereOperators.EndsWith:
                        // For example, field "Name", op StartsWith and parameter "p" give
                        // "Name.StartsWith(@p)", which MethodTerm reads back.
                        return FieldName + "." + op + "(@" + ParameterName + ")";
                    default:
                        // Looks the symbol up by name, so GE with field "Total" and parameter
                        // "min" gives "Total >= @min", the shape ComparisonTerm reads back.
                        return FieldName + " " + WhereExpressionBuilder.Comparisons.First(c => c[0] == op.ToString())[1] + " @" + ParameterName;
                }
            }
        }

        /// <summary>
        /// The terms of a data view's where clause; <see cref="ToString"/> gives the clause.
        /// </summary>
        [Serializable]
        public sealed class VisualWhereStatement : List<VisualWhereExpression>
        {
            public VisualWhereStatement()
            {
            }

            /// <summary>
            /// Reads the terms of a saved where clause that have a where-parameter; the query gives each
            /// field's type.
            /// </summary>
            public VisualWhereStatement(string where, IEnumerable<Parameter> whereParameters, EntityQuery query)
            {
                // A null, empty or blank clause yields an empty statement.
                if (string.IsNullOrWhiteSpace(where))
                {
                    return;
                }

                // Parameter names are compared ordinally and case-sensitively. With a null
                // parameter list no term is kept.
                var names = new HashSet<string>((whereParameters ?? Enumerable.Empty<Parameter>()).Select(p => p.Name), StringComparer.Ordinal);
                // Splits on every "&&" regardless of parentheses or quotes, so each piece must be
                // one whole term. Empty pieces from doubled separators are dropped.
                foreach (string part in where.Split(new[] { "&&" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string term = part.Trim();
                    // The comparison pattern is tried first, and the method pattern only when it
                    // fails.
                    Match match = WhereExpressionBuilder.ComparisonTerm.Match(term);
                    string op = null;
                    if (match.Success)
                    {
                        // Turns the matched symbol back into its name, e.g. "!=" into "NE". The
                        // regex admits only symbols that are in the table.
                        op = WhereExpressionBuilder.Comparisons.First(c => c[1] == match.Groups["op"].Value)[0];
                    }
                    else
                    {
                        match = WhereExpressionBuilder.MethodTerm.Match(term);
                        if (match.Success)
                        {
                            op = match.Groups["op"].Value;
                        }
                    }

                    // Terms that match neither pattern, or whose parameter isn't in
                    // whereParameters, are skipped, so ToString later writes only the kept terms.
                    if (op == null || !names.Contains(match.Groups["name"].Value))
                    {
                        continue;
                    }

                    var expression = new VisualWhereExpression(match.Groups["field"].Value, op, match.Groups["name"].Value);
                    // The field name, dots included, must equal a member name exactly. A null
                    // anywhere in the query chain just skips that source.
                    EntityProperty member = query?.ElementType?.Members?.FirstOrDefault(m => m.Name == expression.FieldName);
                    if (member != null)
                    {
                        expression.TypeKind = member.TypeKind;
                    }
                    else
                    {
                        EntityParameter parameter = query?.Parameters?.FirstOrDefault(m => m.Name == expression.FieldName);
                        if (parameter != null)
                        {
                            expression.TypeKind = parameter.TypeKind;
                        }
                    }

                    Add(expression);
                }
            }

            public override string ToString()
            {
                // An empty statement gives an empty string.
                return string.Join(" && ", this.Select(e => e.ToString()));
            }
        }
    }
}
