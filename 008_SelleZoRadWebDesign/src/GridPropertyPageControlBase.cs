/*
 * Base class for the grid editor's WinForms property pages. It returns itself as the page control
 * and keeps the editor form it is given. Save, load and apply are left as empty virtual hooks for
 * subclasses.
 */
using System.Windows.Forms;
using System.Web.UI.WebControls;
using System.ComponentModel;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Keeps this base control out of the designer toolbox.
    /// </summary>
    [ToolboxItem(false)]
    internal class GridPropertyPageControlBase : UserControl, IGridPropertyPageControl
    {
        private IGridEditorForm _gridEditor;

        public virtual UserControl GetControl()
        {
            return this;
        }

        public virtual IGridEditorForm GridEditor
        {
            get
            {
                // If no editor form was set and the parent is a GridBaseDataListPage, a
                // GridFakeEditorForm over that page is created once and cached. With any other
                // parent the result is null.
                if ( _gridEditor == null && this.Parent is GridBaseDataListPage )
                    _gridEditor = new GridFakeEditorForm(this.Parent as GridBaseDataListPage);

                return _gridEditor;
            }
        }

        public virtual void SetGridEditor( IGridEditorForm gridEditor )
        {
            _gridEditor = gridEditor;
        }

        public virtual void SaveComponent()
        {
        }

        public virtual void LoadComponent()
        {
        }

        public virtual void ChangesApplied()
        {
        }

        public bool IsFirstActivate()
        {
            return true;
        }
    }
}
