using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// The grid editor the grid's property page controls work in: the grid, its designer, the
    /// table view and settings being edited, and the loading and dirty state of the page.
    /// </summary>
    internal interface IGridEditorForm
    {
        RadGrid ComponentToEdit { get; }

        RadGridDesigner RadGridDesignerInstance { get; }

        GridTableView CurrTableView { get; }

        EditObject CurrEditObject { get; }

        void EnterLoadingMode();

        void ExitLoadingMode();

        bool IsLoading();

        void SetDirty();
    }
}
