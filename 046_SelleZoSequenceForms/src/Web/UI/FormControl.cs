/*
 * A user control that hosts a form view template: it resolves its template and data model lazily
 * through FormTemplateControl and supplies an expression evaluator for data binding. OnInit picks
 * a skin from the template's compatibility level, publishes it in Page.Items, and makes every
 * FormControl on a page agree on one compatibility level; OnUnload removes that record if this
 * control owns it. Parameters come from a parent FormLoaderControl and stay cached until the
 * page's LoadComplete or the loader's ParametersChanged clears them. Compiled expressions are
 * cached in the template's shared State, so controls using the same template share one cache.
 */
namespace SelleZo.Sequence.Forms.Web.UI {
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Web.Compilation;
    using System.Web.Configuration;
    using System.Web.Hosting;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Forms.Core;
    using SelleZo.Sequence.Forms.Utility;
    using SelleZo.Sequence.Linq;
    using SelleZo.Sequence.Linq.Expressions;
    using SelleZo.Sequence.Web.UI;

    /// <summary>
    /// Page.Items keys shared by every FormControl on a page; the second key names the control
    /// whose path wrote the first.
    /// </summary>
    internal class PageItemsKeys {
        internal const string FormControlCompatibilityLevel = "SelleZo.Sequence.Forms.Web.UI.FormControl.CompatibilityLevel";
        internal const string FormControlCompatibilityLevelSetBy = "SelleZo.Sequence.Forms.Web.UI.FormControl.CompatibilityLevelSetBy";
    }

    public class FormControl : UserControl, IFormTemplateControl, IFormViewTemplateAccessor, IDataModelAccessor, IExpressionEvaluatorAccessor {
        bool formViewTemplatePropertiesInitialized;
        bool frameworkInitialized;
        bool initCompleted;
        string controlsSkin;
        IOrderedDictionary parameters;
        CompiledExpressionCache expressionCache;
        DataModel dataModel;
        IFormViewTemplate formViewTemplate;
        FormTemplateControl formTemplateControl;
        IExpressionEvaluator expressionEvaluator;

