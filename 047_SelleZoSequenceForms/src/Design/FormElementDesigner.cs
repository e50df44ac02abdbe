#region Using directives

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Reflection;
using SelleZo.Sequence.Forms.Design.Utility;

#endregion

namespace SelleZo.Sequence.Forms.Design
{
    /// <summary>
    /// Provides a base class that can be used to implement a visual designer for <see cref="IFormElement"/>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class is abstract. It is suposed to be used only with other derived classes.
    /// All methods and properties that represent the designers services are used when the 
    /// corresponding control is on design surface in order to provide a design-time 
    /// environment that closely matches the run-time environment or to provide a advanced 
    /// interactivity at design-time.
    /// </para>
    /// </remarks>
    public abstract class FormElementDesigner : IFormElementDesigner
    {
        #region Instance fields

        private IFormElement element;

        private FormDocumentDesigner rootDesigner;

        private string displayName;

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FormElementDesigner"/> class.
        /// </summary>
        /// <param name="element">The <see cref="IFormElement"/> associated with the designer.</param>
        protected FormElementDesigner(IFormElement element)
        {
            this.element = element;
            // Links the element back to this designer; element must not be null.
            this.element.SetDesigner(this);
        }

        #endregion


        #region Public instance properties.

        /// <summary>
        /// Gets the unique designer identifier that can be used in client-scripts to locate this designer instance.
        /// </summary>
        /// <value>A string containing the unique designer identifier.</value>
        public string Id
        {
            get { return element.DesignerId; }
        }

        #endregion

        #region Internal Instance properties

        /// <summary>
        /// Gets the form element instance that is provided for design-time support in the designer 
        /// implementation of this class.
        /// </summary>
        /// <value>An <see cref="IFormElement"/> implementation that is being enhanced with the designer.</value>
        internal IFormElement FormElement
        {
            get { return element; }
        }

        /// <summary>
        /// Gets the <see cref="FormDocumentDesigner"/> this designer is nested in.
        /// </summary>
        /// <value>The <see cref="FormDocumentDesigner"/> in which this designer is nested.</value>
        internal FormDocumentDesigner RootDesigner
        {
            get { return this.rootDesigner; }
        }
        #endregion

        #region Protected instance properties.

        /// <summary>
        /// Gets the design surface instance associated with this designer.
        /// </summary>
        /// <value>A <see cref="DesignSurface"/> instance.</value>
        protected internal DesignSurface DesignSurface
        {
            // Throws if Initialize has not been called, because rootDesigner is still null then.
            get { return this.rootDesigner.DesignSurface; }
        }

        /// <summary>
        /// Gets the <see cref="IDesignerHost"/> implementation instance that allows the designer to 
        /// discover if it is being accessed from a design environment.
        /// </summary>
        /// <value>An <see cref="IDesignerHost"/> implementation.</value>
        protected internal IDesignerHost DesignerHost
        {
            get
            {
                // Before Initialize, the host is taken from the component's site. This returns
                // null when the component is unsited and throws if Component is null.
                if (this.rootDesigner == null)
                {
                    ISite site = this.Component.Site;

                    if (site != null) 
                        return (IDesignerHost)site.GetService(typeof(IDesignerHost));
                    else
                        return null;
                }

                return this.rootDesigner.DesignerHost;
            }
        }

        internal virtual string DisplayName
        {
            get
            {
                // Computed once and cached. An empty string marks "already computed", so a null
                // component leaves the name empty for good.
                if (displayName == null)
                {
                    displayName = String.Empty;
                    IComponent component = this.Component;

                    if (component != null)
                    {
                        Type type = component.GetType();
                        System.ComponentModel.AttributeCollection attributeCollection = TypeDescriptor.GetAttributes(type);
                        if (attributeCollection != null)
                        {
                            DisplayNameAttribute attribute = attributeCollection[typeof(DisplayNameAttribute)] as DisplayNameAttribute;
                            if (attribute != null)
                                displayName = attribute.DisplayName;
                        }
                        // Falls back to the type name when the attribute is missing or empty.
                        if (String.IsNullOrEmpty(displayName))
                            displayName = type.Name;
                    }
                }

                return displayName;
            }
        }

