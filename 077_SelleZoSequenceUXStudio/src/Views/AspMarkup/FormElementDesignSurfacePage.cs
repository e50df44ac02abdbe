/*
 * Extends the design-surface page with an element id from the query string. It opens sessions
 * scoped to that element and finds the element's control or control designer. The path runs from
 * the designer host through the root FormDocumentDesigner to a ControlDesignerAdapter. Either
 * lookup returns null when any link in that chain is missing.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.Security;
using System.Web.UI.Design;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Web;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup
{
    public class FormElementDesignSurfacePage : DesignSurfacePage
    {
        public string ElementId
        {
            get
            {
                return Request.QueryString["elementId"];
            }
        }

        /// <summary>
        /// The element id is passed along with the surface id and etag, so the session is scoped to
        /// that element.
        /// </summary>
        internal FormDesignSession CreateElementReadSession()
        {
            return FormDesignSession.CreateReadSession(
                DesignSurfaceId,
                ElementId,
                ETag,
                this.CurrentUser.UserId);
        }

        internal FormDesignSession CreateElementWriteSession()
        {
            return FormDesignSession.CreateWriteSession(
                DesignSurfaceId,
                ElementId,
                ETag,
                this.CurrentUser.UserId);
        }

        protected internal IComponent GetElementComponent()
        {
            // This opens the surface-wide read session rather than the element one and disposes it
            // after the lookup, while the returned component is handed on to the caller.
            using (FormDesignSession session = CreateReadSession())
            {
                return this.GetElementComponent(session);
            }
        }

        internal IComponent GetElementComponent(FormDesignSession session)
        {
            IDesignerHost host = (IDesignerHost)session.GetService(typeof(IDesignerHost));

            if (host == null)
            {
                return null;
            }

            if (host.RootComponent == null)
            {
                return null;
            }

            // A direct cast, so the root component's designer has to be a FormDocumentDesigner.
            FormDocumentDesigner documentDesigner = (FormDocumentDesigner)host.GetDesigner(host.RootComponent);
            // The as cast gives null for an unknown element id or for element designers that are
            // not ControlDesignerAdapter, and that null is passed on below.
            ControlDesignerAdapter adapter = documentDesigner.GetElementDesigner(ElementId) as ControlDesignerAdapter;

            if (adapter == null)
            {
                return null;
            }

            return adapter.Control;
        }

        /// <summary>
        /// Same lookup chain as GetElementComponent, but it returns the control designer; the
        /// session is disposed when the using block ends, even on the early returns.
        /// </summary>
        protected internal HtmlControlDesigner GetElementDesigner()
        {
            using (FormDesignSession session = CreateReadSession())
            {
                IDesignerHost host = (IDesignerHost)session.GetService(typeof(IDesignerHost));

                if (host == null)
                {
                    return null;
                }

                if (host.RootComponent == null)
                {
                    return null;
                }

                FormDocumentDesigner documentDesigner = (FormDocumentDesigner)host.GetDesigner(host.RootComponent);
                ControlDesignerAdapter adapter = documentDesigner.GetElementDesigner(ElementId) as ControlDesignerAdapter;

                if (adapter == null)
                {
                    return null;
                }

                return adapter.ControlDesigner;
            }
        }
    }
}
