/*
 * Offset into the loader's text, held in a public mutable field of a class, so every holder of the
 * same instance sees a change to it. ToString uses the invariant culture.
 */
using System.Globalization;

namespace SelleZo.Sequence.Forms.Design.Asp
{
    internal sealed class AspTextPosition
    {
        internal int Offset;

        internal AspTextPosition(int offset)
        {
            Offset = offset;
        }

        public override string ToString()
        {
            return Offset.ToString(CultureInfo.InvariantCulture);
        }
    }
}
