/*
 * Provides the designer, smart-tag list and skin drop-down editor for RadSkinManager. The designer
 * shows a placeholder box and opens the target-controls editor. It also acts as a minimal editor
 * service that only forwards dialogs to the host's IUIService. Each smart-tag setter runs through
 * ControlDesigner.InvokeTransactedChange with a callback that writes the value through its
 * property descriptor, so every change is undoable and persisted. The skin editor builds a picture
 * list of embedded skins from Grid preview images and applies a clicked skin directly to a
 * TargetControl or to the manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using SelleZo.Rad.Web.UI;
namespace SelleZo.Rad.Web.Design
{
    internal class RadSkinManagerDesigner : ScriptManagerDesignerBase, IWindowsFormsEditorService
    {
        private RadSkinManager _manager;

        /// <summary>
        /// Cast once from Component and cached for later calls.
        /// </summary>
        private RadSkinManager Manager
        {
            get
            {
                if (_manager == null)
                {
                    _manager = ((RadSkinManager)Component);
                }
                return _manager;
            }
        }

        public override string GetDesignTimeHtml()
        {
            return GetContainerDesignTimeHtml(Component.Site, Manager.GetType().Name, Manager.ID, null, null, false);
        }

        public override void PopulateActionLists(DesignerActionListCollection actionLists)
        {
            actionLists.Add(new RadSkinManagerActionList(this, Component));
        }

        /// <summary>
        /// The editor gets a context built from the component and this designer. That context is
        /// passed as both the descriptor context and the service provider, and any exception from
        /// the edit is discarded.
        /// </summary>
        public void ShowTargetControlsEditor()
        {
            RadSkinManagerTargetControlsEditorForm dlg = new RadSkinManagerTargetControlsEditorForm(typeof(TargetControlCollection), Component);

            var context = new RadSkinManagerTypeDescriptorContext(Component, this);
            try
            {
                dlg.EditValue(context, context, Manager.TargetControls);
            }
            catch (Exception) { }
        }
       
        #region IWindowsFormsEditorService Members

        /// <summary>
        /// Drop-down requests do nothing here. Only ShowDialog is implemented.
        /// </summary>
        public void CloseDropDown()
        {
        }

        public void DropDownControl(System.Windows.Forms.Control control)
        {
        }

        /// <summary>
        /// Dialogs are shown through the host's IUIService so they are parented to the design
        /// environment.
        /// </summary>
        public DialogResult ShowDialog(Form dialog)
        {
            var host = (IUIService)Component.Site.GetService(typeof(IUIService));

            return host.ShowDialog(dialog);
        }

        #endregion
    }

    class RadSkinManagerActionList : RadWebControlDesignerActionList
    {
        /// <summary>
        /// Kept so the edit-target-controls action can reach ShowTargetControlsEditor on the
        /// concrete designer.
        /// </summary>
        RadSkinManagerDesigner _designer;
        protected override string ProductName
        {
            get
            {
                return "SkinManager";
            }
        }

        public RadSkinManagerActionList(RadSkinManagerDesigner designer, IComponent component)
            : base(designer, component)
        {
            _designer = designer;
        }

        protected override bool EnableExamples
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The Skin entry uses RadSkinManagerSkinEditor and has no setter here. The value is
        /// applied through SkinCallback or the editor's click handler.
        /// </summary>
        [Editor(typeof(RadSkinManagerSkinEditor), typeof(UITypeEditor))]
        public override string Skin
        {
            get { return ((RadSkinManager)Component).Skin; }
        }

        protected override bool SkinCallback(object context)
        {
            // The context argument carries the chosen skin name and is written through the
            // descriptor. Returning true tells the transacted change to commit.
            TypeDescriptor.GetProperties(typeof(RadSkinManager))["Skin"].SetValue(Component, context);

            return true;
        }

       
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();
            items.Add(new DesignerActionPropertyItem("ShowSkinChooser", "Show Skin Chooser", "SkinChooser", string.Empty));
            items.Add(new DesignerActionPropertyItem("PersistenceKey", "Persistence Key", "General", string.Empty));
            items.Add(new DesignerActionPropertyItem("PersistenceMode", "Persistence Mode", "General", string.Empty));
            // The string must match the EditTargetControls method name, because the action item
            // finds it by reflection.
            items.Add(new DesignerActionMethodItem(this, "EditTargetControls", "Edit Target Controls"));
            CopyActionItemsTo(base.GetSortedActionItems(), items);
            return items;
        }

        #region ShowSkinChooser

        /// <summary>
        /// Every setter in this list follows the same pattern. It shows a wait cursor, runs the
        /// callback inside a designer transaction, and restores the previous cursor even if the
        /// change throws.
        /// </summary>
        public bool ShowSkinChooser
        {
            get
            {
                return ((RadSkinManager)Component).ShowChooser;
            }

            set
            {
                Cursor oldCursor = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    System.Web.UI.Design.ControlDesigner.InvokeTransactedChange(Component, ShowSkinChooserCallback, value, "");
                }
                finally
                {
                    Cursor.Current = oldCursor;
                }
            }
        }

        protected bool ShowSkinChooserCallback(object context)
        {
            // When no bool is passed in, the callback toggles the flag. With ShowChooser true and
            // a null context, it writes false.
            bool result = !((RadSkinManager)Component).ShowChooser;
            if (context is bool)
            {
                result = (bool)context;
            }

            TypeDescriptor.GetProperties(typeof(RadSkinManager))["ShowChooser"].SetValue(Component, result);

            return true;
        }
        #endregion

        #region PersistenceKey

        public string PersistenceKey
        {
            get
            {
                return ((RadSkinManager)Component).PersistenceKey;
            }

            set
            {
                Cursor oldCursor = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    System.Web.UI.Design.ControlDesigner.InvokeTransactedChange(Component, PersistenceKeyCallback, value, "");
                }
                finally
                {
                    Cursor.Current = oldCursor;
                }
            }
        }

        protected bool PersistenceKeyCallback(object context)
        {
            // A null or non-string context keeps the current key, so the callback then writes back
            // the existing value.
            string result = context as string;

            if (result == null)
                result = ((RadSkinManager)Component).PersistenceKey;

            TypeDescriptor.GetProperties(typeof(RadSkinManager))["PersistenceKey"].SetValue(Component, result);

            return true;
        }

        #endregion

        #region PersistenceMode

        public RadSkinManagerPersistenceMode PersistenceMode
        {
            get
            {
                return ((RadSkinManager)Component).PersistenceMode;
            }

            set
            {
                Cursor oldCursor = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    System.Web.UI.Design.ControlDesigner.InvokeTransactedChange(Component, PersistenceModeCallback, value, "");
                }
                finally
                {
                    Cursor.Current = oldCursor;
                }
            }
        }

        protected bool PersistenceModeCallback(object context)
        {
            // The "as" cast to a nullable enum gives null for anything other than a boxed
            // RadSkinManagerPersistenceMode, and the current mode is kept in that case.
            RadSkinManagerPersistenceMode? result = context as RadSkinManagerPersistenceMode?;

            if (result == null)
                result = ((RadSkinManager)Component).PersistenceMode;

            TypeDescriptor.GetProperties(typeof(RadSkinManager))["PersistenceMode"].SetValue(Component, result);

            return true;
        }

        #endregion

        #region EditTargetControls

        protected void EditTargetControls()
        {
            // No value is passed. The transaction only wraps the editor dialog so that its changes
            // to the target controls can be undone together.
            System.Web.UI.Design.ControlDesigner.InvokeTransactedChange(Component, EditTargetControlsCallback, null, "EditTargetControls");
        }

        private bool EditTargetControlsCallback(object context)
        {
            _designer.ShowTargetControlsEditor();
            return true;
        }
        #endregion

    }
    #region RadSkinManagerSkinEditor
    /// <summary>
    /// Drop-down skin picker shared by the manager's Skin property and by TargetControl items. The
    /// clicked skin is written immediately, and the selection is also returned as the edited value.
    /// </summary>
    public class RadSkinManagerSkinEditor : RadWebControlSkinEditor
    {
        /// <summary>
        /// Set only when the editor is opened on a TargetControl. The click handler then writes the
        /// skin to that item instead of to the manager.
        /// </summary>
        private TargetControl targetControl;

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // When the provider gives no component, it is taken from the action list that launched
            // the editor.
            component = GetComponent(provider);

            if (context.Instance is TargetControl)
            {
                targetControl = (TargetControl)context.Instance;
            }

            if (component == null)
            {
                component = ((DesignerActionList)context.Instance).Component;
            }

            editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            // Skins come from the embedded skin attributes registered for RadGrid, sorted by the
            // shared comparer, and the Grid preview images are used for every target.
            List<EmbeddedSkinAttribute> attributes = new List<EmbeddedSkinAttribute>(SkinRegistrar.GetAllEmbeddedSkinAttributes(typeof(UI.RadGrid)));
            attributes.Sort(new RadWebControlSkinEditor.EmbeddedSkinAttributeComparer());

            ListView lvwColor = new ListView();

            if (attributes.Count > 0)
            {
                lvwColor.Size = new Size(300, 450);
                lvwColor.MultiSelect = false;
                lvwColor.BorderStyle = BorderStyle.None;
                ImageList ilsColor = new ImageList();
                ilsColor.ColorDepth = ColorDepth.Depth24Bit;
                lvwColor.LargeImageList = ilsColor;
                lvwColor.HotTracking = true;
                lvwColor.Click += new EventHandler(ListView1_Click);

                bool setItemSize = false;

                foreach (EmbeddedSkinAttribute attr in attributes)
                {

                    string skinName = attr.Skin;
                    // For a skin named "Foo", this resolves to
                    // "SelleZo.Rad.Web.UI.Skins.Foo.Grid.Foo.gif". Skins whose assembly lacks that
                    // resource are left out of the list.
                    string manifestResource = String.Format("SelleZo.Rad.Web.UI.Skins.{0}.{1}.{0}.gif", skinName, "Grid");

                    Assembly asm = attr.Type.Assembly;
                    List<string> resources = new List<string>(asm.GetManifestResourceNames());

                    if (resources.IndexOf(manifestResource) != -1)
                    {
                        Image img = Image.FromStream(asm.GetManifestResourceStream(manifestResource));
                        // The first image found sets the size for the whole list, with each side
                        // capped at 256. A 300×120 preview gives 256×120.
                        if (!setItemSize)
                        {
                            int h = (img.Size.Height <= 256) ? img.Size.Height : 256;
                            int w = (img.Size.Width <= 256) ? img.Size.Width : 256;

                            ilsColor.ImageSize = new Size(w, h);
                            setItemSize = true;
                        }

                        ilsColor.Images.Add(skinName, img);
                        lvwColor.Items.Add(new ListViewItem(skinName, skinName));
                    }
                }

                // When only one skin was found, an extra entry keyed by SkinsAssemblyImageKey is
                // added as a message. That entry is never applied or returned as a skin.
                if (lvwColor.Items.Count == 1)
                {
                    using (Stream imgResource = GetType().Assembly.GetManifestResourceStream(SkinsAssemblyImageResource))
                    {
                        Image img = Image.FromStream(imgResource);
                        ilsColor.Images.Add(SkinsAssemblyImageKey, img);
                    }
                    lvwColor.Items.Add(new ListViewItem(SkinsAssemblyMessage, RadSkinManagerSkinEditor.SkinsAssemblyImageKey));
                    lvwColor.Items[1].ToolTipText = RadSkinManagerSkinEditor.SkinsAssemblyMessage;
                }

                editorService.DropDownControl(lvwColor);

                // The current skin, of the target control or else of the manager, is selected by
                // item key. If no item has that name, nothing is selected.
                if (targetControl != null)
                {
                    if (lvwColor.Items[targetControl.Skin] != null)
                    {
                        lvwColor.Items[targetControl.Skin].Selected = true;
                    }
                }
                else
                {
                    if (lvwColor.Items[((RadSkinManager)component).Skin] != null)
                    {
                        lvwColor.Items[((RadSkinManager)component).Skin].Selected = true;
                    }
                }
            }

            // The text of the selected item becomes the result. If nothing is selected, or only
            // the message entry is, the incoming value is returned unchanged.
            if (lvwColor.SelectedItems.Count > 0 && lvwColor.SelectedItems[0].ImageKey != RadSkinManagerSkinEditor.SkinsAssemblyImageKey)
            {
                value = lvwColor.SelectedItems[0].Text;
            }
            return value;
        }

        private void ListView1_Click(object sender, EventArgs e)
        {
            if (((ListView)sender).SelectedItems.Count > 0 && ((ListView)sender).SelectedItems[0].ImageKey != RadSkinManagerSkinEditor.SkinsAssemblyImageKey)
            {
                if (targetControl != null)
                {
                    // The skin is written through the descriptor so the host records the change.
                    // Managers are updated only when the component really is a RadSkinManager.
                    TypeDescriptor.GetProperties(typeof(TargetControl))["Skin"].SetValue(targetControl, ((ListView)sender).SelectedItems[0].Text);
                }
                else if (component is RadSkinManager)
                {
                    TypeDescriptor.GetProperties(typeof(RadSkinManager))["Skin"].SetValue(component, ((ListView)sender).SelectedItems[0].Text);
                }
            }

            // The drop-down closes on every click, including clicks on the message entry or on
            // empty space.
            if (editorService != null)
            {
                editorService.CloseDropDown();
            }
        }
    }
    #endregion
}
