/*
 * Predicate a caller supplies to decide whether a given Type counts as well known.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Expressions.Compilation
{
	public interface IWellKnownTypeFilter
    {
        bool IsWellKnownType(Type type);
    }
}
