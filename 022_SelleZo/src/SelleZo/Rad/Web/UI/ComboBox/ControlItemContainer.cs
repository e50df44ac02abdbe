namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Base of the data-bound controls that hold a list of items (the combo box): the fields of the
    /// data source that give an item its text and its value. 080's item container
    /// designer adapter reads both fields; 047's list items editor opens its item editor for a
    /// property of a control whose base class is this one.
    /// </summary>
    public abstract class ControlItemContainer : RadDataBoundControl
    {
        /// <summary>The data source field bound to each item's text.</summary>
        public abstract string DataTextField { get; set; }

        /// <summary>The data source field bound to each item's value.</summary>
        public abstract string DataValueField { get; set; }
    }
}
