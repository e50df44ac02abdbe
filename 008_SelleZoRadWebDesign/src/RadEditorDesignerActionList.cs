/*
 * Smart-tag action list for the editor control. GetSortedActionItems decides which commands to
 * show: adding the dialog, image-editor and spell-check HTTP handlers only while they are missing,
 * opening the configuration wizard, and copying the built-in dialogs only when a project path can
 * be found. The handler commands run through the inherited transacted change, and copying the
 * dialogs updates the designer afterwards. The class also serves as its own IServiceProvider so
 * helper code can reach designer services through it.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Resources;
using System.ComponentModel;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class RadEditorDesignerActionList : RadWebControlDesignerActionList, IServiceProvider
    {
        /// <summary>
        /// Kept to open the wizard and to refresh the designer after dialogs are copied.
        /// </summary>
        private RadEditorDesigner _designer;
        private RadEditor _editor;
        /// <summary>
        /// Refreshed on every GetSortedActionItems call; CopyBuiltinDialogs reads this value, and
        /// that command is only offered when it is non-empty.
        /// </summary>
        private string _projectPath;
        /// <summary>
        /// The three handler actions are created on first use by the properties below and then
        /// reused for the life of this list.
        /// </summary>
        private AddHttpHandlerAction _addDialogHandlerAction;
        private AddHttpHandlerAction _addSpellHandlerAction;
        private AddHttpHandlerAction _addImageEditorHandlerAction;

        public RadEditorDesignerActionList(RadEditorDesigner designer, IComponent component)
            : base(designer, component)
        {
            _designer = designer;
            // The as cast leaves the editor null when the component is not a RadEditor.
            _editor = component as RadEditor;
        }

        protected override string ProductName
        {
            get { return "Editor"; }
        }
     
        /// <summary>
        /// Items appear in this order: handler commands, wizard, copy command, then the base items;
        /// the handler checks run each time, so a command disappears once its handler exists.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection newCollection = new DesignerActionItemCollection();

            // One command covers two handlers, so it is offered while either the dialog handler or
            // the image-editor handler is missing.
            if(!this.AddDialogHandlerAction.HandlerExists || !this.AddImageEditorHandlerAction.HandlerExists)
            {
                newCollection.Add(new DesignerActionMethodItem(this, "AddDialogHandler", "Enable RadEditor Dialogs", "Dialogs", true));    
            }

            if (!this.AddSpellHandlerAction.HandlerExists)
            {
                newCollection.Add(new DesignerActionMethodItem(this, "AddSpellHandler", "Enable spell check for RadEditor", "SpellCheck", true));
            }

            newCollection.Add(new DesignerActionMethodItem(this, "EditTools", "Open Configuration Wizard", "Wizard", "Open Configuration Wizard", true));

            // This list is passed as the service provider, which is why the class implements
            // IServiceProvider.
            _projectPath = EnvDTEUtils.GetCurrentProjectPath(this);

            if (!string.IsNullOrEmpty(_projectPath))
            {
                newCollection.Add(new DesignerActionMethodItem(this, "CopyBuiltinDialogs", "Copy Built-in Dialogs to the Project", "Dialogs", "Enable customization of RadEditor Built-in Dialogs", true));
            }

            CopyActionItemsTo(base.GetSortedActionItems(), newCollection);

            return newCollection;
        }

        /// <summary>
        /// ShowDialog is modal, so the method returns only after the wizard form closes.
        /// </summary>
        private void EditTools()
        {
            //EditTools can be cancelled, nothing has changed - no need to raise the PropertyChanged event for the ToolsFile property
            var radEditorWizardForm = new RadEditorWizardForm("Edit Tools", _designer);
            radEditorWizardForm.ShowDialog();
        }

        /// <summary>
        /// Adds only the handlers that are still missing, each in its own transacted change; when
        /// both exist the method does nothing.
        /// </summary>
        private void AddDialogHandler()
        {
            if (!this.AddDialogHandlerAction.HandlerExists)
            {
                DoTransactedAddHttpHandler(this.AddDialogHandlerAction);              
            }

            if (!this.AddImageEditorHandlerAction.HandlerExists)
            {
                DoTransactedAddHttpHandler(this.AddImageEditorHandlerAction);
            }               
        }
        /// <summary>
        /// Nothing is copied or changed unless the user answers Yes to the confirmation.
        /// </summary>
        private void CopyBuiltinDialogs()
        {
            if (MessageBox.Show("This action will enable customization of RadEditor Built-in Dialogs." + Environment.NewLine + Environment.NewLine +
                "Are you sure you want to:" + Environment.NewLine + "    " + "1. Copy the built-in dialog user control files to RadEditorDialogs folder of your project, overwriting its content?" +
                Environment.NewLine + "    " + "2. Set the ExternalDialogsPath property to point to the RadEditorDialogs folder?",
                "Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Adds the folder name with exactly one backslash: a path ending in a backslash
                // gets "RadEditorDialogs" appended directly, otherwise a backslash is inserted
                // first.
                string externalDialogsPathFullName = _projectPath.EndsWith("\\") ? _projectPath + "RadEditorDialogs" : _projectPath +"\\RadEditorDialogs";

                var copyDialogsAction = new EnableBuiltinDialogsCustomizationAction(_editor, externalDialogsPathFullName, this);

                copyDialogsAction.EnableBuiltinDialogsCustomization();
                // Refreshes the designer so the new dialogs path shows up at once.
                _designer.Update();
            }
        }

        private void AddSpellHandler()
        {
            DoTransactedAddHttpHandler(this.AddSpellHandlerAction);
        }

        /// <summary>
        /// Runs the add inside a change labeled "AddHttpHandler", passing the handler action as the
        /// callback's context.
        /// </summary>
        private void DoTransactedAddHttpHandler(AddHttpHandlerAction addHttpHandlerAction)
        {
            DoTransactedChange(this.AddHttpHandlerCallback, "AddHttpHandler", addHttpHandlerAction);
        }

        /// <summary>
        /// Unwraps the handler action from the context and adds it; the result is true on every
        /// path.
        /// </summary>
        private bool AddHttpHandlerCallback(object context)
        {
            AddHttpHandlerAction addHandlerAction = context as AddHttpHandlerAction;
            this.AddHttpHandler(addHandlerAction);
            return true;
        }

        /// <summary>
        /// Created once, with the handler path made application-relative and the DialogHandler
        /// type, so later HandlerExists checks query the same instance.
        /// </summary>
        private AddHttpHandlerAction AddDialogHandlerAction
        {
            get
            {
                if (this._addDialogHandlerAction == null)
                {
                    this._addDialogHandlerAction = new AddHttpHandlerAction(this.Component, RadEditorDesignerActionList.MakePathApplicationRelative("SelleZo.Rad.Web.UI.DialogHandler.v8.aspx"), typeof(DialogHandler));
                }
                return this._addDialogHandlerAction;
            }
        }

        /// <summary>
        /// Same lazy pattern as the dialog handler, for the spell-check handler path and
        /// SpellCheckHandler type.
        /// </summary>
        private AddHttpHandlerAction AddSpellHandlerAction
        {
            get
            {
                if (this._addSpellHandlerAction == null)
                {
                    this._addSpellHandlerAction = new AddHttpHandlerAction(this.Component, RadEditorDesignerActionList.MakePathApplicationRelative("SelleZo.Rad.Web.UI.SpellCheckHandler.axd"), typeof(SpellCheckHandler));
                }
                return this._addSpellHandlerAction;
            }
        }

        /// <summary>
        /// Same lazy pattern, for the web resource handler path and the WebResource type.
        /// </summary>
        private AddHttpHandlerAction AddImageEditorHandlerAction
        {
            get
            {
                if (this._addImageEditorHandlerAction == null)
                {
                    this._addImageEditorHandlerAction = new AddHttpHandlerAction(this.Component, RadEditorDesignerActionList.MakePathApplicationRelative("~/SelleZo.Rad.Web.UI.WebResource.v8.axd"), typeof(Web.UI.WebResource));
                }
                return this._addImageEditorHandlerAction;
            }
        }

        /// <summary>
        /// Each string must match a private method name below, since the designer invokes the
        /// method by that name; ten learning links are added.
        /// </summary>
        protected override void AddControlSpecificResourceLinks(DesignerActionItemCollection actionItemsCollection)
        {
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenToolbars", "Toolbars", "Learning", "Open resource"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenUsingToolsFile", "Using ToolsFile", "Learning", "Open online resource"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenNewLineBehavior", "New Line Behavior", "Learning", "Open online resource"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenCleanWordFormatting", "Clean MS Word Formatting", "Learning", "Open resource"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenTrackChanges", "Track Changes", "Learning", "Open resource"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenSpellchecker", "Spellchecker", "Learning", "Open online resource"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenFileManagers", "File Managers", "Learning", "Open online resource"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenImportAndExportToDocx", "Import and Export to .docx", "Learning", "Open resource"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenAdaptiveBehavior", "Adaptive Editor", "Learning", "Open online resource"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenInlineEditing", "InlineEditing", "Learning", "Open online resource"));
        }

        private void OpenConfigurationWIzard()
        {
            OpenResource("http://docs.telerik.com/devtools/aspnet-ajax/controls/editor/design-time/configuration-wizard", "Open Resource");
        }

        private void OpenToolbars()
        {
            OpenResource("http://docs.telerik.com/devtools/aspnet-ajax/controls/editor/functionality/toolbars/overview", "Open Resource");
        }

        private void OpenUsingToolsFile()
        {
            OpenResource("http://docs.telerik.com/devtools/aspnet-ajax/controls/editor/functionality/toolbars/using-toolsfile.xml", "Open Resource");
        }

        private void OpenNewLineBehavior()
        {
            OpenResource("http://docs.telerik.com/devtools/aspnet-ajax/controls/editor/managing-content/control-new-line-behavior", "Open Resource");
        }

        private void OpenCleanWordFormatting()
        {
            OpenResource("http://docs.telerik.com/devtools/aspnet-ajax/controls/editor/managing-content/pasting-content/clean-ms-word-formatting", "Open Resource");
        }

        private void OpenTrackChanges()
        {
            OpenResource("http://docs.telerik.com/devtools/aspnet-ajax/controls/editor/functionality/track-changes-and-comments/track-changes", "Open Resource");
        }

        private void OpenSpellchecker()
        {
            OpenResource("http://docs.telerik.com/devtools/aspnet-ajax/controls/editor/functionality/spellchecker/overview", "Open Resource");
        }

        private void OpenFileManagers()
        {
            OpenResource("http://demos.telerik.com/aspnet-ajax/editor/examples/filemanagers/defaultcs.aspx", "Open Resource");
        }

        private void OpenImportAndExportToDocx()
        {
            OpenResource("http://demos.telerik.com/aspnet-ajax/editor/examples/import-export/docx-import-export/defaultcs.aspx", "Open Resource");
        }

        private void OpenAdaptiveBehavior()
        {
            OpenResource("http://demos.telerik.com/aspnet-ajax/editor/examples/mobile-and-touch-support/adaptive-behavior/defaultcs.aspx", "Open Resource");
        }

        private void OpenInlineEditing()
        {
            OpenResource("http://demos.telerik.com/aspnet-ajax/editor/examples/inline-editing/defaultcs.aspx", "Open Resource");
        }

        #region IServiceProvider members
        /// <summary>
        /// Explicit implementation that forwards to the inherited GetService, letting this list be
        /// handed to helpers that need an IServiceProvider.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            return GetService(serviceType);
        }
        #endregion
    }
}
