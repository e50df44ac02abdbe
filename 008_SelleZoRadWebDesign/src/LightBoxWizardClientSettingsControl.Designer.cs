namespace SelleZo.Rad.Web.Design
{
    partial class LightBoxWizardClientSettingsControl
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBoxAllowKeyboardNavigation = new System.Windows.Forms.CheckBox();
            this.comboBoxNavigationMode = new System.Windows.Forms.ComboBox();
            this.comboBoxShowAnimation = new System.Windows.Forms.ComboBox();
            this.comboBoxHideAnimation = new System.Windows.Forms.ComboBox();
            this.comboBoxPrevAnimation = new System.Windows.Forms.ComboBox();
            this.comboBoxNextAnimation = new System.Windows.Forms.ComboBox();
            this.labelNavigationMode = new System.Windows.Forms.Label();
            this.labelShowAnimation = new System.Windows.Forms.Label();
            this.labelHideAnimation = new System.Windows.Forms.Label();
            this.labelPrevAnimation = new System.Windows.Forms.Label();
            this.labelNextAnimation = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // checkBoxAllowKeyboardNavigation
            // 
            this.checkBoxAllowKeyboardNavigation.AutoSize = true;
            this.checkBoxAllowKeyboardNavigation.Location = new System.Drawing.Point(24, 56);
            this.checkBoxAllowKeyboardNavigation.Name = "checkBoxAllowKeyboardNavigation";
            this.checkBoxAllowKeyboardNavigation.Size = new System.Drawing.Size(171, 19);
            this.checkBoxAllowKeyboardNavigation.TabIndex = 0;
            this.checkBoxAllowKeyboardNavigation.Text = "Allow Keyboard Navigation";
            this.checkBoxAllowKeyboardNavigation.UseVisualStyleBackColor = true;
            // 
            // comboBoxNavigationMode
            // 
            this.comboBoxNavigationMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxNavigationMode.FormattingEnabled = true;
            this.comboBoxNavigationMode.Location = new System.Drawing.Point(132, 84);
            this.comboBoxNavigationMode.Name = "comboBoxNavigationMode";
            this.comboBoxNavigationMode.Size = new System.Drawing.Size(121, 23);
            this.comboBoxNavigationMode.TabIndex = 1;
            // 
            // comboBoxShowAnimation
            // 
            this.comboBoxShowAnimation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxShowAnimation.FormattingEnabled = true;
            this.comboBoxShowAnimation.Location = new System.Drawing.Point(132, 163);
            this.comboBoxShowAnimation.Name = "comboBoxShowAnimation";
            this.comboBoxShowAnimation.Size = new System.Drawing.Size(121, 23);
            this.comboBoxShowAnimation.TabIndex = 2;
            // 
            // comboBoxHideAnimation
            // 
            this.comboBoxHideAnimation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxHideAnimation.FormattingEnabled = true;
            this.comboBoxHideAnimation.Location = new System.Drawing.Point(132, 198);
            this.comboBoxHideAnimation.Name = "comboBoxHideAnimation";
            this.comboBoxHideAnimation.Size = new System.Drawing.Size(121, 23);
            this.comboBoxHideAnimation.TabIndex = 3;
            // 
            // comboBoxPrevAnimation
            // 
            this.comboBoxPrevAnimation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPrevAnimation.FormattingEnabled = true;
            this.comboBoxPrevAnimation.Location = new System.Drawing.Point(132, 233);
            this.comboBoxPrevAnimation.Name = "comboBoxPrevAnimation";
            this.comboBoxPrevAnimation.Size = new System.Drawing.Size(121, 23);
            this.comboBoxPrevAnimation.TabIndex = 4;
            // 
            // comboBoxNextAnimation
            // 
            this.comboBoxNextAnimation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxNextAnimation.FormattingEnabled = true;
            this.comboBoxNextAnimation.Location = new System.Drawing.Point(132, 268);
            this.comboBoxNextAnimation.Name = "comboBoxNextAnimation";
            this.comboBoxNextAnimation.Size = new System.Drawing.Size(121, 23);
            this.comboBoxNextAnimation.TabIndex = 5;
            // 
            // labelNavigationMode
            // 
            this.labelNavigationMode.AutoSize = true;
            this.labelNavigationMode.Location = new System.Drawing.Point(21, 87);
            this.labelNavigationMode.Name = "labelNavigationMode";
            this.labelNavigationMode.Size = new System.Drawing.Size(100, 15);
            this.labelNavigationMode.TabIndex = 6;
            this.labelNavigationMode.Text = "Navigation Mode";
            // 
            // labelShowAnimation
            // 
            this.labelShowAnimation.AutoSize = true;
            this.labelShowAnimation.Location = new System.Drawing.Point(21, 166);
            this.labelShowAnimation.Name = "labelShowAnimation";
            this.labelShowAnimation.Size = new System.Drawing.Size(96, 15);
            this.labelShowAnimation.TabIndex = 7;
            this.labelShowAnimation.Text = "Show Animation";
            // 
            // labelHideAnimation
            // 
            this.labelHideAnimation.AutoSize = true;
            this.labelHideAnimation.Location = new System.Drawing.Point(21, 201);
            this.labelHideAnimation.Name = "labelHideAnimation";
            this.labelHideAnimation.Size = new System.Drawing.Size(91, 15);
            this.labelHideAnimation.TabIndex = 8;
            this.labelHideAnimation.Text = "Hide Animation";
            // 
            // labelPrevAnimation
            // 
            this.labelPrevAnimation.AutoSize = true;
            this.labelPrevAnimation.Location = new System.Drawing.Point(21, 236);
            this.labelPrevAnimation.Name = "labelPrevAnimation";
            this.labelPrevAnimation.Size = new System.Drawing.Size(89, 15);
            this.labelPrevAnimation.TabIndex = 9;
            this.labelPrevAnimation.Text = "Prev Animation";
            // 
            // labelNextAnimation
            // 
            this.labelNextAnimation.AutoSize = true;
            this.labelNextAnimation.Location = new System.Drawing.Point(21, 271);
            this.labelNextAnimation.Name = "labelNextAnimation";
            this.labelNextAnimation.Size = new System.Drawing.Size(90, 15);
            this.labelNextAnimation.TabIndex = 10;
            this.labelNextAnimation.Text = "Next Animation";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            this.label1.Location = new System.Drawing.Point(21, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 18);
            this.label1.TabIndex = 11;
            this.label1.Text = "Navigation";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            this.label2.Location = new System.Drawing.Point(21, 130);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(73, 18);
            this.label2.TabIndex = 12;
            this.label2.Text = "Animation";
            // 
            // LightBoxWizardClientSettingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelNextAnimation);
            this.Controls.Add(this.labelPrevAnimation);
            this.Controls.Add(this.labelHideAnimation);
            this.Controls.Add(this.labelShowAnimation);
            this.Controls.Add(this.labelNavigationMode);
            this.Controls.Add(this.comboBoxNextAnimation);
            this.Controls.Add(this.comboBoxPrevAnimation);
            this.Controls.Add(this.comboBoxHideAnimation);
            this.Controls.Add(this.comboBoxShowAnimation);
            this.Controls.Add(this.comboBoxNavigationMode);
            this.Controls.Add(this.checkBoxAllowKeyboardNavigation);
            this.Name = "LightBoxWizardClientSettingsControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoxAllowKeyboardNavigation;
        private System.Windows.Forms.ComboBox comboBoxNavigationMode;
        private System.Windows.Forms.ComboBox comboBoxShowAnimation;
        private System.Windows.Forms.ComboBox comboBoxHideAnimation;
        private System.Windows.Forms.ComboBox comboBoxPrevAnimation;
        private System.Windows.Forms.ComboBox comboBoxNextAnimation;
        private System.Windows.Forms.Label labelNavigationMode;
        private System.Windows.Forms.Label labelShowAnimation;
        private System.Windows.Forms.Label labelHideAnimation;
        private System.Windows.Forms.Label labelPrevAnimation;
        private System.Windows.Forms.Label labelNextAnimation;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
    }
}
