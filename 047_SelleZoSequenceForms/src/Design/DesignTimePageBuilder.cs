/*
 * Builds a Page for design-time use. The new page gets a minimal ISite that reports design mode,
 * answers service requests through the designer host and uses the host's container. Only after
 * that is DesignerInitialize called.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;

namespace SelleZo.Sequence.Forms.Design {

    public class DesignTimePageBuilder {

        public virtual Page BuildPage(IDesignerHost designerHost) {
            Page page = new Page();
            DummySite site = new DummySite(designerHost, page);
            page.Site = site;
            // Runs after the site is assigned, so the page is already sited with DesignMode true
            // when it initializes.
            page.DesignerInitialize();
            return page;
        }

        private class DummySite : ISite, IServiceProvider {

            private IComponent component;
            private IDesignerHost host;

            private string name;

            internal DummySite(IDesignerHost host, IComponent component) {
                this.host = host;
                this.component = component;
            }

            public IComponent Component {
                get {
                    return component;
                }
            }

            public IContainer Container {
                get {
                    return host.Container;
                }
            }

            public bool DesignMode {
                get {
                    return true;
                }
            }

            public string Name {
                get {
                    // An unset name reads as an empty string rather than null.
                    return name == null ? String.Empty : name;
                }
                set {
                    name = value;
                }
            }

            public object GetService(Type service) {
                return host.GetService(service);
            }

        }

    }

}
