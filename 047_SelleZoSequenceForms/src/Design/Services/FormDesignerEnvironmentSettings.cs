/*
 * Provides fixed, read-only designer settings for each form view template compatibility level. The
 * static constructor builds one shared instance for V7 and one for V8, and GetSettings returns the
 * cached instance for the requested level. The constructor and all setters are private, so outside
 * code cannot create other instances or change these values. The two levels differ in control
 * template folder, data source control type, tag prefix and designer extensions.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Layouts;

namespace SelleZo.Sequence.Forms.Design.Services
{
    public class FormDesignerEnvironmentSettings : IFormDesignerEnvironmentSettings
    {
        /// <summary>
        /// The static constructor fills this once, and afterwards it is only read, so every call
        /// with a given level returns the same instance.
        /// </summary>
        private static Dictionary<FormViewTemplateCompatibilityLevel, IFormDesignerEnvironmentSettings> settingsCache;

        static FormDesignerEnvironmentSettings()
        {
            settingsCache = new Dictionary<FormViewTemplateCompatibilityLevel, IFormDesignerEnvironmentSettings>();

            // The single-argument Type.GetType returns null when the type cannot be resolved, so
            // DataSourceControlType can be null.
            settingsCache.Add(FormViewTemplateCompatibilityLevel.V7, new FormDesignerEnvironmentSettings
            {
                CompatibilityLevel = FormViewTemplateCompatibilityLevel.V7,
                ControlTemplatesVirtualPath = "~/Shared Resources/Components/Forms/ControlTemplates",
                DataSourceControlType = Type.GetType("SelleZo.Sequence.Forms.Web.UI.Controls.DataSource, SelleZo.Sequence.Forms.Web, Version=7.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1"),
                ControlTagPrefix = "sq",
                DataSourceControlTagName = "DataSource",
                Extensions = new List<IFormDocumentDesignerExtensionFactory>()
            });

            // V8 uses its own template folder and the "sq8" prefix. It is the only level that
            // registers the layout extension factory, while V7's extension list is empty.
            settingsCache.Add(FormViewTemplateCompatibilityLevel.V8, new FormDesignerEnvironmentSettings
            {
                CompatibilityLevel = FormViewTemplateCompatibilityLevel.V8,
                ControlTemplatesVirtualPath = "~/Shared Resources/Components/Forms/ControlTemplatesV8",
                DataSourceControlType = Type.GetType("SelleZo.Sequence.Forms.Web.UI.Controls.DataSource, SelleZo.Sequence.Forms.Web.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1"),
                ControlTagPrefix = "sq8",
                DataSourceControlTagName = "DataSource",
                Extensions = new List<IFormDocumentDesignerExtensionFactory>() { new LayoutFormDocumentDesignerExtensionFactory() }
            });
        }

        private FormDesignerEnvironmentSettings()
        {
        }

        #region 'IFormDesignerEnvironmentSettings' Implementation

        public FormViewTemplateCompatibilityLevel CompatibilityLevel
        {
            get;
            private set;
        }

        public string ControlTemplatesVirtualPath
        {
            get;
            private set;
        }

        public Type DataSourceControlType
        {
            get;
            private set;
        }

        public string ControlTagPrefix
        {
            get;
            private set;
        }

        public string DataSourceControlTagName
        {
            get;
            private set;
        }

        /// <summary>
        /// The list is a mutable List shared by every caller of the cached instance, so changing it
        /// affects every later use of that level.
        /// </summary>
        public IList<IFormDocumentDesignerExtensionFactory> Extensions
        {
            get;
            private set;
        }

        #endregion

        /// <summary>
        /// Any level without an entry, meaning anything other than V7 or V8, makes the dictionary
        /// indexer throw KeyNotFoundException.
        /// </summary>
        public static IFormDesignerEnvironmentSettings GetSettings(FormViewTemplateCompatibilityLevel compatibilityLevel)
        {
            return settingsCache[compatibilityLevel];
        }
    }
}
