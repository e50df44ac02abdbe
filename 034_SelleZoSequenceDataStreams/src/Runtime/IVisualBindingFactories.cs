/*
 * Internal lookup that returns the IVisualBindingFactory matched to both a visual type and a
 * descriptor type.
 */
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Runtime;
using System;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    interface IVisualBindingFactories
    {
        
        IVisualBindingFactory GetFactory(Type visualType, Type DescriptorType);
    }
}
