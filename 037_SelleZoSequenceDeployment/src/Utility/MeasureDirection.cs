/*
 * Axis along which something is measured: horizontal or vertical.
 */
namespace SelleZo.Sequence.Deployment.Utility
{
    internal enum MeasureDirection { Horizontal, Vertical }
}
