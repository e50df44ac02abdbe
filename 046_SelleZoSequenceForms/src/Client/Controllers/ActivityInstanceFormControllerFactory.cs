/*
 * Selects the form controller for activity instances. The binding accepts a context whose model is
 * an ActivityInstance and whose model builder type implements IFormActivity. It then registers,
 * ahead of other factories, a factory that wraps each instance in an
 * ActivityInstanceFormControllerAdapter.
 */
namespace SelleZo.Sequence.Forms.Client.Controllers
{
    using Core;
    using SelleZo.Sequence.Client;
    using SelleZo.Sequence.Client.Controllers;
    using SelleZo.Sequence.Forms.Activities;
    using System;

    public class ActivityInstanceFormControllerFactory : FormControllerFactory<ActivityInstance>
    {
        protected override FormControllerAdapter CreateFormControllerAdapter(ActivityInstance instance, IServiceProvider provider)
        {
            return new ActivityInstanceFormControllerAdapter(instance, provider);
        }
    }
    
    public class ActivityInstanceFormControllerFactoryBinding : IControllerFactoryBinding
    {
        public bool CanRegisterControllerFactory(ControllerFactoryBindingContext context)
        {
            return context.ModelType == typeof(ActivityInstance) && typeof(IFormActivity).IsAssignableFrom(context.ModelBuilderType);
        }

        public void RegisterControllerFactory(ControllerFactoryBindingContext context)
        {
            context.RegisterFactoryFirst(new ActivityInstanceFormControllerFactory());
        }
    }
}
