using System;
using System.Linq.Expressions;

using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.Expressions.Compilation
{
    /// <summary>
    /// DbTableDataExpressionAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class DbTableDataExpressionAttribute : Attribute
    {
        // Methods
        public DbTableDataExpressionAttribute()
        {
        }
    }
}
