/*
 * Design-time settings for the form designer, kept through the base options' Get and Set under
 * string keys. DisplayMode decides how several settings are read. Modes 0 (Basic) and 1 (Advanced)
 * fix those settings to preset values whatever is stored; any other value (Custom) reads the
 * stored ones. Two shared instances, Basic and Advanced, are built with those modes. Markup editor
 * settings live in a nested FormDesignerMarkupOptions whose changes are raised again here.
 */
using System;

namespace SelleZo.Sequence.Forms.Design {

    [Serializable]
    public class FormDesignerOptions : SelleZo.Sequence.Design.Services.DesignerOptions {

        /// <summary>
        /// The presets differ only in DisplayMode, which drives every mode-dependent getter below.
        /// </summary>
        private static readonly FormDesignerOptions.PredefinedFormDesignerOptions basicOptions =
            new FormDesignerOptions.PredefinedFormDesignerOptions(0);
        private static readonly FormDesignerOptions.PredefinedFormDesignerOptions advancedOptions =
            new FormDesignerOptions.PredefinedFormDesignerOptions(1);

        public static readonly string BasicToolboxId =
            "Sequence.AspMarkupFormDesigner.Basic";
        public static readonly string AdvancedToolboxId =
            "Sequence.AspMarkupFormDesigner";

        #region Design Time UI (legacy)
        public byte DisplayMode {
            get {
                return Get<byte>("DisplayMode", 0);
            }
            set {
                Set<byte>("DisplayMode", value);
            }
        }

        public bool DisplayNonVisualControls {
            get {
                byte displayMode = DisplayMode;
                // Modes 0 and 1 ignore the stored value: Basic gives false and Advanced gives
                // true. Only Custom (any value of 2 or more) reads the stored setting, with false
                // as the default.
                if (displayMode <= 1) {
                    return displayMode == 1;
                }
                return Get<bool>("DisplayNonVisualControls", false);
            }
            set {
                Set<bool>("DisplayNonVisualControls", value);
            }
        }

        public bool UseAdvancedUserInterface {
            get {
                byte displayMode = DisplayMode;
                // Same rule as DisplayNonVisualControls: true in Advanced, false in Basic, and the
                // stored value in Custom.
                if (displayMode <= 1) {
                    return displayMode == 1;
                }
                return Get<bool>("UseAdvancedUserInterface", false);
            }
            set {
                Set<bool>("UseAdvancedUserInterface", value);
            }
        }

        public bool AutoManageDataSource {
            get {
                byte displayMode = DisplayMode;
                // The reverse of the two settings above: Basic gives true and Advanced gives
                // false.
                if (displayMode <= 1) {
                    return displayMode == 0;
                }
                return Get<bool>("AutoManageDataSource", false);
            }
            // In Basic or Advanced mode, a value set here is stored but not returned until
            // DisplayMode becomes Custom.
            set {
                Set<bool>("AutoManageDataSource", value);
            }
        }

        public bool AutoRegisterWithDataManager {
            get {
                byte displayMode = DisplayMode;
                if (displayMode <= 1) {
                    return displayMode == 0;
                }
                return Get<bool>("AutoRegisterWithDataManager", false);
            }
            set {
                Set<bool>("AutoRegisterWithDataManager", value);
            }
        }

        public string ToolboxId {
            get {
                // Mode 0 gives BasicToolboxId and mode 1 gives AdvancedToolboxId. Custom reads the
                // stored "ToolboxName" value, falling back to BasicToolboxId. The setter also
                // writes "ToolboxName", so it only takes effect in Custom mode.
                switch (DisplayMode) {
                    case 0:
                        return BasicToolboxId;
                    case 1:
                        return AdvancedToolboxId;
                    default:
                        return Get<string>("ToolboxName", BasicToolboxId);
                }
            }
            set {
                Set<string>("ToolboxName", value);
            }
        }
        #endregion

        #region Design Time UI
        public byte PropertyGridSort {
            get {
                return Get<byte>("PropertyGridSort", 0);
            }
            set {
                Set<byte>("PropertyGridSort", value);
            }
        }

        public bool VisibleBorders {
            get {
                return Get<bool>("VisibleBorders", true);
            }
            set {
                Set<bool>("VisibleBorders", value);
            }
        }

        public bool ShowGrid {
            get {
                return Get<bool>("ShowGrid", false);
            }
            set {
                Set<bool>("ShowGrid", value);
            }
        }

        public FormDesignerMarkupOptions MarkupOptions {
            get {
                return Get<FormDesignerMarkupOptions>("MarkupOptions");
            }
            set {
                // Making this instance the new value's parent is what routes its changes into
                // OnPropertyChangedInternal; a null value is stored without that step.
                if (value != null) {
                    value.SetParent(this);
                }
                Set<FormDesignerMarkupOptions>("MarkupOptions", value);
            }
        }

        public byte DesignerViewMode {
            get {
                return Get<byte>("DesignerViewMode");
            }
            set {
                Set<byte>("DesignerViewMode", value);
            }
        }

        public string Screen {
            get {
                return Get<string>("Screen");
            }
            set {
                Set<string>("Screen", value);
            }
        }
        #endregion

        public static FormDesignerOptions Basic {
            get {
                return basicOptions;
            }
        }

        public static FormDesignerOptions Advanced {
            get {
                return advancedOptions;
            }
        }

        internal void OnPropertyChangedInternal(string propertyName) {
            // Lets FormDesignerMarkupOptions raise this object's change notification, with names
            // such as "MarkupOptions.Font".
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// The values of DisplayMode: the Basic and Advanced presets, and Custom, which reads the
        /// stored values (the settings page lists them in this order).
        /// </summary>
        public static class DisplayModeKind {
            public const byte Basic = 0;
            public const byte Advanced = 1;
            public const byte Custom = 2;
        }

        private class PredefinedFormDesignerOptions : FormDesignerOptions {

            internal PredefinedFormDesignerOptions(byte displayMode) {
                // Fixes DisplayMode at construction, so each static preset answers as Basic or
                // Advanced.
                DisplayMode = displayMode;
            }

        }

    }

}
