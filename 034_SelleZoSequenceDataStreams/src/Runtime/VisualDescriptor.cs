/*
 * Pairs a visual with the data stream descriptor it belongs to and supplies the visual's binding.
 * The binding is created on first use by an IVisualBindingFactory obtained through GetService on
 * this descriptor.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    using SelleZo.Sequence.DataStreams.Extensibility.ServerSide;
    using SelleZo.Sequence.Utility;
    using System;

    public sealed class VisualDescriptor
    {
        Lazy<IVisualBinding> visualTemplate;

        public VisualDescriptor(Visual visual, DataStreamDescriptor dataStreamDescriptor)
        {
            Guard.ArgumentNotNull(nameof(visual), visual);
            Guard.ArgumentNotNull(nameof(dataStreamDescriptor), dataStreamDescriptor);

            this.DataStreamDescriptor = dataStreamDescriptor;
            this.Visual = visual;
            // ExecutionAndPublication makes the factory run at most once, so every reader of
            // VisualBinding gets the same binding object.
            this.visualTemplate = new Lazy<IVisualBinding>(() => CreateVisualBinding(), System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);
        }

        internal DataStreamDescriptor DataStreamDescriptor { get; }

        internal Visual Visual { get; }

        public IDataStreamElementBinding VisualBinding
        {
            get
            {
                return visualTemplate.Value;
            }
        }

        private IVisualBinding CreateVisualBinding()
        {
            return this.GetService<IVisualBindingFactory>().CreateBinding(this);
        }
    }
}