        internal virtual ICustomTypeDescriptor CustomTypeDescriptor
        {
            get { return null; }
        }

        internal virtual bool AllowResize
        {
            get { return false; }
        }

        internal virtual bool AllowMove
        {
            get { return false; }
        }

        protected internal virtual bool HasActionList
        {
            get { return false; }
        }

        protected internal virtual IList<DesignerActionListWrapper> ActionLists
        {
            get { return null; }
        }

        protected internal abstract IComponent Component { get; }

        /// <summary>
        /// Gets a string containing the design-time HTML representation of the control to which this designer has been attached.
        /// </summary>
        /// <value>An HTML fragment representing this control in a page at design-time.</value>
        internal abstract string DesignTimeHtml { get; }

        #endregion

        #region Public instance methods.
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="FormElementDesigner"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="FormElementDesigner"/>.</returns>
        public override string ToString()
        {
            string tagName = element.TagName;

            if (String.IsNullOrEmpty(tagName))
            {
                return this.Id;
            }
            else
            {
                return tagName + ", " + Id;
            }
        }

        #endregion

        #region Protected instance methods.

        /// <summary>
        /// Requests a service from the <see cref="IDesignerHost"/> that the designer is being hosted at design time.
        /// </summary>
        /// <param name="serviceType">The type of the service.</param>
        /// <returns>An implementation of the requested service, or a null reference (Nothing in Visual Basic) if the service does not exist.</returns>
        protected virtual object GetService(Type serviceType)
        {
            IDesignerHost designerHost = this.DesignerHost;
            if (designerHost != null)
            {
                return designerHost.GetService(serviceType);
            }
            return null;
        }

        #endregion

        #region Internal instance methods

        internal virtual void Initialize(FormDocumentDesigner rootDesigner)
        {
            this.rootDesigner = rootDesigner;
        }

        internal virtual void Destroy()
        {
            // no code needed
        }

        internal virtual void ResizeElement(int width, int height)
        {
            // Negative values leave that dimension unchanged, and 0 removes the style; for
            // example, (0, 120) clears the width and sets the height to "120px".
            if (width >= 0)
            {
                element.SetStyleAttribute("width", width > 0 ? Unit.Pixel(width).ToString() : null);
            }
            if (height >= 0)
            {
                element.SetStyleAttribute("height", height > 0 ? Unit.Pixel(height).ToString() : null);
            }

            // The change notification is raised even when both values were negative and nothing
            // changed.
            this.OnFormElementChanged(new FormElementChangedEventArgs(this.FormElement, null, null, null));
        }

        internal virtual void SetElementPosition(int left, int top)
        {
            element.SetStyleAttribute("left", Unit.Pixel(left).ToString());
            element.SetStyleAttribute("top", Unit.Pixel(top).ToString());

            this.OnFormElementChanged(new FormElementChangedEventArgs(this.FormElement, null, null, null));
        }

        internal virtual void SetClass(string @class)
        {
            // Only trimmed; an empty or whitespace class is passed on as an empty string, not as
            // null.
            if (@class != null)
                @class = @class.Trim();
            element.SetAttribute("class", @class);

            this.OnFormElementChanged(new FormElementChangedEventArgs(this.FormElement, null, null, null));
        }

