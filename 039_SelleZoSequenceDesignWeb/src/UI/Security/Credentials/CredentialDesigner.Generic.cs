/*
 * Generic base for credential designers. The IWebDesigner host calls Initialize with the
 * component, which is cast to T and exposed both as Credential and as Component. GetView forwards
 * to an overridable method that returns null unless a subclass supplies a view.
 */
using System.Web.UI;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.ServiceModel;

namespace SelleZo.Sequence.Design.Web.UI.Security.Credentials
{
    public abstract class CredentialDesigner<T> : CredentialDesigner,IWebDesigner where T : ICredential
    {
        private T credential;

        protected CredentialDesigner()
        {
        }

        public T Credential 
        {
            get { return credential; }
        }

        protected virtual object GetView(WebDesignerWindowType viewType)
        {
            return null;
        }

        object IWebDesigner.Component
        {
            get { return Credential; }
        }

        object IWebDesigner.GetView(WebDesignerWindowType viewType)
        {
            return GetView(viewType);
        }

        void IWebDesigner.Initialize(object component)
        {
            // Throws InvalidCastException when the component is not a T.
            this.credential = (T)component;
        }
    }
}
