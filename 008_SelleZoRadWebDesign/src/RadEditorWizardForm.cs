/*
 * Builds a design-time wizard form for setting up a RadEditor, made of ten tab pages that each
 * host one settings panel: tools, fonts, font sizes, real font sizes, paragraphs, CSS styles,
 * external CSS files, custom links, colors and dialog managers. The constructor passes the
 * selected page and the designer to WizardTabControl, keeps the designer, then builds the pages in
 * InitializeComponent.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Web.UI.Design;
using System.Resources;
using SelleZo.Rad.Web.Design.Editor;


namespace SelleZo.Rad.Web.Design
{
	public class RadEditorWizardForm : WizardTabControl
	{
        private readonly RadEditorDesigner designer;
	    /// <summary>
	    /// This container is disposed with the form only when it is not null.
	    /// </summary>
	    private System.ComponentModel.IContainer components = null;

		public override string Title
		{
			get
			{
				return "RadEditor";
			}
		}

		public RadEditorWizardForm(string selectedPage, RadEditorDesigner designer )
            : base(selectedPage, designer)
		{
		    this.designer = designer;

            // This runs after the base constructor, which must already have created tabControl,
            // the three buttons and pictureBox1, because InitializeComponent configures them.
            InitializeComponent();
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if ((components != null))
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Pages are added to tabControl in the order Tools, Dialog Managers, then the rest,
        /// regardless of their TabIndex values. Every page shares the same location and size, and
        /// only Tools starts selected.
        /// </summary>
        private void InitializeComponent()
        {
            this.radTabPage1 = new RadTabPage();
            this.editTools1 = new EditTools();
            this.radTabPage2 = new RadTabPage();
            this.editorFonts1 = new EditorFonts();
            this.radTabPage3 = new RadTabPage();
            this.editorFontSizes1 = new SelleZo.Rad.Web.Design.Editor.EditorFontSizes();
            this.radTabPage4 = new RadTabPage();
            this.editorRealFontSizes1 = new EditorRealFontSizes();
            this.radTabPage5 = new RadTabPage();
            this.editorParagraphs1 = new EditorParagraphs();
            this.radTabPage6 = new RadTabPage();
            this.editorCssClasses1 = new EditorCssClasses();
            this.radTabPage7 = new RadTabPage();
            this.editorCssFiles1 = new EditorCssFiles();
            this.radTabPage8 = new RadTabPage();
            this.editorLinks1 = new EditorLinks();
            this.radTabPage9 = new RadTabPage();
            this.editorColors1 = new EditorColors();
            this.radTabPage10 = new RadTabPage();
            this.dialogManagers1 = new SelleZo.Rad.Web.Design.Editor.DialogManagers();
            this.tabControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.radTabPage1.SuspendLayout();
            this.radTabPage2.SuspendLayout();
            this.radTabPage3.SuspendLayout();
            this.radTabPage4.SuspendLayout();
            this.radTabPage5.SuspendLayout();
            this.radTabPage6.SuspendLayout();
            this.radTabPage7.SuspendLayout();
            this.radTabPage8.SuspendLayout();
            this.radTabPage9.SuspendLayout();
            this.radTabPage10.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.radTabPage1);
            this.tabControl.Controls.Add(this.radTabPage10);
            this.tabControl.Controls.Add(this.radTabPage2);
            this.tabControl.Controls.Add(this.radTabPage3);
            this.tabControl.Controls.Add(this.radTabPage4);
            this.tabControl.Controls.Add(this.radTabPage5);
            this.tabControl.Controls.Add(this.radTabPage6);
            this.tabControl.Controls.Add(this.radTabPage7);
            this.tabControl.Controls.Add(this.radTabPage8);
            this.tabControl.Controls.Add(this.radTabPage9);
            // 
            // cancelFormButton
            // 
            this.cancelFormButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // 
            // okButton
            // 
            this.okButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // 
            // applyButton
            // 
            this.applyButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // 
            // radTabPage1
            // 
            this.radTabPage1.Controls.Add(this.editTools1);
            this.radTabPage1.Location = new System.Drawing.Point(186, 1);
            this.radTabPage1.Name = "radTabPage1";
            this.radTabPage1.Selected = true;
            this.radTabPage1.Size = new System.Drawing.Size(521, 328);
            this.radTabPage1.TabIndex = 0;
            this.radTabPage1.Text = "Tools";
            // 
            // editTools1
            // 
            this.editTools1.Location = new System.Drawing.Point(0, 0);
            this.editTools1.Name = "editTools1";
            this.editTools1.Size = new System.Drawing.Size(527, 328);
            this.editTools1.TabIndex = 0;
            // 
            // radTabPage2
            // 
            this.radTabPage2.Controls.Add(this.editorFonts1);
            this.radTabPage2.Location = new System.Drawing.Point(186, 1);
            this.radTabPage2.Name = "radTabPage2";
            this.radTabPage2.Size = new System.Drawing.Size(521, 328);
            this.radTabPage2.TabIndex = 1;
            this.radTabPage2.Text = "Fonts";
            // 
            // editorFonts1
            // 
            this.editorFonts1.Location = new System.Drawing.Point(0, 0);
            this.editorFonts1.Name = "editorFonts1";
            this.editorFonts1.Size = new System.Drawing.Size(521, 328);
            this.editorFonts1.TabIndex = 0;
            // 
            // radTabPage3
            // 
            this.radTabPage3.Controls.Add(this.editorFontSizes1);
            this.radTabPage3.Location = new System.Drawing.Point(186, 1);
            this.radTabPage3.Name = "radTabPage3";
            this.radTabPage3.Size = new System.Drawing.Size(521, 328);
            this.radTabPage3.TabIndex = 2;
            this.radTabPage3.Text = "Font Sizes";
            // 
            // editorFontSizes1
            // 
            this.editorFontSizes1.Location = new System.Drawing.Point(0, 0);
            this.editorFontSizes1.Name = "editorFontSizes1";
            this.editorFontSizes1.Size = new System.Drawing.Size(521, 328);
            this.editorFontSizes1.TabIndex = 0;
            // 
            // radTabPage4
            // 
            this.radTabPage4.Controls.Add(this.editorRealFontSizes1);
            this.radTabPage4.Location = new System.Drawing.Point(186, 1);
            this.radTabPage4.Name = "radTabPage4";
            this.radTabPage4.Size = new System.Drawing.Size(521, 328);
            this.radTabPage4.TabIndex = 3;
            this.radTabPage4.Text = "Real Font Sizes";
            // 
            // editorRealFontSizes1
            // 
            this.editorRealFontSizes1.Location = new System.Drawing.Point(0, 0);
            this.editorRealFontSizes1.Name = "editorRealFontSizes1";
            this.editorRealFontSizes1.Size = new System.Drawing.Size(521, 328);
            this.editorRealFontSizes1.TabIndex = 0;
            // 
            // radTabPage5
            // 
            this.radTabPage5.Controls.Add(this.editorParagraphs1);
            this.radTabPage5.Location = new System.Drawing.Point(186, 1);
            this.radTabPage5.Name = "radTabPage5";
            this.radTabPage5.Size = new System.Drawing.Size(521, 328);
            this.radTabPage5.TabIndex = 4;
            this.radTabPage5.Text = "Paragraphs";
            // 
            // editorParagraphs1
            // 
            this.editorParagraphs1.Location = new System.Drawing.Point(0, 0);
            this.editorParagraphs1.Name = "editorParagraphs1";
            this.editorParagraphs1.Size = new System.Drawing.Size(521, 328);
            this.editorParagraphs1.TabIndex = 0;
            // 
            // radTabPage6
            // 
            this.radTabPage6.Controls.Add(this.editorCssClasses1);
            this.radTabPage6.Location = new System.Drawing.Point(186, 1);
            this.radTabPage6.Name = "radTabPage6";
            this.radTabPage6.Size = new System.Drawing.Size(521, 328);
            this.radTabPage6.TabIndex = 5;
            this.radTabPage6.Text = "CSS Styles";
            // 
            // editorCssClasses1
            // 
            this.editorCssClasses1.Location = new System.Drawing.Point(0, 0);
            this.editorCssClasses1.Name = "editorCssClasses1";
            this.editorCssClasses1.Size = new System.Drawing.Size(521, 328);
            this.editorCssClasses1.TabIndex = 0;
            // 
            // radTabPage7
            // 
            this.radTabPage7.Controls.Add(this.editorCssFiles1);
            this.radTabPage7.Location = new System.Drawing.Point(186, 1);
            this.radTabPage7.Name = "radTabPage7";
            this.radTabPage7.Size = new System.Drawing.Size(521, 328);
            this.radTabPage7.TabIndex = 6;
            this.radTabPage7.Text = "External CSS Files";
            // 
            // editorCssFiles1
            // 
            this.editorCssFiles1.Location = new System.Drawing.Point(0, 0);
            this.editorCssFiles1.Name = "editorCssFiles1";
            this.editorCssFiles1.Size = new System.Drawing.Size(521, 328);
            this.editorCssFiles1.TabIndex = 0;
            // 
            // radTabPage8
            // 
            this.radTabPage8.Controls.Add(this.editorLinks1);
            this.radTabPage8.Location = new System.Drawing.Point(186, 1);
            this.radTabPage8.Name = "radTabPage8";
            this.radTabPage8.Size = new System.Drawing.Size(521, 328);
            this.radTabPage8.TabIndex = 7;
            this.radTabPage8.Text = "Custom Links";
            // 
            // editorLinks1
            // 
            this.editorLinks1.Location = new System.Drawing.Point(0, 0);
            this.editorLinks1.Name = "editorLinks1";
            this.editorLinks1.Size = new System.Drawing.Size(521, 328);
            this.editorLinks1.TabIndex = 0;
            // 
            // radTabPage9
            // 
            this.radTabPage9.Controls.Add(this.editorColors1);
            this.radTabPage9.Location = new System.Drawing.Point(186, 1);
            this.radTabPage9.Name = "radTabPage9";
            this.radTabPage9.Size = new System.Drawing.Size(521, 328);
            this.radTabPage9.TabIndex = 8;
            this.radTabPage9.Text = "Colors";
            // 
            // editorColors1
            // 
            this.editorColors1.Location = new System.Drawing.Point(0, 0);
            this.editorColors1.Name = "editorColors1";
            this.editorColors1.Size = new System.Drawing.Size(521, 328);
            this.editorColors1.TabIndex = 0;
            // 
            // radTabPage10
            // 
            this.radTabPage10.Controls.Add(this.dialogManagers1);
            this.radTabPage10.Location = new System.Drawing.Point(186, 1);
            this.radTabPage10.Name = "radTabPage10";
            this.radTabPage10.Size = new System.Drawing.Size(521, 328);
            this.radTabPage10.TabIndex = 9;
            this.radTabPage10.Text = "Dialog Managers";
            // 
            // dialogManagers1
            // 
            this.dialogManagers1.Location = new System.Drawing.Point(0, 0);
            this.dialogManagers1.Name = "dialogManagers1";
            this.dialogManagers1.Size = new System.Drawing.Size(521, 335);
            this.dialogManagers1.TabIndex = 0;
            // 
            // RadEditorWizardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(734, 426);
            this.Name = "RadEditorWizardForm";
            this.tabControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.radTabPage1.ResumeLayout(false);
            this.radTabPage2.ResumeLayout(false);
            this.radTabPage3.ResumeLayout(false);
            this.radTabPage4.ResumeLayout(false);
            this.radTabPage5.ResumeLayout(false);
            this.radTabPage6.ResumeLayout(false);
            this.radTabPage7.ResumeLayout(false);
            this.radTabPage8.ResumeLayout(false);
            this.radTabPage9.ResumeLayout(false);
            this.radTabPage10.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private RadTabPage radTabPage1;
        private EditTools editTools1;
        private RadTabPage radTabPage2;
        private EditorFonts editorFonts1;
        private RadTabPage radTabPage3;
        private SelleZo.Rad.Web.Design.Editor.EditorFontSizes editorFontSizes1;
        private RadTabPage radTabPage4;
        private EditorRealFontSizes editorRealFontSizes1;
        private RadTabPage radTabPage5;
        private EditorParagraphs editorParagraphs1;
        private RadTabPage radTabPage6;
        private EditorCssClasses editorCssClasses1;
        private RadTabPage radTabPage7;
        private EditorCssFiles editorCssFiles1;
        private RadTabPage radTabPage8;
        private EditorLinks editorLinks1;
        private RadTabPage radTabPage9;
        private EditorColors editorColors1;
        private RadTabPage radTabPage10;
        private SelleZo.Rad.Web.Design.Editor.DialogManagers dialogManagers1;


	}
}
