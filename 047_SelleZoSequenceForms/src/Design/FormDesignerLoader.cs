/*
 * Loads a form into a designer host and tracks whether it has unsaved edits. BeginLoad gets the
 * FormDocumentLoader service and makes sure its document is loaded. It then creates a FormControl
 * root, adds it to the host's container and has the root's FormDocumentDesigner load the document.
 * After a successful load the loader subscribes to the form document change service, and any
 * change event sets IsModified. Flush pushes edits through the root designer and notifies the
 * content loader; Reload rebuilds through the same designer with change tracking paused.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Web.UI;

using SelleZo.Sequence.Forms.Design.Utility;
using SelleZo.Sequence.Forms.Web.UI;

namespace SelleZo.Sequence.Forms.Design {

    internal sealed class FormDesignerLoader : DesignerLoader {

        private IDesignerLoaderHost designerLoaderHost;
        private FormDocumentLoader contentLoader;
        /// <summary>
        /// True while loading or reloading, so change events raised while the designer is being
        /// built do not count as edits.
        /// </summary>
        private bool ignoreDocumentChangedNotification;

        private bool isLoaded;
        private bool isModified;

        internal FormDesignerLoader() {
        }

        public sealed override bool Loading {
            get {
                return base.Loading;
            }
        }

        internal bool IsLoaded {
            get {
                return isLoaded;
            }
        }

        internal bool IsModified {
            get {
                return isModified;
            }
            set {
                isModified = value;
            }
        }

        public sealed override void BeginLoad(IDesignerLoaderHost designerLoaderHost) {
            this.designerLoaderHost = designerLoaderHost;

            isLoaded = false;
            ignoreDocumentChangedNotification = true;

            // Unsubscribing first keeps a repeated BeginLoad from attaching the handlers twice;
            // removing a handler that was never added has no effect.
            UnregisterFormDocumentChangeServiceEvents();

            contentLoader = this.designerLoaderHost.GetService<FormDocumentLoader>();
            // The content loader is loaded at most once; a later BeginLoad reuses its document.
            if (!contentLoader.IsLoaded) {
                contentLoader.Load(this.designerLoaderHost);
            }

            Load();
        }

        public sealed override void Flush() {
            // Does nothing before a successful load, or when nothing has changed since the last
            // flush.
            if (isLoaded && IsModified) {
                try {
                    IComponent rootComponent = designerLoaderHost.RootComponent;
                    FormDocumentDesigner designer = (FormDocumentDesigner)designerLoaderHost.
                        GetDesigner(rootComponent);
                    designer.Flush();
                }
                catch {
                    throw;
                }
                // The flags change only after the designer flush returns. If it throws, IsModified
                // stays true, so a later Flush tries again.
                isModified = false;
                contentLoader.SetModified();
            }
        }

        public override void Dispose() {
            UnregisterFormDocumentChangeServiceEvents();
        }

        internal void Reload() {
            if (IsLoaded) {
                isLoaded = false;
                ignoreDocumentChangedNotification = true;

                UnregisterFormDocumentChangeServiceEvents();

                // Handlers are detached and the ignore flag is set before the designer reloads,
                // and both are restored afterwards, so the rebuild does not mark the form
                // modified. IsModified itself is left as it was.
                FormDocumentDesigner designer = (FormDocumentDesigner)designerLoaderHost.
                    GetDesigner(designerLoaderHost.RootComponent);
                designer.Reload();

                isLoaded = true;

                RegisterFormDocumentChangeServiceEvents();
                ignoreDocumentChangedNotification = false;
            }
        }

        private void Load() {
            // get name of root component
            string rootComponentName;
            Control rootComponent = CreateRootComponent(out rootComponentName);
            // Adding the root to the host's container is what gives it a designer, so this must
            // come before GetDesigner.
            designerLoaderHost.Container.Add(rootComponent, rootComponentName);

            bool loadSucceeded = true;
            ArrayList loadErrors = null;
            try {
                FormDocumentDesigner rootDesigner = (FormDocumentDesigner)designerLoaderHost.
                    GetDesigner(rootComponent);
                rootDesigner.Load(this.contentLoader.Document);
            }
            catch (Exception e) {
                // A failed load removes the root again and hands the exception to EndLoad as the
                // only load error.
                designerLoaderHost.Container.Remove(rootComponent);
                loadSucceeded = false;
                loadErrors = new ArrayList();
                loadErrors.Add(e);
            }

            if (loadSucceeded) {
                isLoaded = true;

                RegisterFormDocumentChangeServiceEvents();
                ignoreDocumentChangedNotification = false;
            }
            // EndLoad is called on both paths, with loadErrors null on success.
            designerLoaderHost.EndLoad(rootComponentName, loadSucceeded, loadErrors);
        }

        private Control CreateRootComponent(out string rootComponentName) {
            rootComponentName = "FormControl";
            return new FormControl();
        }

        private void RegisterFormDocumentChangeServiceEvents() {
            IFormDocumentChangeService changeService = (IFormDocumentChangeService)
                designerLoaderHost.GetService(typeof(IFormDocumentChangeService));
            if (changeService != null) {
                changeService.DocumentChanged += new EventHandler(OnDocumentChanged);
                changeService.ElementChanged += new FormElementChangedEventHandler(OnFormElementEvent);
                changeService.ElementAdded += new FormDocumentFragmentEventHandler(OnFormDocumentFragmentEvent);
                changeService.ElementMoved += new FormDocumentFragmentEventHandler(OnFormDocumentFragmentEvent);
                changeService.ElementRemoved += new FormElementEventHandler(OnFormElementRemovedEvent);
            }
        }

        private void UnregisterFormDocumentChangeServiceEvents() {
            IFormDocumentChangeService changeService = (IFormDocumentChangeService)
                designerLoaderHost.GetService(typeof(IFormDocumentChangeService));
            if (changeService != null) {
                changeService.DocumentChanged -= new EventHandler(OnDocumentChanged);
                changeService.ElementChanged -= new FormElementChangedEventHandler(OnFormElementEvent);
                changeService.ElementAdded -= new FormDocumentFragmentEventHandler(OnFormDocumentFragmentEvent);
                changeService.ElementMoved -= new FormDocumentFragmentEventHandler(OnFormDocumentFragmentEvent);
                changeService.ElementRemoved -= new FormElementEventHandler(OnFormElementRemovedEvent);
            }
        }

        private void OnDocumentChanged(object sender, EventArgs e) {
            SetModified();
        }

        private void OnFormDocumentFragmentEvent(object sender, FormDocumentFragmentEventArgs e) {
            SetModified();
        }

        private void OnFormElementEvent(object sender, FormElementChangedEventArgs e) {
            SetModified();
        }

        private void OnFormElementRemovedEvent(object sender, FormElementEventArgs e) {
            SetModified();
        }

        /// <summary>
        /// Every change event routes here, so all of them have the same effect. They count only
        /// after a successful load and outside a reload.
        /// </summary>
        private void SetModified() {
            if (!ignoreDocumentChangedNotification && isLoaded) {
                IsModified = true;
            }
        }

    }

}
