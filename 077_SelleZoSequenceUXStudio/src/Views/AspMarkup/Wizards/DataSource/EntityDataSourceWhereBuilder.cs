using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.UI.Design;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
    /// <summary>
    /// Reads a data source's where clause into the where page's statement, and lists the fields the
    /// page offers. The page writes statements as "Field op @Parameter" joined by " &amp;&amp; "
    /// (EntityDataSourceWhereStatement.ToString); that is the form read back.
    /// </summary>
    internal sealed class EntityDataSourceWhereBuilder
    {
        private static readonly Regex ExpressionPattern = new Regex(@"^\s*(?<field>[A-Za-z_][A-Za-z0-9_]*)\s*(?<op>==|=|!=|<>|<=|>=|<|>)\s*@(?<param>[A-Za-z_][A-Za-z0-9_]*)\s*$");

        /// <summary>
        /// The statement of a where clause, with its parameters; null when the clause is not of the
        /// page's form or names a parameter the data source lacks.
        /// </summary>
        internal static EntityDataSourceWhereStatement MakeWhereStatement(string whereClause, ParameterCollection parameters)
        {
            var statement = new EntityDataSourceWhereStatement();
            foreach (string part in whereClause.Split(new[] { "&&" }, StringSplitOptions.None))
            {
                Match match = ExpressionPattern.Match(part);
                if (!match.Success)
                {
                    return null;
                }
                string parameterName = match.Groups["param"].Value;
                Parameter parameter = parameters.Cast<Parameter>().FirstOrDefault(p => string.Equals(p.Name, parameterName, StringComparison.OrdinalIgnoreCase));
                if (parameter == null)
                {
                    return null;
                }
                statement.Add(new EntityDataSourceWhereExpression(match.Groups["field"].Value, match.Groups["op"].Value, parameterName));
                statement.Parameters.Add(parameter);
            }
            return statement;
        }

        /// <summary>The fields of the data source's view, with their types.</summary>
        internal static List<EntityDataSourceWhereField> GetWhereFields(EntityDataSourceDesigner designer)
        {
            IDataSourceViewSchema schema = designer.GetView(string.Empty).Schema;
            return schema.GetFields().Select(f => new EntityDataSourceWhereField { Name = f.Name, Type = f.DataType }).ToList();
        }
    }
}
