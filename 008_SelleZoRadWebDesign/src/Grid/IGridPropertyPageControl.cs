using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// A property page control of the grid editor: given the editor, it loads the grid's settings
    /// into its fields and saves them back.
    /// </summary>
    internal interface IGridPropertyPageControl
    {
        void SetGridEditor(IGridEditorForm gridEditor);

        void SaveComponent();

        void LoadComponent();

        void ChangesApplied();

        UserControl GetControl();

        bool IsFirstActivate();
    }
}
