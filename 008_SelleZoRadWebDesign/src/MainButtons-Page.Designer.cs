namespace SelleZo.Rad.Web.Design
{
    partial class MainButtons
    {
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
            components = new System.ComponentModel.Container();
            treeViewItems = new System.Windows.Forms.TreeView();
            addCompactBtn = new SelleZo.Rad.Web.Design.RadImageButton();
            addGoogleBtn = new SelleZo.Rad.Web.Design.RadImageButton();
            addTwitterBtn = new SelleZo.Rad.Web.Design.RadImageButton();
            addFBBtn = new SelleZo.Rad.Web.Design.RadImageButton();
            addSocialBtn = new SelleZo.Rad.Web.Design.RadImageButton();
            propertyGrid = new System.Windows.Forms.PropertyGrid();
            moveDownButton = new SelleZo.Rad.Web.Design.RadImageButton();
            moveUpButton = new SelleZo.Rad.Web.Design.RadImageButton();
            removeButton = new SelleZo.Rad.Web.Design.RadImageButton();
            toolTip = new System.Windows.Forms.ToolTip(components);
            addLinkedInButton = new SelleZo.Rad.Web.Design.RadImageButton();
            SuspendLayout();
            // 
            // treeViewItems
            // 
            treeViewItems.BackColor = System.Drawing.SystemColors.Control;
            treeViewItems.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            treeViewItems.LabelEdit = true;
            treeViewItems.Location = new System.Drawing.Point(3, 33);
            treeViewItems.Name = "treeViewItems";
            treeViewItems.Size = new System.Drawing.Size(210, 290);
            treeViewItems.TabIndex = 5;
            this.treeViewItems.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewItems_AfterLabelEdit);
            this.treeViewItems.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewItems_AfterSelect);
            // 
            // addCompactBtn
            // 
            addCompactBtn.BackgroundImageSrc = "addCompact.png";
            addCompactBtn.ClickImageSrc = "addCompactPress.png";
            addCompactBtn.DisabledImageSrc = "addCompactDisabled.png";
            addCompactBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            addCompactBtn.HoverImageSrc = "addCompactHover.png";
            addCompactBtn.Location = new System.Drawing.Point(157, 5);
            addCompactBtn.Name = "addCompactBtn";
            addCompactBtn.Size = new System.Drawing.Size(25, 25);
            addCompactBtn.TabIndex = 4;
            toolTip.SetToolTip(addCompactBtn, "Add a compact button");
            addCompactBtn.UseVisualStyleBackColor = true;
            this.addCompactBtn.Click += new System.EventHandler(this.addCompactBtn_Click);
            // 
            // addGoogleBtn
            // 
            addGoogleBtn.BackgroundImageSrc = "addGoogle.png";
            addGoogleBtn.ClickImageSrc = "addGooglePress.png";
            addGoogleBtn.DisabledImageSrc = "addGoogleDisabled.png";
            addGoogleBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            addGoogleBtn.HoverImageSrc = "addGoogleHover.png";
            addGoogleBtn.Location = new System.Drawing.Point(96, 5);
            addGoogleBtn.Name = "addGoogleBtn";
            addGoogleBtn.Size = new System.Drawing.Size(25, 25);
            addGoogleBtn.TabIndex = 3;
            toolTip.SetToolTip(addGoogleBtn, "Add a google plus one button");
            addGoogleBtn.UseVisualStyleBackColor = true;
            this.addGoogleBtn.Click += new System.EventHandler(this.addGoogleBtn_Click);
            // 
            // addTwitterBtn
            // 
            addTwitterBtn.BackgroundImageSrc = "addTwitter.png";
            addTwitterBtn.ClickImageSrc = "addTwitterPress.png";
            addTwitterBtn.DisabledImageSrc = "addTwitterDisabled.png";
            addTwitterBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            addTwitterBtn.HoverImageSrc = "addTwitterHover.png";
            addTwitterBtn.Location = new System.Drawing.Point(65, 5);
            addTwitterBtn.Name = "addTwitterBtn";
            addTwitterBtn.Size = new System.Drawing.Size(25, 25);
            addTwitterBtn.TabIndex = 2;
            toolTip.SetToolTip(addTwitterBtn, "Add a twitter button");
            addTwitterBtn.UseVisualStyleBackColor = true;
            this.addTwitterBtn.Click += new System.EventHandler(this.addTwitterBtn_Click);
            // 
            // addFBBtn
            // 
            addFBBtn.BackgroundImageSrc = "addFacebook.png";
            addFBBtn.ClickImageSrc = "addFacebookPress.png";
            addFBBtn.DisabledImageSrc = "addFacebookDisabled.png";
            addFBBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            addFBBtn.HoverImageSrc = "addFacebookHover.png";
            addFBBtn.Location = new System.Drawing.Point(34, 5);
            addFBBtn.Name = "addFBBtn";
            addFBBtn.Size = new System.Drawing.Size(25, 25);
            addFBBtn.TabIndex = 1;
            toolTip.SetToolTip(addFBBtn, "Add a facebook button");
            addFBBtn.UseVisualStyleBackColor = true;
            this.addFBBtn.Click += new System.EventHandler(this.addFBBtn_Click);
            // 
            // addSocialBtn
            // 
            addSocialBtn.BackgroundImageSrc = "addSocial.png";
            addSocialBtn.ClickImageSrc = "addSocialPress.png";
            addSocialBtn.DisabledImageSrc = "addSocialDisabled.png";
            addSocialBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            addSocialBtn.HoverImageSrc = "addSocialHover.png";
            addSocialBtn.Location = new System.Drawing.Point(3, 5);
            addSocialBtn.Name = "addSocialBtn";
            addSocialBtn.Size = new System.Drawing.Size(25, 25);
            addSocialBtn.TabIndex = 0;
            toolTip.SetToolTip(addSocialBtn, "Add a social button");
            addSocialBtn.UseVisualStyleBackColor = true;
            this.addSocialBtn.Click += new System.EventHandler(this.addSocialBtn_Click);
            // 
            // propertyGrid
            // 
            propertyGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            propertyGrid.Location = new System.Drawing.Point(257, 5);
            propertyGrid.Name = "propertyGrid";
            propertyGrid.Size = new System.Drawing.Size(260, 318);
            propertyGrid.TabIndex = 6;
            propertyGrid.ViewBackColor = System.Drawing.SystemColors.Control;
            this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
            // 
            // moveDownButton
            // 
            moveDownButton.BackgroundImageSrc = "moveDown.png";
            moveDownButton.ClickImageSrc = "moveDownPress.png";
            moveDownButton.DisabledImageSrc = "moveDownDisabled.png";
            moveDownButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            moveDownButton.HoverImageSrc = "moveDownHover.png";
            moveDownButton.Location = new System.Drawing.Point(222, 64);
            moveDownButton.Name = "moveDownButton";
            moveDownButton.Size = new System.Drawing.Size(25, 25);
            moveDownButton.TabIndex = 9;
            toolTip.SetToolTip(moveDownButton, "Move down");
            moveDownButton.UseVisualStyleBackColor = true;
            this.moveDownButton.Click += new System.EventHandler(this.moveDownButton_Click);
            // 
            // moveUpButton
            // 
            moveUpButton.BackgroundImageSrc = "moveUp.png";
            moveUpButton.ClickImageSrc = "moveUpPress.png";
            moveUpButton.DisabledImageSrc = "moveUpDisabled.png";
            moveUpButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            moveUpButton.HoverImageSrc = "moveUpHover.png";
            moveUpButton.Location = new System.Drawing.Point(222, 33);
            moveUpButton.Name = "moveUpButton";
            moveUpButton.Size = new System.Drawing.Size(25, 25);
            moveUpButton.TabIndex = 8;
            toolTip.SetToolTip(moveUpButton, "Move up");
            moveUpButton.UseVisualStyleBackColor = true;
            this.moveUpButton.Click += new System.EventHandler(this.moveUpButton_Click);
            // 
            // removeButton
            // 
            removeButton.BackgroundImageSrc = "remove.png";
            removeButton.ClickImageSrc = "removePress.png";
            removeButton.DisabledImageSrc = "removeDisabled.png";
            removeButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            removeButton.HoverImageSrc = "removeHover.png";
            removeButton.Location = new System.Drawing.Point(188, 5);
            removeButton.Name = "removeButton";
            removeButton.Size = new System.Drawing.Size(25, 25);
            removeButton.TabIndex = 7;
            toolTip.SetToolTip(removeButton, "Remove");
            removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // addLinkedInButton
            // 
            addLinkedInButton.BackgroundImageSrc = "addLinkedIn.png";
            addLinkedInButton.ClickImageSrc = "addLinkedInPress.png";
            addLinkedInButton.DisabledImageSrc = "addLinkedInDisabled.png";
            addLinkedInButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            addLinkedInButton.HoverImageSrc = "addLinkedInHover.png";
            addLinkedInButton.Location = new System.Drawing.Point(126, 5);
            addLinkedInButton.Name = "addLinkedInButton";
            addLinkedInButton.Size = new System.Drawing.Size(25, 25);
            addLinkedInButton.TabIndex = 10;
            addLinkedInButton.TabStop = false;
            toolTip.SetToolTip(addLinkedInButton, "Add a LinkedIn button");
            addLinkedInButton.UseVisualStyleBackColor = true;
            this.addLinkedInButton.Click += new System.EventHandler(this.addLinkedInButton_Click);
            // 
            // MainButtons
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            Controls.Add(addLinkedInButton);
            Controls.Add(moveDownButton);
            Controls.Add(moveUpButton);
            Controls.Add(removeButton);
            Controls.Add(propertyGrid);
            Controls.Add(addSocialBtn);
            Controls.Add(addFBBtn);
            Controls.Add(addTwitterBtn);
            Controls.Add(addGoogleBtn);
            Controls.Add(addCompactBtn);
            Controls.Add(treeViewItems);
            Location = new System.Drawing.Point(3, 5);
            Name = "MainButtons";
            Load += new System.EventHandler(this.MainButtons_Load);
            ResumeLayout(false);

        }

        #endregion

        private UI.RadSocialShare share;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TreeView treeViewItems;
        private RadImageButton addCompactBtn;
        private RadImageButton addGoogleBtn;
        private RadImageButton addTwitterBtn;
        private RadImageButton addFBBtn;
        private RadImageButton addSocialBtn;
        private System.Windows.Forms.PropertyGrid propertyGrid;
        private RadImageButton moveDownButton;
        private RadImageButton moveUpButton;
        private RadImageButton removeButton;
        private System.Windows.Forms.ToolTip toolTip;
        private RadImageButton addLinkedInButton;
    }
}
