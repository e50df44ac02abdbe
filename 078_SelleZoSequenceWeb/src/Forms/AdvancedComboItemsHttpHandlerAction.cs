/*
 * Lists the two actions, GetItems and CheckItem, named for an advanced combo items handler.
 */
namespace SelleZo.Sequence.Web.Forms
{
    enum AdvancedComboItemsHttpHandlerAction
    {
        GetItems,
        CheckItem
    }
}
