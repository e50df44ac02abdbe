/*
 * Modal dialog that lists the skins embedded for a RadListView as large icons, with the
 * component's current skin preselected. EditComponent stores the component and designer, fills the
 * list through LoadSkins, then shows the form and returns true only on an OK result. Picking a
 * skin once the form is active closes the form with OK straight away, and Skin then reads the
 * choice.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	[Obsolete("This class is part of old RadListView design time")]
	public class RadListViewSkinChooserForm : Form
	{
		protected FlatItemEditorImageButton btnOK;
		protected FlatItemEditorImageButton btnCancel;
		private IContainer components;
		private GroupBox groupBox1;
		private ListView skinListView;
		/// <summary>
		/// Stays true until the form is first activated, so the preselection that LoadSkins makes
		/// before the dialog is shown does not close it.
		/// </summary>
		private bool _isInitialLoad = true;

		public RadListViewSkinChooserForm()
		{
			InitializeComponent();
		}

		[SuppressMessage( "Microsoft.Design", "CA1057:StringUriOverloadsCallSystemUriOverloads" )]
		protected RadListView Component
		{
			get;
			set;
		}

		protected RadListViewDesigner ListViewDesigner
		{
			get;
			set;
		}

		public bool EditComponent( RadListView listViewComponent, RadListViewDesigner listViewDesigner )
		{
			ListViewDesigner = listViewDesigner;
			Component = listViewComponent;
			LoadSkins();

			return DialogResult.OK == ShowDialog();
		}

		public string Skin
		{
			get 
			{
				// Returns an empty string when nothing is selected.
				if( skinListView.SelectedItems.Count < 1 )
					return String.Empty;

				return skinListView.SelectedItems[0].Text;
			} 
		}

		[SuppressMessage( "Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope" )]
		public void LoadSkins()
		{
			// Each call to LoadSkins replaces the image list with a new 24-bit one.
			skinListView.LargeImageList = new ImageList() { ColorDepth = ColorDepth.Depth24Bit };

			string currentSkin = Component.Skin;
			Assembly assembly = typeof( RadWebControl ).Assembly;
			bool firstImageLoaded = false;
			foreach( EmbeddedSkinAttribute al in DesignTimeHelper.GetAttributes<EmbeddedSkinAttribute>( Component ) )
			{
				// Entries flagged IsCommonCss add no item.
				if( !al.IsCommonCss )
				{
					// For example, skin "Default" with short name "ListView" gives
					// "SelleZo.Rad.Web.UI.Skins.Default.ListView.Default.gif". A missing resource
					// still adds the item, only without an image.
					Stream stream = assembly.GetManifestResourceStream( String.Format( "SelleZo.Rad.Web.UI.Skins.{0}.{1}.{0}.gif", al.Skin, al.ShortControlName ) );
					if( null != stream )
					{
						Image skinImage = Image.FromStream( stream );
						if( !firstImageLoaded )
						{
							// Every icon is scaled to the size of the first image found, with each
							// side capped at 256; a 300x120 image gives 256x120.
							int height = ( skinImage.Size.Height <= 256 ) ? skinImage.Size.Height : 256;
							int width = ( skinImage.Size.Width <= 256 ) ? skinImage.Size.Width : 256;
							skinListView.LargeImageList.ImageSize = new Size( width, height );
							firstImageLoaded = true;
						}
						skinListView.LargeImageList.Images.Add( al.Skin, skinImage );
					}

					// The skin name serves as both the text and the image key, so the item shows
					// the image added under that name above.
					ListViewItem item = new ListViewItem( al.Skin, al.Skin );
					skinListView.Items.Add( item );

					if( al.Skin == currentSkin )
						item.Selected = true;
				}
			}
		}

		private void skinListView_SelectedIndexChanged( object sender, EventArgs e )
		{
			// Any selection change after activation accepts the dialog. This includes a change
			// that leaves nothing selected, in which case Skin returns an empty string.
			if( !_isInitialLoad )
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void RadListViewSkinChooserForm_Activated( object sender, EventArgs e )
		{
			_isInitialLoad = false;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		[SuppressMessage( "Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity" )]
		private void InitializeComponent()
		{
			groupBox1 = new GroupBox();
            this.skinListView = new ListView();
			btnCancel = new FlatItemEditorImageButton();
			btnOK = new FlatItemEditorImageButton();
			groupBox1.SuspendLayout();
			SuspendLayout();

			groupBox1.BackColor = Color.FromArgb(212, 212, 195);
			groupBox1.Controls.Add(btnCancel);
			groupBox1.Controls.Add(btnOK);
			groupBox1.Controls.Add(skinListView);
			groupBox1.Font = new Font("Arial", 11F, FontStyle.Bold, GraphicsUnit.Pixel);
			groupBox1.ForeColor = Color.FromArgb(51, 51, 51);
            groupBox1.Location = new System.Drawing.Point(0, 0);
			groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(600, 425);
			groupBox1.TabIndex = 18;
			groupBox1.TabStop = false;
			groupBox1.Text = "Choose a skin:";

			this.skinListView.FullRowSelect = true;
            this.skinListView.HideSelection = false;
            this.skinListView.Location = new Point(12, 19);
            this.skinListView.MultiSelect = false;
            this.skinListView.Name = "skinListView";
            this.skinListView.Size = new System.Drawing.Size(576, 368);
            this.skinListView.TabIndex = 0;
            this.skinListView.UseCompatibleStateImageBehavior = false;
            this.skinListView.SelectedIndexChanged += new EventHandler( skinListView_SelectedIndexChanged );

			btnCancel.BackgroundImageSrc = "cancel.png";
			btnCancel.ClickImageSrc = "cancelPress.png";
			btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.DisabledImageSrc = null;
			btnCancel.HoverImageSrc = "cancelHover.png";
            btnCancel.Location = new Point(491, 392);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new Size(97, 24);
			btnCancel.TabIndex = 11;
			btnCancel.Text = "Cancel";

			btnOK.BackgroundImageSrc = "ok.png";
			btnOK.ClickImageSrc = "okPress.png";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.DisabledImageSrc = null;
			btnOK.HoverImageSrc = "okHover.png";
			btnOK.Location = new Point(388, 392);
			btnOK.Name = "btnOK";
			btnOK.Size = new Size(97, 24);
			btnOK.TabIndex = 10;
			btnOK.Text = "Ok";

			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(600, 425);
			Controls.Add(groupBox1);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			Name = "RadListViewSkinChooserForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Activated += new EventHandler( RadListViewSkinChooserForm_Activated );

			groupBox1.ResumeLayout(false);
			ResumeLayout(false);

		}
	}
}
