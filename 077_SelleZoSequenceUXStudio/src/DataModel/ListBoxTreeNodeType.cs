/*
 * Defines the three list box tree node kinds, numbered from one.
 */
namespace SelleZo.Sequence.UXStudio.DataModel
{
    public enum ListBoxTreeNodeType
    {
        Query = 1,
        Template = 2,
        Property = 3
    }
}
