/*
 * Validates a form view template's markup by parsing it into controls the same way the designer
 * does, then passing each parsed control to a matching validator. PreProcessValidation adds the
 * form's data model and the parse data to context.State under the keys "FormDataModel" and
 * "DesignTimeParseData". Nested data source and data-bound validators read those keys, and
 * PostProcessValidation removes them again. The parse data is built on first use and then cached.
 * To build it, a small designer host is filled with type resolution, configuration, web
 * application and reference manager services. The markup is then loaded as a document, and the
 * register directives are prepended before parsing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Forms.Core;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design.Asp;
using SelleZo.Sequence.Forms.Design.Services;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Web;
using SelleZo.Sequence.Forms.Web.Hosting;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Data;
using System.Web.UI.WebControls;
using System.Reflection;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.ComponentModel
{
    internal sealed class AspMarkupFormViewValidationProvider : ValidationProvider
    {
        /// <summary>
        /// The instance is cast without a type check, so any object that is not an
        /// AspMarkupFormViewTemplate throws InvalidCastException here; the service provider is kept
        /// for building the designer host later.
        /// </summary>
        public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
        {
            return new AspMarkupFormViewValidator((AspMarkupFormViewTemplate)instance, serviceProvider);
        }

        /// <summary>
        /// Validator for one template. It caches its parse data in a field, so the document is
        /// loaded only once per validator even though both PreProcessValidation and
        /// ValidateInstance read it.
        /// </summary>
        class AspMarkupFormViewValidator : Validator
        {
            IServiceProvider provider;
            /// <summary>
            /// Stays null until the DesignTimeParseData property is first read, which fills it
            /// through EnsureDesignTimeParseData.
            /// </summary>
            DesignTimeParseData designTimeParseData = null;

            new AspMarkupFormViewTemplate Instance
            {
                get { return (AspMarkupFormViewTemplate)base.Instance; }
            }

            IServiceProvider Provider
            {
                get { return provider; }
            }

            DesignTimeParseData DesignTimeParseData
            {
                get
                {
                    EnsureDesignTimeParseData();
                    return designTimeParseData;
                }
            }

            public AspMarkupFormViewValidator(AspMarkupFormViewTemplate instance, IServiceProvider serviceProvider)
                : base(instance)
            {
                this.provider = serviceProvider;
            }

            /// <summary>
            /// Only the Name and Alias members take part in member-level validation; every other
            /// member is skipped.
            /// </summary>
            protected override bool CanValidateMember(string name, IEnumerable<Attribute> attributes, object value, ValidationContext context)
            {
                return (name == "Name" || name == "Alias");
            }

            /// <summary>
            /// The parse data is cached, but ParseControls runs again on each validation, and every
            /// control it returns is dispatched separately.
            /// </summary>
            protected override void ValidateInstance(ValidationContext context)
            {
                foreach (Control control in DesignTimeTemplateParser.ParseControls(DesignTimeParseData))
                {
                    ValidateControl(control, context);
                }
            }

            /// <summary>
            /// Entity data sources go through the general Validator lookup. Other data-bound
            /// controls use the provider named by a ValidationProviderAttribute found on their
            /// reflected type or a base type. Any other control, and a data-bound control with no
            /// such attribute, is not validated.
            /// </summary>
            private void ValidateControl(Control control, ValidationContext context)
            {
                if (control == null)
                    return;

                if (typeof(EntityDataSource).IsAssignableFrom(control.GetType()))
                {
                    Validator.GetValidator(control, context.Provider).Validate(context);
                }
                else if (typeof(BaseDataBoundControl).IsAssignableFrom(control.GetType()))
                {
                    ValidationProviderAttribute valAttr = GetValidationProviderAttribute(control.GetType());

                    if (valAttr != null)
                    {
                        // If the type name does not resolve, Type.GetType returns null and
                        // Activator.CreateInstance then throws, so the attribute must name a
                        // loadable ValidationProvider with a parameterless constructor.
                        Type valType = Type.GetType(valAttr.TypeName);
                        ValidationProvider validationProvider = (ValidationProvider)Activator.CreateInstance(valType);
                        validationProvider.GetValidator(control, context.Provider).Validate(context);
                    }
                }
            }

            /// <summary>
            /// Climbs the inheritance chain one type per call and returns null once it passes
            /// System.Object. For class B : A where only A's reflected type carries the attribute,
            /// the call on B finds nothing and recurses, and the call on A returns A's attribute.
            /// </summary>
            private ValidationProviderAttribute GetValidationProviderAttribute(Type type)
            {
                if (type == null)
                    return null;

                // A null reflected type skips directly to the base type.
                var design = FormReflection.GetReflectedType(type, false);

                if (design != null)
                {
                    var vpAttrs = from a in design.GetCustomAttributes(true).OfType<ValidationProviderAttribute>()
                                  select a;

                    // Reverse().FirstOrDefault() picks the last attribute in the order
                    // GetCustomAttributes returned them; because inherit is true, that list can
                    // include attributes declared on base types.
                    ValidationProviderAttribute val = vpAttrs.Reverse().FirstOrDefault(); 

                    if (val != null)
                        return val;
                }

                return GetValidationProviderAttribute(type.BaseType);                
            }

            /// <summary>
            /// Reading DesignTimeParseData here triggers the lazy parse, so the markup is loaded
            /// before any nested validator runs. The template's grandparent must be an
            /// IFormDefinition, or the cast throws.
            /// </summary>
            protected override void PreProcessValidation(ValidationContext context)
            {
                base.PreProcessValidation(context);

                EntityDataModel dataModel = ((IFormDefinition)Instance.Parent.Parent).DataModel;

                // When the form has no data model, the key is left out; the data source validator
                // then finds null and skips its query checks.
                if (dataModel != null)
                    context.State.Add("FormDataModel", dataModel);

                context.State.Add("DesignTimeParseData", DesignTimeParseData);
            }

            /// <summary>
            /// Both entries are removed before the base cleanup, so this template's data model and
            /// parse data do not carry over into later validations.
            /// </summary>
            protected override void PostProcessValidation(ValidationContext context)
            {
                context.State.Remove("FormDataModel");
                context.State.Remove("DesignTimeParseData");

                base.PostProcessValidation(context);
            }

            /// <summary>
            /// The build order matters. The document is loaded into the host first, the web
            /// application is given the URL, the reference manager is given the document, and only
            /// then are the register directives read and prepended to the markup.
            /// </summary>
            private void EnsureDesignTimeParseData()
            {
                if (designTimeParseData == null)
                {
                    ValidationDesignerHost host = new ValidationDesignerHost(Provider, Instance);

                    string url = null;

                    // The runtime may have no virtual path provider, and the provider may return
                    // no path; both cases leave url null or empty.
                    FormVirtualPathProvider provider = AspFormsRuntime.VirtualPathProvider;

                    if (provider != null)
                    {
                        url = provider.GetFileVirtualPath(Instance);
                    }
                    if (string.IsNullOrEmpty(url))
                    {
                        // A fixed .ascx file name is used instead, so the document load and the
                        // web application always receive a non-empty URL.
                        url = "foo.ascx";
                    }

                    var document = AspDocument.Load(url, Instance.Markup, (IDesignerHost)host);
                    ((WebApplication)host.GetService(typeof(System.Web.UI.Design.IWebApplication))).DocumentUrl = url;

                    // The reference manager initializes the document, then processing the Markup will work as in design time
                    var referenceManager = (ReferenceManager)host.GetService(typeof(System.Web.UI.Design.WebFormsReferenceManager));
                    referenceManager.SetDocument(document);

                    // The register directives are prepended so that tag prefixes used in the
                    // markup resolve during parsing.
                    string registers = referenceManager.GetRegisterDirectivesHtml();
                    var parseData = new DesignTimeParseData(host, registers + Instance.Markup);

                    parseData.DocumentUrl = url;

                    designTimeParseData = parseData;
                }
            }
        }

        /// <summary>
        /// Minimal designer host for validation. Only GetService does work, answering from a
        /// dictionary filled once in the constructor.
        /// </summary>
        class ValidationDesignerHost : IDesignerHost
        {
            IDictionary<Type, object> services = new Dictionary<Type, object>();

            public ValidationDesignerHost(IServiceProvider serviceProvider, AspMarkupFormViewTemplate instance)
            {
                // One TypeResolutionService instance answers both type resolution and type
                // discovery requests.
                TypeResolutionService trs = new TypeResolutionService();
                services.Add(typeof(ITypeResolutionService), trs);
                services.Add(typeof(ITypeDiscoveryService), trs);

                services.Add(typeof(WebConfigurationProvider), new WebConfigurationProvider(this));
                services.Add(typeof(System.Web.UI.Design.IWebApplication), new WebApplication(this));

                // One ReferenceManager answers both the reference manager and the user control
                // type resolution requests, so the document set through SetDocument is seen by
                // both.
                ReferenceManager refManager = new ReferenceManager(this);
                services.Add(typeof(System.Web.UI.Design.WebFormsReferenceManager), refManager);
                services.Add(typeof(System.Web.UI.IUserControlTypeResolutionService), refManager);

                // The environment settings are chosen by the template's compatibility level; the
                // template is cast to FormViewTemplate to read it.
                FormViewTemplateCompatibilityLevel level = ((FormViewTemplate)instance).CompatibilityLevel;
                services.Add(typeof(IFormDesignerEnvironmentSettings), FormDesignerEnvironmentSettings.GetSettings(level));
            }

            #region IDesignerHost Members

            public void Activate()
            {
                throw new NotImplementedException();
            }

            public event EventHandler Activated;

            public System.ComponentModel.IContainer Container
            {
                get { throw new NotImplementedException(); }
            }

            public System.ComponentModel.IComponent CreateComponent(Type componentClass, string name)
            {
                throw new NotImplementedException();
            }

            public System.ComponentModel.IComponent CreateComponent(Type componentClass)
            {
                throw new NotImplementedException();
            }

            public System.ComponentModel.Design.DesignerTransaction CreateTransaction(string description)
            {
                throw new NotImplementedException();
            }

            public System.ComponentModel.Design.DesignerTransaction CreateTransaction()
            {
                throw new NotImplementedException();
            }

            public event EventHandler Deactivated;

            public void DestroyComponent(System.ComponentModel.IComponent component)
            {
                throw new NotImplementedException();
            }

            public IDesigner GetDesigner(System.ComponentModel.IComponent component)
            {
                throw new NotImplementedException();
            }

            public Type GetType(string typeName)
            {
                throw new NotImplementedException();
            }

            public bool InTransaction
            {
                get { throw new NotImplementedException(); }
            }

            public event EventHandler LoadComplete;

            public bool Loading
            {
                get { throw new NotImplementedException(); }
            }

            public System.ComponentModel.IComponent RootComponent
            {
                get { throw new NotImplementedException(); }
            }

            public string RootComponentClassName
            {
                get { throw new NotImplementedException(); }
            }

            public event DesignerTransactionCloseEventHandler TransactionClosed;

            public event DesignerTransactionCloseEventHandler TransactionClosing;

            public string TransactionDescription
            {
                get { throw new NotImplementedException(); }
            }

            public event EventHandler TransactionOpened;

            public event EventHandler TransactionOpening;

            #endregion

            #region IServiceContainer Members

            public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
            {
                throw new NotImplementedException();
            }

            public void AddService(Type serviceType, ServiceCreatorCallback callback)
            {
                throw new NotImplementedException();
            }

            public void AddService(Type serviceType, object serviceInstance, bool promote)
            {
                throw new NotImplementedException();
            }

            public void AddService(Type serviceType, object serviceInstance)
            {
                throw new NotImplementedException();
            }

            public void RemoveService(Type serviceType, bool promote)
            {
                throw new NotImplementedException();
            }

            public void RemoveService(Type serviceType)
            {
                throw new NotImplementedException();
            }

            #endregion

            #region IServiceProvider Members

            /// <summary>
            /// TryGetValue leaves value null for an unregistered service type, so unknown requests
            /// return null rather than throwing.
            /// </summary>
            public object GetService(Type serviceType)
            {
                object value;
                services.TryGetValue(serviceType, out value);

                return value;
            }

            #endregion
        }
    }
}
