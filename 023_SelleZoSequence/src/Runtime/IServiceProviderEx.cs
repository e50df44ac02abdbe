/*
 * Adds a generic GetService<T> to IServiceProvider, so callers pass no Type and need no cast.
 */
using System;

namespace SelleZo.Sequence.Runtime
{    
    public interface IServiceProviderEx : IServiceProvider
    {
        T GetService<T>();
    }
}
