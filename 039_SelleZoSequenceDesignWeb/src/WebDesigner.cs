/*
 * Serves as the generic base for web designers of one component type. ComponentDesignerHost
 * creates a designer, hands it the host through IWebDesignerHostAccessor and then calls Initialize
 * with the component. The type descriptor and validator are built lazily from that component.
 * Untyped IWebDesigner calls are forwarded to the typed members.
 */
using System;
using System.Web;
using System.ComponentModel;

using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.ComponentModel;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Design.Web
{
    #region WebDesignerBase
    public abstract class WebDesigner<T> : IWebDesigner, IWebDesignerHostAccessor
    {
        private T component;
        /// <summary>
        /// Built on first read and kept afterwards, even if Initialize later supplies a different
        /// component.
        /// </summary>
        private ICustomTypeDescriptor typeDescriptor;
        private Validator validator;
        private ComponentDesignerHost host;


        protected WebDesigner()
        {
        }

        public T Component
        {
            get
            {
                return this.component;
            }
        }

        /// <summary>
        /// Reports the runtime type once a component is set. Before that, it falls back to
        /// typeof(T).
        /// </summary>
        public Type ComponentType
        {
            get
            {
                if (component != null)
                {
                    return this.component.GetType();
                }
                return typeof(T);
            }
        }

        public ICustomTypeDescriptor TypeDescriptor
        {
            get
            {
                // With a component, the instance descriptor is used, which can expose per-instance
                // properties. Without one, the descriptor comes from ComponentType, which is then
                // typeof(T).
                if (typeDescriptor == null)
                {
                    T component = this.Component;
                    if (component != null)
                    {
                        TypeDescriptionProvider provider = System.ComponentModel.TypeDescriptor.GetProvider(component);
                        this.typeDescriptor = provider.GetTypeDescriptor(component);
                    }
                    else
                    {
                        TypeDescriptionProvider provider = System.ComponentModel.TypeDescriptor.GetProvider(this.ComponentType);
                        this.typeDescriptor = provider.GetTypeDescriptor(this.ComponentType);
                    }
                }
                return this.typeDescriptor;
            }
        }

        /// <summary>
        /// Stays null until a component is set, and is rebuilt on each read until then.
        /// Validator.GetValidator receives Host, so the host must be set before this is read.
        /// </summary>
        public Validator Validator
        {
            get
            {
                if (this.validator == null)
                {
                    T component = this.Component;
                    if (component != null)
                    {
                        this.validator = Validator.GetValidator(component, this.Host);
                    }
                }
                return this.validator;
            }
        }

        /// <summary>
        /// Assigned only through IWebDesignerHostAccessor.SetHost, and null until that has been
        /// called.
        /// </summary>
        public ComponentDesignerHost Host
        {
            get { return this.host; }
        }

        /// <summary>
        /// The base class offers no view for any window type. Subclasses such as SolutionDesigner
        /// override this.
        /// </summary>
        public virtual object GetView(WebDesignerWindowType viewType)
        {
            return null;
        }

        /// <summary>
        /// The untyped overload used by the host forwards here, so both check for null.
        /// </summary>
        public virtual void Initialize(T component)
        {
            Utility.Guard.ArgumentNotNull("component", component);
            this.component = component;
        }

        #region IWebDesigner Members

        object IWebDesigner.Component
        {
            get { return this.Component; }
        }

        object IWebDesigner.GetView(WebDesignerWindowType viewType)
        {
            return this.GetView(viewType);
        }

        void IWebDesigner.Initialize(object component)
        {
            // The cast throws InvalidCastException when the host passes a component that is not a
            // T.
            this.Initialize((T)component);
        }

        #endregion

        #region IWebDesignerHostAccessor Members
        void IWebDesignerHostAccessor.SetHost(ComponentDesignerHost host)
        {
            this.host = host;
        }
        #endregion
    }
    #endregion
}
