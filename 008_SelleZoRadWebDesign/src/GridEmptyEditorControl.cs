using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// will be used when the dialogs are not created and we still need empty user controls to avoid NRE.
    /// </summary>
    internal class GridEmptyEditorControl : UserControl, IGridPropertyPageControl
    {
        /// <summary>
        /// Stored only; nothing in this class reads it.
        /// </summary>
        private IGridEditorForm _editorForm;

        public GridEmptyEditorControl()
        {
        }

        #region IGridPropertyPageControl
        public void SetGridEditor( IGridEditorForm editorForm )
        {
            _editorForm = editorForm;
        }
        public void SaveComponent()
        {
        }
        /// <summary>
        /// Initialize the control
        /// </summary>
        public void LoadComponent()
        {
        }
        public void ChangesApplied()
        {
        }
        public UserControl GetControl()
        {
            return this;
        }
        /// <summary>
        /// Always reports the first activation.
        /// </summary>
        public bool IsFirstActivate()
        {
            return true;
        }
        #endregion
    }
}
