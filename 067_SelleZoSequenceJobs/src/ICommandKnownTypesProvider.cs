/*
 * Exposes a set of command types as a sequence of Type.
 */
namespace SelleZo.Sequence.Jobs
{
    using System;
    using System.Collections.Generic;

    public interface ICommandKnownTypesProvider
    {
        IEnumerable<Type> Commands { get; }
    }
}
