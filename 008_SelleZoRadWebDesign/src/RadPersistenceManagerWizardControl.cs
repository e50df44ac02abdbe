/*
 * Base page for the persistence manager's wizard: Save is a virtual no-op that derived pages
 * override, and Initialize does nothing.
 */
#region


using System.Windows.Forms;
#endregion

namespace SelleZo.Rad.Web.Design
{
    public class RadPersistenceManagerWizardControl : WizardPage, IWizardPage
    {
        public RadPersistenceManagerWizardControl()
        {
            Initialize();
        }

        #region IWizardPage Members

        public virtual void Save()
        {
        }

        public void Initialize()
        {
        }
        #endregion

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // RadPersistenceManagerWizardControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Name = "RadPersistenceManagerWizardControl";
            this.Size = new System.Drawing.Size(286, 443);
            this.ResumeLayout(false);

        }

    }
}