        /// <summary>
        /// Runs the first method or property action item whose member name equals actionName. If
        /// nothing matches, it does nothing. This throws if ActionLists is null, which is its
        /// default value.
        /// </summary>
        internal void InvokeAction(string actionName, string actionArgument, string state)
        {
            IControlDesignerAccessor cda = this.Component as IControlDesignerAccessor;
            IDictionary userData = cda == null ? null : cda.UserData;

            foreach (var designerList in ActionLists)
            {
                foreach (DesignerActionItem item in designerList.GetSortedActionItems())
                {
                    var actionItem = item as DesignerActionMethodItem;

                    if (actionItem != null)
                    {
                        if (actionItem.MemberName == actionName)
                        {
                            try
                            {
                                // The state is readable through the component's UserData only
                                // while the action runs, and the finally block always removes it.
                                if (userData != null)
                                    userData["SQ_ControlDesignerActionState"] = state;
                                actionItem.Invoke();
                                return;
                            }
                            catch (TargetInvocationException tex)
                            {
                                // The inner exception is rethrown so callers see the action's own
                                // error; this loses the original stack trace.
                                throw tex.InnerException;
                            }
                            catch
                            {
                                throw;
                            }
                            finally
                            {
                                if (userData != null)
                                    userData.Remove("SQ_ControlDesignerActionState");
                            }
                        }
                    }

                    var propertyItem = item as DesignerActionPropertyItem;

                    if (propertyItem != null)
                    {
                        if (propertyItem.MemberName == actionName)
                        {
                            try
                            {
                                if (userData != null)
                                    userData["SQ_ControlDesignerActionState"] = state;
                                var actionList = designerList.ActionList;
                                PropertyDescriptor pd = TypeDescriptor.GetProperties(actionList)[actionName];
                                // pd is null if the action list has no property with this name,
                                // which makes this throw.
                                if (pd.PropertyType == typeof(string))
                                {
                                    pd.SetValue(actionList, actionArgument);
                                }
                                else
                                {
                                    var converter = pd.Converter;
                                    ITypeDescriptorContext context = new TypeDescriptorContext(
                                        DesignerHost, pd, actionList);

                                    // If the string cannot be converted, the property is left
                                    // unchanged and no error is raised.
                                    if (converter.CanConvertFrom(context, typeof(string)))
                                    {
                                        object value = converter.ConvertFromString(context, actionArgument);
                                        pd.SetValue(actionList, value);
                                    }
                                }

                                return;
                            }
                            catch (TargetInvocationException tex)
                            {
                                throw tex.InnerException;
                            }
                            catch
                            {
                                throw;
                            }
                            finally
                            {
                                if (userData != null)
                                    userData.Remove("SQ_ControlDesignerActionState");
                            }
                        }
                    }
                }
            }
        }

        internal virtual void OnFormElementChanged(FormElementChangedEventArgs e)
        {
            // Does nothing when there is no host or no change service, for example when the
            // designer is unsited and has no root designer yet.
            IFormDocumentChangeService formDocumentChangeService = (IFormDocumentChangeService)GetService(typeof(IFormDocumentChangeService));
            if (formDocumentChangeService != null)
            {
                formDocumentChangeService.OnElementChanged(e);
            }
        }

        #endregion

        #region IFormElementDesigner Members

        IFormElement IFormElementDesigner.FormElement
        {
            get { return this.FormElement;}
        }

        #endregion
    }

    #region formElementDesignerFactory

    /// <summary>
    /// Provides design-time support for <see cref="FormElementDesigner"/> instances.
    /// </summary>
    internal sealed class FormElementDesignerFactory
    {
        private IDesignerHost designerHost;

        /// <summary>
        /// Shared by all factories and keyed by control type, so the first host to resolve a type
        /// decides its provider for every host.
        /// </summary>
        private static IDictionary<Type, FormElementDesignerProvider> providersCache;

        private static object lockObject;

