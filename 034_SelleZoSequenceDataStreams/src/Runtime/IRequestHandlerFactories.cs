/*
 * Internal lookup returning a factory of type T for a model type and an untyped descriptor.
 */
using SelleZo.Sequence.Runtime;
using System;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    interface IRequestHandlerFactories<T>
    {
        T GetFactory(Type modelType, Object descriptor);
    }
}