        [Browsable(false)]
        public string Skin {
            get { return controlsSkin; }
            // Once OnInit has finished, the skin has already been chosen and written to
            // Page.Items, so later assignments throw.
            set {
                if (initCompleted)
                    throw ThrowUtil.FormControlSkinCanBeSetInOrBeforeInitEvent();

                this.controlsSkin = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IOrderedDictionary Parameters {
            get {
                // Stays null when the parent is not a FormLoaderControl; otherwise the values are
                // fetched once and reused until a reset handler sets the field back to null.
                if (parameters == null) {
                    FormLoaderControl parentLoaderControl = Parent as FormLoaderControl;
                    if (parentLoaderControl != null) {
                        IOrderedDictionary parameterValues = parentLoaderControl.GetParametersValues();
                        parameters = parameterValues;
                    }
                }

                return parameters;
            }
        }

        private bool EnableExpressionCaching {
            get {
                // A missing or empty setting keeps true, but a non-empty value that does not
                // parse, such as "yes", yields false because bool.TryParse writes false when it
                // fails.
                bool enableExpressionCaching = true;

                string cachingValue = WebConfigurationManager.AppSettings[
                    "SelleZo.Sequence.Forms.Web.UI.FormControl.EnableExpressionCaching"];

                if (!string.IsNullOrEmpty(cachingValue))
                    bool.TryParse(cachingValue, out enableExpressionCaching);

                return enableExpressionCaching;
            }
        }

        private CompiledExpressionCache ExpressionCache {
            get {
                // Returns null when caching is off; with no template the lookup is retried on the
                // next read, and once found the cache is kept for this control.
                if (EnableExpressionCaching && expressionCache == null) {
                    IFormViewTemplate formViewTemplate = FormViewTemplate;
                    if (formViewTemplate != null) {
                        CompiledExpressionCache cache = formViewTemplate.State[typeof(CompiledExpressionCache)]
                            as CompiledExpressionCache;

                        // Double-checked under a lock on the template's State so that concurrent
                        // requests using one template end up with a single shared cache; the lock
                        // is taken only when the unlocked read finds none.
                        if (cache == null) {
                            lock (formViewTemplate.State) {
                                cache = formViewTemplate.State[typeof(CompiledExpressionCache)]
                                    as CompiledExpressionCache;

                                if (cache == null) {
                                    cache = new CompiledExpressionCache();
                                    formViewTemplate.State[typeof(CompiledExpressionCache)] = cache;
                                }
                            }
                        }

                        expressionCache = cache;
                    }
                }

                return expressionCache;
            }
        }

        DataModel DataModel {
            get {
                // Both getters run the one-time template initialization first, so these fields are
                // read only after FormTemplateControl.InitializeFormViewTemplate has had its call
                // for this control.
                EnsureFormViewTemplateProperties();
                return dataModel;
            }
            set { this.dataModel = value; }
        }

        IFormViewTemplate FormViewTemplate {
            get {
                EnsureFormViewTemplateProperties();
                return formViewTemplate;
            }
            set { this.formViewTemplate = value; }
        }

        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // Recorded so GetExpressionEvaluator can tell whether it is asked before or after the
            // control tree has been built.
            frameworkInitialized = true;
        }

        protected override void OnInit(System.EventArgs e) {
            base.OnInit(e);

            if (!DesignMode) {
                if (Page != null) {
                    // Cached parameters are dropped when page loading ends, so later reads fetch
                    // fresh values.
                    Page.LoadComplete += OnPageLoadComplete;

                    EnsureFormViewTemplateProperties();

                    // An explicitly set Skin wins; otherwise a V7 template uses FormControlSkin,
                    // any other level uses FormControlSkinV8, and no template falls back to
                    // FormControlSkin.
                    if (string.IsNullOrEmpty(controlsSkin)) {
                        if (formViewTemplate != null) {
                            controlsSkin = (formViewTemplate.CompatibilityLevel == FormViewTemplateCompatibilityLevel.V7
                                ? FormConfigurationUtility.FormControlSkin
                                : FormConfigurationUtility.FormControlSkinV8);
                        } else {
                            controlsSkin = FormConfigurationUtility.FormControlSkin;
                        }
                    }

                    IDictionary pageItems = Page.Items;

                    if (!string.IsNullOrEmpty(controlsSkin)) {
                        // Keyed by this control's app-relative path plus "|Skin", so for
                        // "~/a.ascx" the key is "~/a.ascx|Skin" and several form controls on one
                        // page keep separate skins.
                        pageItems[AppRelativeVirtualPath + "|Skin"] = controlsSkin;
                    }

                    if (formViewTemplate != null) {
                        string compatibilityLevel = formViewTemplate.CompatibilityLevel.ToString();
                        // The first form control to initialize records its level; a later one with
                        // a different level throws, for example V7 after V8. A matching later
                        // control rewrites both keys, so SetBy ends up naming the last one to
                        // initialize.
                        if (pageItems.Contains(PageItemsKeys.FormControlCompatibilityLevel)) {
                            if ((string)pageItems[PageItemsKeys.FormControlCompatibilityLevel] != compatibilityLevel) {
                                throw ThrowUtil.FormViewTemplateCompatibilityLevelMismatch();
                            }
                        }
                        pageItems[PageItemsKeys.FormControlCompatibilityLevel] = compatibilityLevel;
                        pageItems[PageItemsKeys.FormControlCompatibilityLevelSetBy] = this.AppRelativeVirtualPath;
                    }
                }

                FormLoaderControl parentLoaderControl = Parent as FormLoaderControl;
                if (parentLoaderControl != null) {
                    parentLoaderControl.Parameters.ParametersChanged += OnParametersChanged;
                }
            }

            // Set in design mode and without a page too, so Skin is locked from here on in every
            // case.
            initCompleted = true;
        }

        protected override void OnUnload(EventArgs e) {
            if (Page != null) {
                Page.LoadComplete -= OnPageLoadComplete;

                IDictionary pageItems = Page.Items;
                // Only the control named in SetBy clears the keys, so unloading an earlier control
                // leaves the record a later one owns in place.
                if (pageItems[PageItemsKeys.FormControlCompatibilityLevelSetBy] as string == this.AppRelativeVirtualPath) {
                    pageItems.Remove(PageItemsKeys.FormControlCompatibilityLevel);
                    pageItems.Remove(PageItemsKeys.FormControlCompatibilityLevelSetBy);
                }
            }

            FormLoaderControl parentLoaderControl = Parent as FormLoaderControl;
            if (parentLoaderControl != null) {
                parentLoaderControl.Parameters.ParametersChanged -= OnParametersChanged;
            }

            base.OnUnload(e);
        }

        void OnPageLoadComplete(object sender, EventArgs e) {
            parameters = null;
        }

        void OnParametersChanged(object sender, EventArgs e) {
            parameters = null;
        }

        void EnsureFormViewTemplateProperties() {
            if (!formViewTemplatePropertiesInitialized) {
                // The flag makes the initialization run once per control instance, although OnInit
                // and both getters call this.
                FormTemplateControl.InitializeFormViewTemplate(this);
                formViewTemplatePropertiesInitialized = true;
            }
        }

        FormTemplateControl IFormTemplateControl.FormTemplateControl {
            get {
                if (formTemplateControl == null) {
                    formTemplateControl = new FormTemplateControl(this);
                }
                return formTemplateControl;
            }
        }

        DataModel IDataModelAccessor.DataModel {
            get { return DataModel; }
            set { DataModel = value; }
        }

        IFormViewTemplate IFormViewTemplateAccessor.Template {
            get { return FormViewTemplate; }
            set { FormViewTemplate = value; }
        }

        /// <summary>
        /// With beforeFrameworkInitializedOnly set, returns null once FrameworkInitialize has run,
        /// even if an evaluator is already cached.
        /// </summary>
        IExpressionEvaluator IExpressionEvaluatorAccessor.GetExpressionEvaluator(
            bool beforeFrameworkInitializedOnly) {

            if (beforeFrameworkInitializedOnly && frameworkInitialized)
                return null;

            // Looks first for a concrete ExpressionEvaluator service and only then for an
            // IExpressionEvaluator one; the interface service is used unwrapped. If neither is
            // found the field stays null and the lookup repeats on the next call.
            if (expressionEvaluator == null) {
                ExpressionEvaluator evaluator = null;

                DataManagerControl dataManager = DataManagerControl.GetCurrent(this);
                if (dataManager != null) {
                    DataContextManager dataContextManager = dataManager.DataContextManager;
                    if (dataContextManager != null) {
                        evaluator = dataContextManager.CommonServices.GetService<ExpressionEvaluator>();
                    }

                    if (evaluator == null && dataContextManager != null) {
                        expressionEvaluator = dataContextManager.CommonServices.GetService<IExpressionEvaluator>();
                    }
                }

                // When caching is on, the service is wrapped in a new ExpressionEvaluator that
                // shares the template's compiled-expression cache.
                if (evaluator != null) {
                    CompiledExpressionCache cache = ExpressionCache;
                    if (cache != null) {
                        expressionEvaluator = new ExpressionEvaluator(evaluator, cache);
                    } else {
                        expressionEvaluator = evaluator;
                    }
                }
            }

            return expressionEvaluator;
        }
    }
}
