/*
 * Holds a workflow's culture name, UI culture name and localizable flag as stored element
 * properties, and turns them into cached CultureInfo objects and a ResourceManager on demand. The
 * two name setters write through Set and then clear the matching cache. The next read of Culture
 * or UICulture then rebuilds it from the new name under the SyncRoot lock. The resource manager is
 * built once, from the parent workflow's name and space, and is handed out only while
 * IsLocalizable is true. All cache fields are NonSerialized, so after deserialization they start
 * empty and are rebuilt on first use.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Resources;

using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Represents the globalization settings of the workflow.
    /// </summary>
    [Serializable]
    public sealed class WorkflowGlobalization : WorkflowElement
    {
        /// <summary>
        /// Becomes true once the culture lookup has run, even when the name was empty and the
        /// result stayed null, so an empty name is not looked up again on every read.
        /// </summary>
        [NonSerialized]
        bool isCultureInitialized;
        [NonSerialized]
        bool isUICultureInitialized;
        [NonSerialized]
        CultureInfo culture;
        [NonSerialized]
        CultureInfo uiCulture;
        [NonSerialized]
        ResourceManager resourceManager;
        
        /// <summary>
        /// Gets or sets the name of the culture.
        /// </summary>
        /// <value>The name of the culture.</value>
        [RsCategory("CmWorkflowGlobalizationCategory")]
        [RsDisplayName("CmWorkflowGlobalizationCultureDisplayName")]
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.WorkflowGlobalizationCultureWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        public string CultureName
        {
            get
            {
                return Get("CultureName", String.Empty);
            }
            set
            {
                // String.Compare with two arguments is case-sensitive, so changing only the letter
                // case of the name, such as "de-de" to "de-DE", still counts as a change and
                // resets the cached culture.
                if (String.Compare(this.CultureName, value) != 0)
                {
                    Set("CultureName", value);
                    // Without this reset the Culture getter would keep returning the object built
                    // from the previous name, because its initialized flag would still be set.
                    ResetCulture();
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the name of the UI culture.
        /// </summary>
        /// <value>The name of the UI culture.</value>
        [RsCategory("CmWorkflowGlobalizationCategory")]
        [RsDisplayName("CmWorkflowGlobalizationUICultureDisplayName")]
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.WorkflowGlobalizationUICultureWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        public string UICultureName
        {
            get
            {
                return Get("UICultureName", String.Empty);
            }
            set
            {
                if (String.Compare(UICultureName, value) != 0)
                {
                    Set("UICultureName", value);
                    ResetUICulture();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value which determines whether the workflow is localizable.
        /// </summary>
        /// <value>
        /// <c>true</c> if localizable otherwise <c>false</c>.
        /// </value>
        [RsCategory("CmWorkflowGlobalizationCategory")]
        [RsDisplayName("CmWorkflowGlobalizationIsLocalizableDisplayName")]
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.WorkflowGlobalizationIsLocalizableWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        public bool IsLocalizable
        {
            get
            {
                return Get<bool>("IsLocalizable");
            }
            set
            {
                if (this.IsLocalizable != value)
                {
                    Set("IsLocalizable", value);
                }
            }
        }

        internal CultureInfo Culture
        {
            get
            {
                // Double-checked initialization: the unlocked test skips the lock once the culture
                // is built, and the second test inside the lock keeps two threads from both
                // building it.
                if (!isCultureInitialized)
                {
                    lock (SyncRoot)
                    {
                        if (!isCultureInitialized)
                        {
                            string cultureName = this.CultureName;
                            // An empty or missing name leaves the field null, so the property
                            // returns null while still marking the lookup as done.
                            if (!string.IsNullOrEmpty(cultureName))
                            {
                                culture = GlobalizationInfo.CreateCulture(cultureName);
                            }
                            isCultureInitialized = true;
                        }
                    }
                }
                return culture;
            }
        }

        internal CultureInfo UICulture
        {
            get
            {
                if (!isUICultureInitialized)
                {
                    lock (SyncRoot)
                    {
                        if (!isUICultureInitialized)
                        {
                            string cultureName = this.UICultureName;
                            if (!string.IsNullOrEmpty(cultureName))
                            {
                                uiCulture = GlobalizationInfo.CreateCulture(cultureName);
                            }
                            isUICultureInitialized = true;
                        }
                    }
                }
                return uiCulture;
            }
        }

        internal ResourceManager ResourceManager
        {
            get
            {
                // When the workflow is not localizable this returns null without touching the
                // cache, so a manager built earlier is handed out again once the flag is switched
                // back on.
                if (IsLocalizable)
                {
                    EnsureResourceManager();
                    return resourceManager;
                }
                else
                {
                    return null;
                }
            }
        }
        
        /// <summary>
        /// Resets the culture.
        /// </summary>
        void ResetCulture()
        {
            // Clearing under the same lock as the getter means a reset cannot interleave with a
            // build in progress: it runs either before the build or after it, and then clears the
            // result.
            lock (SyncRoot)
            {
                this.culture = null;
                this.isCultureInitialized = false;
            }
        }
        
        /// <summary>
        /// Resets the UI culture.
        /// </summary>
        void ResetUICulture()
        {
            lock (SyncRoot)
            {
                this.uiCulture = null;
                this.isUICultureInitialized = false;
            }
        }
        
        /// <summary>
        /// Ensures the resource manager is set.
        /// </summary>
        void EnsureResourceManager()
        {
            if (this.resourceManager == null)
            {
                lock (SyncRoot)
                {
                    // Rechecked inside the lock so only one thread builds the manager; the parent
                    // element must be a Workflow, or the cast below throws InvalidCastException.
                    if (this.resourceManager == null)
                    {
                        // Using Parent because Workflow isn't attached.
                        Workflow workflow = (Workflow)Parent;

                        // The provider receives the workflow name as the base name plus a path
                        // that joins the space name and the workflow name; for a space "Sales" and
                        // a workflow "Order" the path is "Sales\Order" on Windows.
                        this.resourceManager = Context.Provider.GetService<IResourceManagerProvider>().
                            GetResourceManager(workflow.Name, System.IO.Path.Combine(workflow.Space.Name, workflow.Name));
                    }
                }
            }
        }
    }
}