        static FormElementDesignerFactory()
        {
            lockObject = new object();
            providersCache = new Dictionary<Type, FormElementDesignerProvider>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormElementDesignerFactory"/> class.
        /// </summary>
        /// <param name="designerHost">The <see cref="IDesignerHost"/> implementation.</param>
        internal FormElementDesignerFactory(IDesignerHost designerHost)
        {
            this.designerHost = designerHost;
        }

        /// <summary>
        /// Creates an Html element designer.
        /// </summary>
        /// <param name="element">The <see cref="IFormElement"/> associated with the <see cref="FormElementDesigner"/>.</param>
        /// <param name="parentRegionAdapter"> The parent <see cref="DesignerRegionAdapter"/> or null if no parent is assigned to this designer. </param>
        /// <returns>Returns a new instance of the <see cref="FormElementDesigner"/> class.</returns>
        internal FormElementDesigner CreateFormElementDesigner(IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return Html.HtmlElementDesignerFactory.CreateHtmlElementDesigner(element, parentRegionAdapter);
        }

        /// <summary>
        /// Creates a <see cref="FormElementDesigner"/> for the specified <see cref="IFormElement"/> associated with a <see cref="Control"/>.
        /// </summary>
        /// <param name="control">The runtime <see cref="Control"/> associated with the <see cref="FormElementDesigner"/>.</param>
        /// <param name="element">The <see cref="IFormElement"/> associated with the <see cref="FormElementDesigner"/>.</param>
        /// <param name="parentRegionAdapter"> The parent <see cref="DesignerRegionAdapter"/> or null if no parent is assigned to this designer. </param>
        /// <returns>A <see cref="FormElementDesigner"/> instance based on the <see cref="Control"/> type.</returns>
        internal FormElementDesigner CreateFormElementDesigner(Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            Type controlType = control.GetType();

            FormElementDesignerProvider provider;

            // Read without the lock, then checked again under it. Dictionary is not safe for reads
            // that run at the same time as a write.
            if (!providersCache.TryGetValue(controlType, out provider))
            {
                lock (lockObject)
                {
                    if (!providersCache.TryGetValue(controlType, out provider))
                    {
                        provider = GetFormElementDesignerProvider(controlType);

                        providersCache[controlType] = provider;
                    }
                }
            }

            return provider.CreateFormElementDesigner(designerHost, control, element, parentRegionAdapter);
        }

        internal FormElementDesigner CreateErrorFormElementDesigner(IFormElement element, DesignerRegionAdapter parentRegionAdapter, string errorDesignTimeHtml)
        {
            // parentRegionAdapter is not used; the error designer has no component, so its display
            // name is empty.
            return new ErrorFormElementDesigner(element, errorDesignTimeHtml);
        }

        private FormElementDesignerProvider GetFormElementDesignerProvider(Type controlType)
        {
            // An attribute on the control type or one of its base types wins. Only when there is
            // none is the reflected type looked at, including its bases.
            SelleZo.Sequence.Forms.ComponentModel.FormElementDesignerProviderAttribute attr =
                controlType.GetAttribute<SelleZo.Sequence.Forms.ComponentModel.FormElementDesignerProviderAttribute>(true);

            if (attr == null)
            {
                Type reflectedControlType = FormReflection.GetReflectedType(controlType, true);

                if (reflectedControlType != null)
                    attr = reflectedControlType.GetAttribute<SelleZo.Sequence.Forms.ComponentModel.FormElementDesignerProviderAttribute>(true);
            }

            if (attr != null)
            {
                Type formElementDesignerProviderType = null;
                ITypeResolutionService typeResolver = (ITypeResolutionService)designerHost.GetService(typeof(ITypeResolutionService));
                if (typeResolver != null)
                {
                    // The host's type resolver is tried first, then Type.GetType. If both fail,
                    // the default provider is used.
                    formElementDesignerProviderType = typeResolver.GetType(attr.TypeName);
                }

                if (formElementDesignerProviderType == null)
                {
                    formElementDesignerProviderType = Type.GetType(attr.TypeName);
                }

                if (formElementDesignerProviderType != null)
                {
                    // Needs a public parameterless constructor, and the type must derive from
                    // FormElementDesignerProvider or the cast throws.
                    return (FormElementDesignerProvider) Activator.CreateInstance(formElementDesignerProviderType);
                }
            }

            return DefaultFormElementDesignerProvider.Instance;
        }

        private class DefaultFormElementDesignerProvider : FormElementDesignerProvider
        {
            private static DefaultFormElementDesignerProvider instance;

            static DefaultFormElementDesignerProvider()
            {
                instance = new DefaultFormElementDesignerProvider();
            }

            internal DefaultFormElementDesignerProvider()
            {
                // no code needed
            }

            internal static DefaultFormElementDesignerProvider Instance
            {
                get { return instance; }
            }

            public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
            {
                HtmlControlDesignerAdapter adapter = null;

                Type controlType = control.GetType();

                // Data-bound literal controls get their own adapter before any designer lookup.
                if (controlType == typeof(DesignerDataBoundLiteralControl))
                {
                    adapter = new DesignerDataBoundLiteralControlAdapter(control, element, parentRegionAdapter);
                }
                else
                {
                    Type controlDesignerType = GetDesignerType(designerHost, control);

                    // The order matters: intrinsic HTML designers, then data-bound and repeater
                    // designers, then any WebControl whatever its designer, then generic control
                    // designers, then the plain HTML adapter. If no designer type was found,
                    // IsAssignableFrom(null) is false, so only the WebControl check can still
                    // match.
                    if (typeof(HtmlIntrinsicControlDesigner).IsAssignableFrom(controlDesignerType))
                    {
                        adapter = new HtmlIntrinsicControlDesignerAdapter(control, element, parentRegionAdapter);
                    }
                    else if (typeof(System.Web.UI.Design.WebControls.DataBoundControlDesigner).IsAssignableFrom(controlDesignerType) ||
                        typeof(System.Web.UI.Design.WebControls.RepeaterDesigner).IsAssignableFrom(controlDesignerType))
                    {
                        adapter = new Adapters.DataBoundControlDesignerAdapter(control, element, parentRegionAdapter);
                    }
                    else if (typeof(System.Web.UI.WebControls.WebControl).IsAssignableFrom(controlType))
                    {
                        adapter = new Adapters.WebControlDesignerAdapter(control, element, parentRegionAdapter);
                    }
                    else if (typeof(ControlDesigner).IsAssignableFrom(controlDesignerType))
                    {
                        adapter = new ControlDesignerAdapter(control, element, parentRegionAdapter);
                    }
                    else
                    {
                        adapter = new HtmlControlDesignerAdapter(control, element, parentRegionAdapter);
                    }
                }

                return adapter;
            }

            private Type GetDesignerType(IDesignerHost designerHost, Control control)
            {
                Type type = null;

                System.ComponentModel.AttributeCollection attributes = TypeDescriptor.GetAttributes(control);

                // Takes the first designer attribute whose base type is IDesigner and whose
                // designer type resolves; other attributes are skipped.
                for (int i = 0; i < attributes.Count; i++)
                {
                    DesignerAttribute attribute = attributes[i] as DesignerAttribute;

                    if (attribute != null)
                    {
                        Type designerBaseType = null;

                        if (attribute.DesignerBaseTypeName == typeof(IDesigner).FullName)
                        {
                            designerBaseType = typeof(IDesigner);
                        }
                        else
                        {
                            // Base type names other than the IDesigner full name are resolved with
                            // Type.GetType. Names that cannot be resolved give null and are
                            // skipped.
                            designerBaseType = Type.GetType(attribute.DesignerBaseTypeName);
                        }

                        if (designerBaseType != null)
                        {
                            if (designerBaseType == typeof(IDesigner))
                            {
                                ITypeResolutionService typeResolver = (ITypeResolutionService)designerHost.GetService(typeof(ITypeResolutionService));

                                if (typeResolver != null)
                                {
                                    type = typeResolver.GetType(attribute.DesignerTypeName);
                                }

                                if (type == null)
                                {
                                    type = Type.GetType(attribute.DesignerTypeName);
                                }

                                if (type != null)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                return type;
            }
        }

        private class ErrorFormElementDesigner : FormElementDesigner
        {
            private string errorDesignTimeHtml;

            public ErrorFormElementDesigner(IFormElement element, string errorDesignTimeHtml)
                : base(element)
            {
                this.errorDesignTimeHtml = errorDesignTimeHtml;
            }

            internal override string DesignTimeHtml
            {
                get { return errorDesignTimeHtml; }
            }

            protected internal override IComponent Component
            {
                get { return null; }
            }

            internal override ICustomTypeDescriptor CustomTypeDescriptor
            {
                get { return null; }
            }
        }
    }

    #endregion
}
