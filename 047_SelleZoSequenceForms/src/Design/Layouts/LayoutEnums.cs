/*
 * Internal enums for layouts: the direction, the mode, and the HTML element kind of a layout row
 * or of a section row.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    internal enum LayoutDirection
    {
        LeftToRight,
        RightToLeft
    }

    internal enum LayoutMode
    {
        Default,
        Fixed,
        Fluid
    }

    internal enum LayoutRowHtmlElementType
    {
        Unknown,
        Header,
        Section,
        PlaceHolder,
        Footer
    }

    internal enum SectionRowHtmlElementType
    {
        Unknown,
        Header,
        Body
    }
}
