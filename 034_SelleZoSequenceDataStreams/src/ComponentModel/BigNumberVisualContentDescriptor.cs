/*
 * Supplies the fixed name "bigNumber" for this partial visual content descriptor.
 */
namespace SelleZo.Sequence.DataStreams.ComponentModel
{
    public sealed partial class BigNumberVisualContentDescriptor : IVisualContentDescriptor
    {
        public string Name => "bigNumber";
    }
}
