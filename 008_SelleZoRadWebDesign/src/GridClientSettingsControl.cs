/*
 * Provides a wizard page for editing a grid's client-side settings, with a tree of setting groups
 * on the left and a PropertyGrid on the right. LoadSettings fills the tree. Selecting a node
 * points the PropertyGrid at the matching ClientSettings sub-object of GridComponent, so edits
 * made in the grid go straight into those objects. When AllowDragToGroup changes, its new value is
 * also copied onto a checkbox on the wizard form, keeping that control in step with the component.
 */
namespace SelleZo.Rad.Web.Design
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	public class GridClientSettingsControl : GridWizardControl
	{
		#region Designer code
		#region Fields
		/// <summary>
		/// Container for designer-created components, released in Dispose. InitializeComponent adds
		/// nothing to it, so it stays null unless a component is added.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TreeView settingsTreeView;
		private System.Windows.Forms.PropertyGrid settingsGrid;
		#endregion // Fields

		#region Constructors and Destructors
		public GridClientSettingsControl()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container is released only on an explicit dispose, not on the
			// finalizer path.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion // Constructors and Destructors

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.settingsTreeView = new System.Windows.Forms.TreeView();
            this.settingsGrid = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();
            // 
            // settingsTreeView
            // 
            this.settingsTreeView.BackColor = System.Drawing.SystemColors.Control;
            this.settingsTreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.settingsTreeView.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.settingsTreeView.Location = new System.Drawing.Point(10, 5);
            this.settingsTreeView.Margin = new System.Windows.Forms.Padding(10, 5, 5, 5);
            this.settingsTreeView.Name = "settingsTreeView";
            this.settingsTreeView.Size = new System.Drawing.Size(214, 494);
            this.settingsTreeView.TabIndex = 0;
            this.settingsTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.settingsTreeView_AfterSelect);
            // 
            // settingsGrid
            // 
            this.settingsGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.settingsGrid.Location = new System.Drawing.Point(234, 5);
            this.settingsGrid.Margin = new System.Windows.Forms.Padding(5);
            this.settingsGrid.Name = "settingsGrid";
            this.settingsGrid.Size = new System.Drawing.Size(381, 494);
            this.settingsGrid.TabIndex = 1;
            this.settingsGrid.ViewBackColor = System.Drawing.SystemColors.Control;
            this.settingsGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.settingsGrid_PropertyValueChanged);
            // 
            // GridClientSettingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.settingsGrid);
            this.Controls.Add(this.settingsTreeView);
            this.Name = "GridClientSettingsControl";
            this.Size = new System.Drawing.Size(620, 504);
            this.ResumeLayout(false);

        }
		#endregion // Component Designer generated code
		#endregion // Designer code

        #region Methods
        /// <summary>
        /// The tree is added only when IsTableViewActive is false; otherwise the tree stays empty.
        /// ExpandAll runs in both cases, so any nodes present are shown fully open.
        /// </summary>
        public override void LoadSettings()
        {
            if (!IsTableViewActive)
            {
                // Node texts must match the case labels in settingsTreeView_AfterSelect exactly,
                // because selection is dispatched by text. DataService is placed under DataBinding
                // because its object is reached through ClientSettings.DataBinding.DataService.
                settingsTreeView.Nodes.Add(new TreeNode("ClientSettings", new TreeNode[]
                { 
                    new TreeNode("Animation"),
                    new TreeNode("ClientEvents"),
                    new TreeNode("ClientMessages"),
                    new TreeNode("DataBinding", new TreeNode[] { new TreeNode("DataService") }),
                    new TreeNode("KeyboardNavigationSettings"),
                    new TreeNode("Resizing"),
                    new TreeNode("Scrolling"),
                    new TreeNode("Selecting"),                    
                }));
            }
            settingsTreeView.ExpandAll();
        }
        #endregion // Methods

        #region Event Handlers
        private void settingsTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Dispatch is on the node caption. Text with no matching case changes nothing, so the
            // PropertyGrid keeps showing the previously selected object.
            switch (settingsTreeView.SelectedNode.Text)
            {
                case "ClientSettings":
                    settingsGrid.SelectedObject = GridComponent.ClientSettings;
                    break;
                case "Animation":
                    settingsGrid.SelectedObject = GridComponent.ClientSettings.Animation;
                    break;
                case "ClientEvents":
                    settingsGrid.SelectedObject = GridComponent.ClientSettings.ClientEvents;
                    break;
                case "ClientMessages":
                    settingsGrid.SelectedObject = GridComponent.ClientSettings.ClientMessages;
                    break;
                case "DataBinding":
                    settingsGrid.SelectedObject = GridComponent.ClientSettings.DataBinding;
                    break;
                case "DataService":
                    // This nested object is reached through DataBinding, mirroring the child node
                    // placed under DataBinding in LoadSettings.
                    settingsGrid.SelectedObject = GridComponent.ClientSettings.DataBinding.DataService;
                    break;
                case "KeyboardNavigationSettings":
                    settingsGrid.SelectedObject = GridComponent.ClientSettings.KeyboardNavigationSettings;
                    break;
                case "Resizing":
                    settingsGrid.SelectedObject = GridComponent.ClientSettings.Resizing;
                    break;
                case "Scrolling":
                    settingsGrid.SelectedObject = GridComponent.ClientSettings.Scrolling;
                    break;
                case "Selecting":
                    settingsGrid.SelectedObject = GridComponent.ClientSettings.Selecting;
                    break;                
            }
        }
        private void settingsGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // AllowDragToGroup is edited on the ClientSettings node. When it changes, the wizard's
            // grouping checkbox is refreshed from the component so both controls show the same
            // value. The null check skips the refresh when that checkbox field is null.
            if (e.ChangedItem.Label == "AllowDragToGroup" && WizardForm.groupingSettingsDragToGroupCheckBox != null)
            {
                WizardForm.groupingSettingsDragToGroupCheckBox.Checked = GridComponent.ClientSettings.AllowDragToGroup;
            }
        }
        #endregion // Event Handlers
    }
}
