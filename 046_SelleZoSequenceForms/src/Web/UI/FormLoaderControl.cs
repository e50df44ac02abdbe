/*
 * A container that loads one user control from VirtualPath and passes it the loader's own tag
 * attributes and a parameter collection. The loaded control is its only child, named "fv" plus the
 * loader's ID, and the child collection rejects anything that is not a UserControl. Attributes
 * received through IAttributeAccessor become properties of the loaded control when a matching
 * public property exists, and HTML attributes otherwise. VirtualPath goes into control state only
 * when it differs from the value seen at Init, while Parameters goes into view state.
 */
namespace SelleZo.Sequence.Forms.Web.UI {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Reflection;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Forms.ComponentModel;
    using SelleZo.Sequence.Forms.Utility;
    using SelleZo.Sequence.Utility;

    [Designer("SelleZo.Sequence.Forms.Web.UI.Design.FormLoaderControlDesigner, SelleZo.Sequence.Forms.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [PersistChildren(false)]
    [ParseChildren(true)]
    [FormElementDesignerProvider("SelleZo.Sequence.Forms.Web.UI.Design.Adapters.FormLoaderControlDesignerAdapterProvider, SelleZo.Sequence.Forms.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public class FormLoaderControl : Control, IAttributeAccessor {
        Dictionary<string, string> attributesBag;
        bool defaultVirtualPathInitialized;
        string virtualPath;
        ParameterCollection parameters;
        string defaultVirtualPath;

        public string VirtualPath {
            get {
                return virtualPath;
            }
            set {
                virtualPath = value;
                // Once children exist, a new path marks them as not created and rebuilds them
                // right away from that path.
                if (ChildControlsCreated) {
                    ChildControlsCreated = false;
                    EnsureChildControls();
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public UserControl FormControl {
            get {
                EnsureChildControls();

                // Null when no path is set, the path did not load a UserControl, or the loader is
                // in design mode or has no TemplateControl.
                if (Controls.Count > 0) {
                    return (UserControl)Controls[0];
                }

                return null;
            }
        }

        [DefaultValue((string)null)]
        [Browsable(false)]
        [MergableProperty(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ParameterCollection Parameters {
            get {
                if (parameters == null) {
                    parameters = new ParameterCollection();
                    // A collection created after view-state tracking has begun must start tracking
                    // itself, or later changes to it would not be saved by SaveViewState.
                    if (IsTrackingViewState) {
                        ((IStateManager)parameters).TrackViewState();
                    }
                }

                return parameters;
            }
        }

        string DefaultVirtualPath {
            get {
                return defaultVirtualPath;
            }
            set {
                // Only the first assignment sticks: OnInit records the declared path here, and
                // SaveControlState compares the current path against it.
                if (!defaultVirtualPathInitialized) {
                    this.defaultVirtualPath = value;
                    defaultVirtualPathInitialized = true;
                }
            }
        }

        internal IOrderedDictionary GetParametersValues() {
            return Parameters.GetValues(this.Context, this);
        }

        protected override void OnInit(EventArgs e) {
            base.OnInit(e);

            if (!DesignMode) {
                DefaultVirtualPath = VirtualPath;

                if (Page != null) {
                    // Control state keeps a runtime change of VirtualPath across postbacks even
                    // when view state is disabled.
                    Page.RegisterRequiresControlState(this);
                }
            }

            // Children are built during Init, so the loaded control catches up to Init as soon as
            // it is added.
            EnsureChildControls();
        }

        protected override void LoadControlState(object savedState) {
            object[] stateArray = savedState as object[];

            if (stateArray != null) {
                base.LoadControlState(stateArray[0]);
                // Restoring through the property setter rebuilds the child, which Init already
                // created from the declared path.
                VirtualPath = (string)stateArray[1];
            } else {
                base.LoadControlState(null);
            }
        }

        protected override void LoadViewState(object savedState) {
            if (savedState == null) {
                base.LoadViewState(null);
                return;
            }

            // The saved form is a Pair holding the base view state first and the parameter
            // collection's state second.
            Pair viewStateContainer = (Pair)savedState;
            base.LoadViewState(viewStateContainer.First);
            if (viewStateContainer.Second != null) {
                ((IStateManager)Parameters).LoadViewState(viewStateContainer.Second);
            }
        }

        protected override object SaveControlState() {
            object baseState = base.SaveControlState();

            // Saves nothing when the base state is null and the path still equals the declared
            // one; otherwise it saves a two-item array of base state and path, which
            // LoadControlState unpacks.
            if (baseState == null && defaultVirtualPath == virtualPath)
                return baseState;

            return new object[] { baseState, virtualPath };
        }

        protected override object SaveViewState() {
            Pair state = new Pair();

            state.First = base.SaveViewState();
            if (parameters != null) {
                state.Second = ((IStateManager)parameters).SaveViewState();
            }

            // Returns null when neither part holds data, and LoadViewState accepts null.
            if (state.First == null && state.Second == null) {
                return null;
            }

            return state;
        }

        protected override void CreateChildControls() {
            if (!DesignMode && TemplateControl != null) {
                UserControl control = null;

                string virtualPath = this.VirtualPath;

                if (!string.IsNullOrEmpty(virtualPath)) {
                    // For example, "Forms/Order" becomes "Forms/Order.ascx".
                    if (!virtualPath.EndsWith(".ascx"))
                        virtualPath += ".ascx";

                    // The path is resolved by the template that contains this loader; anything
                    // loaded that is not a UserControl is dropped.
                    control = TemplateControl.LoadControl(virtualPath) as UserControl;
                }

                if (control != null) {
                    // For example, a loader with ID "Main" names its child "fvMain".
                    control.ID = "fv" + ID;

                    // A plain user control is added first, so that it finds the data model of its
                    // ancestors; a FormControl takes its properties (such as Skin) before adding
                    // runs its Init.
                    if (!(control is FormControl))
                        Controls.Add(control);

                    InitializeControl(control);

                    if (control is FormControl)
                        Controls.Add(control);
                }
            }
        }

        protected override ControlCollection CreateControlCollection() {
            return new FormLoaderControlCollection(this);
        }

        void InitializeControl(UserControl control) {
            // A FormControl sets up its own template lazily; any other user control gets its
            // template set up here.
            if (!(control is FormControl)) {
                FormTemplateControl.InitializeFormViewTemplate(control);
            }

            InitializeControlProperties(control, attributesBag);
        }

        static void InitializeControlProperties(UserControl control, IDictionary properties) {
            // Each attribute name is matched case-insensitively to a public instance property of
            // the loaded control's type and converted with the invariant culture; values that fail
            // to convert are skipped silently.
            if (properties == null || properties.Count == 0)
                return;

            Type controlType = control.GetType();

            foreach (DictionaryEntry pair in properties) {
                string memberName = (string)pair.Key;
                object propertyValue = pair.Value;

                PropertyInfo propertyInfo = controlType.GetProperty(memberName,
                    BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);

                object newValue;

                if (propertyInfo != null) {
                    if (TypeUtil.TryConvertValue(propertyValue, propertyInfo.PropertyType, 
                        System.Globalization.CultureInfo.InvariantCulture, out newValue)) {
                    
                        propertyInfo.SetValue(control, newValue);
                    }
                }
                else if (TypeUtil.TryConvertValue(propertyValue, typeof(string),
                    System.Globalization.CultureInfo.InvariantCulture, out newValue)) {

                    // Names with no matching property are copied as string HTML attributes.
                    control.Attributes[memberName] = (string)newValue;
                }
            }
        }

        string IAttributeAccessor.GetAttribute(string name) {
            if (attributesBag == null)
                return null;

            return attributesBag[name];
        }

        void IAttributeAccessor.SetAttribute(string name, string value) {
            // Null names are ignored; names are compared ignoring case, so setting "Title" and
            // then "title" keeps one entry holding the later value.
            if (name == null)
                return;

            if (attributesBag == null)
                attributesBag = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            attributesBag[name] = value;
        }

        class FormLoaderControlCollection : ControlCollection {
            public FormLoaderControlCollection(Control owner)
                : base(owner) {
            }

            /// <summary>
            /// Rejects any child that is not a UserControl, naming both the owner type and the
            /// rejected type in the error.
            /// </summary>
            public override void Add(Control child) {
                if (!(child is UserControl)) {
                    throw ThrowUtil.FormLoaderControlCanNotHaveChildrenOfType(Owner.GetType(), child.GetType());
                }

                base.Add(child);
            }
        }
    }
}
