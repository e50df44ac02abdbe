/*
 * Layout column kinds: Default, which is the zero value, or a vertical or horizontal control
 * group.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    public enum ColumnType
    {
        Default,
        ControlGroupVertical,
        ControlGroupHorizontal
    }
}
