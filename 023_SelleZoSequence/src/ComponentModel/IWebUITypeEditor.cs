/*
 * Image alignment choices on each axis, and a web type editor that builds a value-editing control
 * from a type descriptor context.
 */
using System.ComponentModel;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.ComponentModel
{
    public enum ImageHorizontalAlignment
    {
        Left,
        Center,
        Right
    }

    public enum ImageVerticalAlignment
    {
        Top,
        Middle,
        Bottom
    }

    public interface IWebUITypeEditor
    {
        object CreateValueControl(ITypeDescriptorContext context);
    }
}
