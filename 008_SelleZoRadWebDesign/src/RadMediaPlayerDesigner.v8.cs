using System;
using System.Collections.Generic;
using System.Web.UI.Design;
using System.Windows.Forms.Design;
using SelleZo.Rad.Web.UI;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Smart-tag panel for RadMediaPlayer. Every property setter goes through TypeDescriptor rather
    /// than assigning the control directly, so the designer host sees a normal property change that
    /// can be undone and serialized.
    /// </summary>
    public class MediaPlayerDesignerActionList : RadWebControlDesignerActionList
    {
        private readonly RadMediaPlayerDesigner mediaPlayerDesigner;

        public MediaPlayerDesignerActionList(
            RadMediaPlayerDesigner baseDesigner,
            IComponent component)
            : base(baseDesigner, component)
        {
            // The typed designer is kept so the wizard and the sources editor can be opened from
            // the action methods.
            mediaPlayerDesigner = baseDesigner;
        }

        /// <summary>
        /// Gets product's name.
        /// </summary>
        protected override string ProductName
        {
            get
            {
                return "MediaPlayer";
            }
        }

        /// <summary>
        /// Gets product's name link.
        /// </summary>
        private string ProductNameLink
        {
            get { return "media-player"; }
        }

        /// <summary>
        /// Opens the online examples page.
        /// </summary>
        protected override void OpenOnlineExamples()
        {
            // The format string comes from the base list and takes the product's link segment as
            // its only argument.
            OpenResource(string.Format(base.OnlineExamplesFormatString, this.ProductNameLink), "Open Resource");
        }

        /// <summary>
        /// Gets the sorted action list items.
        /// </summary>
        /// <returns>Returns a collection of DesignerActionItem objects.</returns>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            // The items added here appear in this order in the smart-tag panel, ahead of the items
            // inherited from the base list.
            DesignerActionItemCollection items = new DesignerActionItemCollection();

            // The method items name the methods by string, so renaming EditSources or
            // OpenWizardCommand silently removes the entry from the panel.
            items.Add(new DesignerActionMethodItem(this, "EditSources", "Edit Sources Collection"));

            items.Add(new DesignerActionMethodItem(this, "OpenWizardCommand", "Open Configuration Wizard"));

            // Property items bind by name to the public properties below. Title and Sources have
            // properties but are not listed, so they do not appear in the panel.
            items.Add(new DesignerActionPropertyItem("Source", "Source"));

            items.Add(new DesignerActionPropertyItem("HDSource", "HDSource"));

            items.Add(new DesignerActionPropertyItem("Poster", "Poster"));

            items.Add(new DesignerActionPropertyItem("AutoPlay", "AutoPlay"));

            items.Add(new DesignerActionPropertyItem("StartVolume", "StartVolume"));

            items.Add(new DesignerActionPropertyItem("StartTime", "StartTime"));

            // Base items are appended after the player-specific ones so the shared entries stay at
            // the bottom.
            base.CopyActionItemsTo(base.GetSortedActionItems(), items);

            return items;
        }

        /// <summary>
        /// Showes the RadMediaPlayer Wizard.
        /// </summary>
        protected void OpenWizardCommand()
        {
            // The wizard runs inside a designer transaction, and the callback's return value
            // decides whether the change is committed.
            System.Web.UI.Design.ControlDesigner.InvokeTransactedChange(mediaPlayerDesigner.Component, OpenWizardCallback, null, "Open Configuration Wizard");
        }

        /// <summary>
        /// Executes the designer's verb callback.
        /// </summary>
        /// <param name="context">An arbitrary object value useful to the callback.</param>
        /// <returns>true if the change should be committed to the control being designed; otherwise, false.</returns>
        private bool OpenWizardCallback(object context)
        {
            // Any exception thrown by the wizard is shown to the user and the transaction is not
            // committed.
            bool shouldCommitChange = false;

            try
            {
                if (new RadMediaPlayerWizardForm("General", mediaPlayerDesigner).ShowDialog() == DialogResult.OK)
                {
                    shouldCommitChange = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

            return shouldCommitChange;
        }

        /// <summary>
        /// Showes the RadMediaPlayer CollectionEditor
        /// </summary>
        protected void EditSources()
        {
            // The transaction wraps the collection editor, which also opens its own nested
            // transaction.
            System.Web.UI.Design.ControlDesigner.InvokeTransactedChange(this.Component, EditSourcesCallback, null, "EditSources");
        }

        /// <summary>
        /// Executes the designer's verb callback.
        /// </summary>
        /// <param name="context">An arbitrary object value useful to the callback.</param>
        /// <returns>true if the change should be committed to the control being designed; otherwise, false.</returns>
        private bool EditSourcesCallback(object context)
        {
            mediaPlayerDesigner.ShowMediaPlayerSourcesCollectionEditor();
            // This always reports a commit, even if the editor was cancelled or failed.
            return true;
        }

        /// <summary>
        /// Gets and sets the RadMediaPlayer Source.
        /// </summary>
        [Editor(typeof(UrlEditor), typeof(UITypeEditor))]
        public string Source
        {
            get
            {
                return ((RadMediaPlayer)base.Component).Source;
            }
            set
            {
                TypeDescriptor.GetProperties((RadMediaPlayer)base.Component)["Source"].SetValue((RadMediaPlayer)base.Component, value);
            }
        }

        /// <summary>
        /// Gets and sets RadMediaPlayer  HDSource
        /// </summary>
        [Editor(typeof(UrlEditor), typeof(UITypeEditor))]
        public string HDSource
        {
            get
            {
                return ((RadMediaPlayer)base.Component).HDSource;
            }
            set
            {
                TypeDescriptor.GetProperties((RadMediaPlayer)base.Component)["HDSource"].SetValue((RadMediaPlayer)base.Component, value);
            }
        }

        /// <summary>
        /// Gets and Sets RadMediaPlayer Poster.
        /// </summary>
        [Editor(typeof(UrlEditor), typeof(UITypeEditor))]
        public string Poster
        {
            get
            {
                return ((RadMediaPlayer)base.Component).Poster;
            }
            set
            {
                TypeDescriptor.GetProperties((RadMediaPlayer)base.Component)["Poster"].SetValue((RadMediaPlayer)base.Component, value);
            }
        }

        /// <summary>
        /// Gets and Sets RadMediaPlayer Title
        /// </summary>
        public string Title
        {
            get
            {
                return ((RadMediaPlayer)base.Component).Title;
            }
            set
            {
                TypeDescriptor.GetProperties((RadMediaPlayer)base.Component)["Title"].SetValue((RadMediaPlayer)base.Component, value);
            }
        }

        /// <summary>
        /// Gets and Sets RadMediaPlayer Autoplay
        /// </summary>
        public bool AutoPlay
        {
            get
            {
                return ((RadMediaPlayer)base.Component).AutoPlay;
            }
            set
            {
                TypeDescriptor.GetProperties((RadMediaPlayer)base.Component)["AutoPlay"].SetValue((RadMediaPlayer)base.Component, value);
            }
        }

        /// <summary>
        /// Gets and sets RadMediaPlayer StartVolume
        /// </summary>
        public int StartVolume
        {
            get
            {
                return ((RadMediaPlayer)base.Component).StartVolume;
            }
            set
            {
                TypeDescriptor.GetProperties((RadMediaPlayer)base.Component)["StartVolume"].SetValue((RadMediaPlayer)base.Component, value);
            }
        }

        /// <summary>
        /// Gets and Sets RadMediaPlayer StartTime
        /// </summary>
        public double StartTime
        {
            get
            {
                return ((RadMediaPlayer)base.Component).StartTime;
            }
            set
            {
                TypeDescriptor.GetProperties((RadMediaPlayer)base.Component)["StartTime"].SetValue((RadMediaPlayer)base.Component, value);
            }
        }

        /// <summary>
        /// Media Player Sources Collection
        /// </summary>
        public MediaPlayerSourcesCollection Sources
        {
            get
            {
                return ((RadMediaPlayer)base.Component).Sources;
            }
            set
            {
                TypeDescriptor.GetProperties((RadMediaPlayer)base.Component)["Sources"].SetValue((RadMediaPlayer)base.Component, value);
            }
        }
    }

    /// <summary>
    /// Also acts as the IWindowsFormsEditorService that is handed to the sources collection editor,
    /// and only ShowDialog does any work.
    /// </summary>
    public class RadMediaPlayerDesigner : System.Web.UI.Design.ControlDesigner, IWindowsFormsEditorService
    {
        #region Constructor

        //Contains the actual RadMediaPlayer instance
        private RadMediaPlayer mediaPlayer;

        /// <summary>
        /// RadMediaPlayer Designer constructor
        /// </summary>
        public RadMediaPlayerDesigner()
        {
            
        }

        /// <summary>
        /// Initializes the mediaPlayer variable
        /// </summary>
        /// <param name="component"></param>
        public override void Initialize(IComponent component)
        {
            // The typed reference is set before base initialization so it is already available
            // while the base runs.
            mediaPlayer = (RadMediaPlayer)component;
            base.Initialize(component);
        }

        #endregion

        #region DesignerActionLists

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actionListsCollectors = new DesignerActionListCollection();
                // The player-specific list comes first so its items lead the smart-tag panel.
                actionListsCollectors.Add(new MediaPlayerDesignerActionList(this, base.Component));
                actionListsCollectors.AddRange(base.ActionLists);
                return actionListsCollectors;
            }
        }

        #endregion

        #region CollectionEditor

        /// <summary>
        /// Method showing the MediaPlayerSources Collection Editor
        /// </summary>
        public void ShowMediaPlayerSourcesCollectionEditor()
        {
            MediaPlayerSourcesEditorForm newCollectionEditor = new MediaPlayerSourcesEditorForm(typeof(MediaPlayerSourcesCollection), mediaPlayer, "RadMediaPlayer");
            // This context supplies the designer itself as the editor service, and the site for
            // every other service.
            MediaPlayerTypeDescriptorContext newCollectionContext = new MediaPlayerTypeDescriptorContext(Component, this);
            try
            {
                // Any exception from the editor is swallowed, so a failure just closes the editor
                // with no message.
                newCollectionEditor.EditValue(newCollectionContext, newCollectionContext, (MediaPlayerSourcesCollection)(mediaPlayer.Sources));
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Empty method, non used by RadMediaPlayer.
        /// </summary>
        public void CloseDropDown()
        {
            
        }

        /// <summary>
        /// Empty method, not used by RadMediaPlayer.
        /// </summary>
        /// <param name="control"></param>
        public void DropDownControl(System.Windows.Forms.Control control)
        {
            
        }

        /// <summary>
        /// Method to show RadMediaPlayer dialog.
        /// </summary>
        /// <param name="dialog"></param>
        /// <returns></returns>
        public DialogResult ShowDialog(Form dialog)
        {
            // Requires the component to be sited and an IUIService to be available. Otherwise this
            // throws a NullReferenceException.
            return ((IUIService)Component.Site.GetService(typeof(IUIService))).ShowDialog(dialog);
        }
        #endregion
    }
}
