/*
 * Provides the controller for form activity instances and the builder that selects it. The builder
 * accepts the same contexts as the activity form binding and registers that binding when it builds
 * its parent factory. It also acts as that parent factory, creating a FormActivityController for
 * each model. The controller supplies form-specific hierarchy and tabs providers, each created on
 * first access and reused afterward.
 */
namespace SelleZo.Sequence.Forms.Client.Controllers
{
    using Core;
    using SelleZo.Sequence.Client;
    using SelleZo.Sequence.Client.Controllers;
    using SelleZo.Sequence.Client.Models;
    using SelleZo.Sequence.Client.UI;
    using SelleZo.Sequence.Client.Views;
    using SelleZo.Sequence.Forms.Activities;
    using SelleZo.Sequence.Forms.Client.ViewModels;
    using System;

    public class FormActivityController : ActivityController
    {
        private SelleZo.Sequence.Forms.Client.Models.FormActivityHierarchyProvider defaultHierarchyProvider;
        private ITabsProvider defaultHabsProvider;

        public FormActivityController(ActivityInstance activityInstance, IServiceProvider container)
            : base(activityInstance, container)
        {
        }

        protected override IHierarchyProvider DefaultHierarchyProvider
        {
            get
            {
                // Built once per controller on first access, with this controller passed to the
                // provider.
                if (defaultHierarchyProvider == null)
                {
                    defaultHierarchyProvider = new SelleZo.Sequence.Forms.Client.Models.FormActivityHierarchyProvider(this);
                }
                return defaultHierarchyProvider;
            }
        }

        protected override ITabsProvider DefaultTabsProvider
        {
            get
            {
                // Same lazy pattern as the hierarchy provider, cached in its own field.
                if (defaultHabsProvider == null)
                {
                    defaultHabsProvider = new SelleZo.Sequence.Forms.Client.Models.FormActivityTabsProvider(this);
                }
                return defaultHabsProvider;
            }
        }
    }

    internal sealed class FormActivityControllerFactoryBuilder : ControllerFactoryBuilder, IControllerFactory
    {
        internal FormActivityControllerFactoryBuilder()
        {
        }

        public override bool CanBuildControllerFactory(ControllerFactoryBuilderContext context)
        {
            return context.ModelType == typeof(ActivityInstance) && typeof(IFormActivity).IsAssignableFrom(context.ModelBuilderType);
        }

        protected override IControllerFactory BuildParentControllerFactory(ControllerFactoryBuilderContext context)
        {
            context.RegisterBinding(new ActivityInstanceFormControllerFactoryBinding());
            // Returning itself means the explicit IControllerFactory.CreateController below
            // produces the parent controller.
            return this;
        }

        Controller IControllerFactory.CreateController(object model, IServiceProvider provider)
        {
            // The cast throws if the model is not an ActivityInstance; CanBuildControllerFactory
            // accepts only contexts whose model type is ActivityInstance.
            return new FormActivityController((ActivityInstance)model, provider);
        }
    }
}
