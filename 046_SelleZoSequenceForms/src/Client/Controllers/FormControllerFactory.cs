/*
 * Generic factory that builds a FormController around an adapter the subclass creates for a typed
 * model. The non-generic interface method casts the model to T and throws InvalidCastException on
 * a mismatch.
 */
namespace SelleZo.Sequence.Forms.Client.Controllers
{
    using SelleZo.Sequence.Client.Controllers;
    using System;

    public abstract class FormControllerFactory<T> : IControllerFactory 
    {
        protected abstract FormControllerAdapter CreateFormControllerAdapter(T instance, IServiceProvider provider);

        protected Controller CreateController(T instance, IServiceProvider provider)
        {
            return new FormController(CreateFormControllerAdapter(instance, provider), provider);
        }

        Controller IControllerFactory.CreateController(object model, IServiceProvider provider)
        {
            return CreateController((T)model, provider);
        }
    }
}
