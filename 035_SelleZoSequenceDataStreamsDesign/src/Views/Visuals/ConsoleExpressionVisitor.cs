/*
 * Writes an expression tree to the console in infix form. Each binary node is wrapped in
 * parentheses around its left operand, a sign and its right operand. Constants print their value
 * and parameters print their name.
 */
using System;
using System.Linq.Expressions;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{    
    class ConsoleExpressionVisitor : ExpressionVisitor
    {

        protected override Expression VisitBinary(BinaryExpression node)
        {
            Console.Write("(");
            this.Visit(node.Left);
            // Only Add and Divide write a sign. For other node types the operands are written side
            // by side, so x - 1 prints as (x1).
            switch (node.NodeType)
            {
                case ExpressionType.Add:
                    Console.Write(" + ");
                    break;
                case ExpressionType.Divide:
                    Console.Write(" / ");
                    break;
            }
            this.Visit(node.Right);
            Console.Write(")");
            // Returning each node unchanged means nothing is rewritten. For example, (x + 2) / y
            // prints as ((x + 2) / y).
            return node;
        }

        protected override Expression VisitConstant(ConstantExpression node)
        {
            Console.Write(node.Value);
            return node;
        }

        protected override Expression VisitParameter(ParameterExpression node)
        {
            Console.Write(node.Name);
            return node;
        }

    }
}
