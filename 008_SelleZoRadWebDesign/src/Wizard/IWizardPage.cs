namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// A page of a control wizard (<see cref="WizardTabControl"/>): the wizard calls Initialize when
    /// it opens, so the page reads the designed control, and Save when the changes are applied, so
    /// the page writes them back to the control.
    /// </summary>
    public interface IWizardPage
    {
        void Initialize();

        void Save();
    }
}
