/*
 * Selects the form controller for task instances. The binding accepts any context whose model type
 * is TaskInstance, with no check on the activity type. It registers first a factory that wraps
 * each task in a TaskInstanceFormControllerAdapter. TaskActivityControllerFactoryBuilder registers
 * this binding for task instance models.
 */
namespace SelleZo.Sequence.Forms.Client.Controllers
{
    using SelleZo.Sequence.Client.Controllers;
    using Core;
    using SelleZo.Sequence.Messaging;
    using System;

    public class TaskInstanceFormControllerFactory : FormControllerFactory<TaskInstance>
    {
        protected override FormControllerAdapter CreateFormControllerAdapter(TaskInstance instance, IServiceProvider provider)
        {
            return new TaskInstanceFormControllerAdapter(instance, provider);
        }
    }

    public class TaskInstanceFormControllerFactoryBinding : IControllerFactoryBinding
    {
        public bool CanRegisterControllerFactory(ControllerFactoryBindingContext context)
        {
            return context.ModelType == typeof(TaskInstance);
        }

        public void RegisterControllerFactory(ControllerFactoryBindingContext context)
        {
            context.RegisterFactoryFirst(new TaskInstanceFormControllerFactory());
        }
    }
}
