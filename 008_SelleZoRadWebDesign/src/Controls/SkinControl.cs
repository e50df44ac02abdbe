using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// The skin chooser of the wizard pages: lists the skins embedded for the wizard's control (its
    /// EmbeddedSkin attributes, with their preview pictures where the skins' assembly holds them)
    /// and raises SelectedSkinChanged when another skin is picked. Skin is the picked skin.
    /// </summary>
    public class SkinControl : UserControl
    {
        private readonly ListView skinListView;
        private string skin = string.Empty;

        public event EventHandler<EventArgs> SelectedSkinChanged;

        public SkinControl()
        {
            skinListView = new ListView();
            skinListView.Dock = DockStyle.Fill;
            skinListView.MultiSelect = false;
            skinListView.HideSelection = false;
            skinListView.SelectedIndexChanged += SkinListViewSelectedIndexChanged;
            Controls.Add(skinListView);
        }

        /// <summary>The picked skin; setting it selects that skin in the list.</summary>
        public string Skin
        {
            get { return skin; }
            set
            {
                skin = value ?? string.Empty;
                foreach (ListViewItem item in skinListView.Items)
                {
                    item.Selected = item.Text == skin;
                }
            }
        }

        /// <summary>The control the wizard the chooser is on edits.</summary>
        private IComponent Component
        {
            get
            {
                for (Control parent = Parent; parent != null; parent = parent.Parent)
                {
                    WizardPage page = parent as WizardPage;
                    if (page != null)
                    {
                        return page.Component;
                    }
                }
                return null;
            }
        }

        /// <summary>Fills the list with the skins of the wizard's control and selects the control's own.</summary>
        public void LoadSkins()
        {
            skinListView.Items.Clear();
            ImageList images = new ImageList();
            images.ColorDepth = ColorDepth.Depth24Bit;
            images.ImageSize = new Size(64, 64);
            skinListView.LargeImageList = images;
            IComponent component = Component;
            if (component == null)
            {
                return;
            }
            foreach (EmbeddedSkinAttribute attribute in DesignTimeHelper.GetAttributes<EmbeddedSkinAttribute>(component))
            {
                if (attribute.IsCommonCss || skinListView.Items.ContainsKey(attribute.Skin))
                {
                    continue;
                }
                Assembly assembly = attribute.Type != null ? attribute.Type.Assembly : typeof(EmbeddedSkinAttribute).Assembly;
                Stream stream = assembly.GetManifestResourceStream(string.Format("SelleZo.Rad.Web.UI.Skins.{0}.{1}.{0}.gif", attribute.Skin, attribute.ShortControlName));
                if (stream != null)
                {
                    images.Images.Add(attribute.Skin, Image.FromStream(stream));
                }
                skinListView.Items.Add(attribute.Skin, attribute.Skin, attribute.Skin);
            }
            ISkinnableControl skinnable = component as ISkinnableControl;
            Skin = skinnable != null ? skinnable.Skin : string.Empty;
        }

        private void SkinListViewSelectedIndexChanged(object sender, EventArgs e)
        {
            if (skinListView.SelectedItems.Count == 0)
            {
                return;
            }
            string picked = skinListView.SelectedItems[0].Text;
            if (picked != skin)
            {
                skin = picked;
                if (SelectedSkinChanged != null)
                {
                    SelectedSkinChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}
