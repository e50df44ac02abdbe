using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Editor form over a base data list page, used in place of the user controls.
    /// </summary>
    internal class GridFakeEditorForm : IGridEditorForm
    {
        /// <summary>
        ///  Keeps a reference to the parent page used by GridFakeEditorForm
        /// </summary>
        GridBaseDataListPage _page;

        /// <summary>
        /// GridFakeEditorForm Class Constructor
        /// </summary>
        /// <param name="parentPage">The parentPage object</param>
        public GridFakeEditorForm( GridBaseDataListPage parentPage )
        {
            // Every member of this form forwards to this page or to the grid returned by the page.
            _page = parentPage;
        }
        #region IGridEditorForm
        /// <summary>
        ///   The component that is being designed
        /// </summary>
        public RadGrid ComponentToEdit
        {
            get
            {
                // The cast throws if the page's base control is not a RadGrid.
                return (RadGrid)_page.GetBaseControl();
            }
        }

        /// <summary>
        /// Gets an instance of the RadGridDesigner.
        /// </summary>
        public RadGridDesigner RadGridDesignerInstance
        {
            get
            {
                return _page.GetBaseDesigner();
            }
        }

        /// <summary>
        /// Gets the current table view in the edit form
        /// </summary>
        public GridTableView CurrTableView
        {
            get
            {
                // Always the master table view; no other table view is ever current.
                return ComponentToEdit.MasterTableView;
            }
        }

        /// <summary>
        /// Gets the current EditObject in the edit form
        /// </summary>
        public EditObject CurrEditObject
        {
            get
            {
                // A new wrapper is built on every read, so two reads never return the same
                // instance.
                return new EditObjectFromRadGrid(this.ComponentToEdit);
            }
        }

        /// <summary>
        /// Is executed at the beginning of a load operation.
        /// </summary>
        public void EnterLoadingMode()
        {
            _page.EnterLoadingMode();
        }

        /// <summary>
        /// Is executed at the end of a complex update resp. loading operation.
        /// </summary>
        public void ExitLoadingMode()
        {
            _page.ExitLoadingMode();
        }

        /// <summary>
        /// Finds if we are in loading mode
        /// </summary>
        public bool IsLoading()
        {
            return _page.IsLoading();
        }

        /// <summary>
        /// Set Dirty Flag.
        /// </summary>
        public void SetDirty()
        {
            _page.SetDirty();
        }
        #endregion
    }
}
