/*
 * Base page for designing a component of type T. The first read of Host builds a
 * ComponentDesignerHost, registers root and component resolution services from overridable
 * factories or the query string, and then calls OnHostCreated; the page's GetService goes through
 * that host. CreateChildControls takes the page itself as the view, or otherwise asks the designer
 * for the view matching WindowType, checks that it is a Control implementing
 * IComponentDesignerView, and adds it to ViewPlaceHolder or the form. TrySave later passes that
 * view to the host and shows any error chain through IUIService.
 */
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Constants;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Runtime;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SelleZo.Sequence.Design.Web.UI
{
    public abstract class ComponentPage<T> : SequencePage, IComponentPage
    {
        protected ComponentPage()
        {
        }

        private ComponentDesignerHost host;

        public ComponentDesignerHost Host
        {
            get
            {
                // Built once per page instance; both services are registered before OnHostCreated
                // runs, so overrides of it can already use them.
                if (host == null)
                {
                    host = new ComponentDesignerHost(this.Context, this.ServiceContainer);

                    // The private overload below falls back to the query string when the
                    // overridable factory returns null; a null result registers nothing.
                    IRootComponentResolutionService rootResolutionService = CreateRootComponentResolutionService(host);

                    if (rootResolutionService != null)
                    {
                        host.AddService(typeof(IRootComponentResolutionService), rootResolutionService);
                    }

                    // By default built from the 'property' query-string value; null means no
                    // component resolution service is registered.
                    IComponentResolutionService componentResolutionService = CreateComponentResolutionService();

                    if (componentResolutionService != null)
                    {
                        host.AddService(typeof(IComponentResolutionService), componentResolutionService);
                    }

                    OnHostCreated();
                }

                return host;
            }
        }

        public T Component
        {
            get
            {
                // The designer's component is cast to T; a component of another type makes the
                // cast throw.
                return (T)Designer.Component;
            }
        }

        public IWebDesigner Designer
        {
            get
            {
                return Host.Designer;
            }
        }

        public virtual WebDesignerWindowType WindowType
        {
            get
            {
                return WebDesignerWindowType.Unspecified;
            }
        }

        private IComponentDesignerView view;
        public IComponentDesignerView View
        {
            get
            {
                return this.view;
            }
        }

        protected virtual bool HostRequired
        {
            get
            {
                return true;
            }
        }

        public virtual void OnHostCreated()
        {
        }

        public override object GetService(Type serviceType)
        {
            // Every service lookup goes through Host, so the first service request also creates
            // the host and its services.
            return this.Host.GetService(serviceType);
        }

        protected virtual void EnsureComponent()
        {
            // The value is discarded; reading it forces the host and designer to be built.
            T component = Component;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Runs before base.OnLoad, so the component has been resolved before the page's Load
            // event is raised.
            EnsureComponent();
            base.OnLoad(e);
        }

        #region Controls

        protected virtual Control ViewPlaceHolder
        {
            get
            {
                // Null tells CreateChildControls to add the view to the page's Form instead.
                return null;
            }
        }

        #endregion

        protected override bool IsAccessAllowed()
        {
            return this.IsLoggedIn();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Pages that return false skip designer and view setup, and View then stays null.
            if (this.HostRequired)
            {
                try
                {
                    var webDesigner = this.Designer;

                    if (webDesigner != null)
                    {
                        // A page that is itself a view is used as is, and no separate control is
                        // loaded.
                        var view = this.Page as IComponentDesignerView;

                        // With an Unspecified window type and a page that is not a view, no view
                        // is loaded and View ends up null.
                        if (view == null && this.WindowType != WebDesignerWindowType.Unspecified)
                        {
                            var control = webDesigner.GetView(this.WindowType) as Control;
                            if (control == null)
                            {
                                throw new InvalidOperationException(string.Format("The view must be of type '{0}'", typeof(Control).FullName));
                            }

                            view = control as IComponentDesignerView;
                            if (view == null)
                            {
                                throw new InvalidOperationException(string.Format("The view must implement '{0}' interface", typeof(IComponentDesignerView).FullName));
                            }

                            var viewPlaceHolder = this.ViewPlaceHolder;
                            if (viewPlaceHolder == null)
                            {
                                viewPlaceHolder = this.Form;
                            }

                            // If the page has no server form either, the view control is created
                            // but not added to the page.
                            if (viewPlaceHolder != null)
                            {
                                viewPlaceHolder.Controls.Add(control);
                            }
                        }

                        // Stored even when null, so callers of View must allow for that.
                        this.view = view;
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    // A refusal while resolving the designer or its view sends the user to the
                    // error page instead of propagating.
                    this.RedirectToErrorPageWhenNoSufficientPermissions();
                }
            }
        }

        protected virtual bool TrySave()
        {

            // An invalid page stops here, before the host is asked to save anything.
            if (!this.Page.IsValid)
            {
                return false;
            }


            Exception exception;
            // On failure the message joins the exception and every inner exception, one per line;
            // a failure wrapping one inner exception shows as 'outer message\ninner message'.
            if (this.Host.TrySave(view, out exception) == false)
            {
                var uiService = this.GetService<IUIService>();

                var message = new System.Text.StringBuilder(exception.Message);
                exception = exception.InnerException;
                while (exception != null)
                {
                    message.AppendFormat("\n{0}", exception.Message);
                    exception = exception.InnerException;
                }

                uiService.ShowError(message.ToString());
                return false;
            }
            else
            {
                return true;
            }
        }

        #region Resolution

        protected virtual IRootComponentResolutionService CreateRootComponentResolutionService()
        {
            // Returning null lets the private overload fall back to the root service built from
            // the query string.
            return null;
        }

        protected virtual IComponentResolutionService CreateComponentResolutionService()
        {
            // HttpContext.Current is null outside a request; no service is built then.
            HttpContext context = HttpContext.Current;
            if (context != null)
            {
                return new ComponentResolutionService(context.Request.QueryString["property"]);
            }

            return null;
        }

        private IRootComponentResolutionService CreateRootComponentResolutionService(ComponentDesignerHost host)
        {
            IRootComponentResolutionService resolutionService = CreateRootComponentResolutionService();

            if (resolutionService == null)
            {
                HttpContext context = HttpContext.Current;
                if (context != null)
                {
                    // The host and the whole query string are handed on to pick the root
                    // component.
                    resolutionService = RootComponentResolutionService.GetRootComponentResolutionService(host, context.Request.QueryString);
                }
            }

            return resolutionService;
        }

        #endregion
    }
}
