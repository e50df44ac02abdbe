namespace SelleZo.Rad.Web.Design
{
    partial class RadDataFormWizardControl
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // RadDataFormWizardControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Name = "RadDataFormWizardControl";
            this.Size = new System.Drawing.Size(608, 378);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
