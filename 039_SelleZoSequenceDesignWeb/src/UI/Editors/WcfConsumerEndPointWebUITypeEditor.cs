/*
 * Fills a drop-down with the endpoint names that the service consumer proxy reflector finds for
 * the bound service. The current value is selected when present. When no endpoint is found, an
 * error is shown through the page's IUIService, and the message depends on whether the proxy
 * factory uses a configuration file.
 */
using SelleZo.Sequence.Design.Web.UI.Extensions;
using SelleZo.Sequence.Dynamic.ComponentModel;
using SelleZo.Sequence.ServiceModel;
using SelleZo.Sequence.Runtime;
using System.ComponentModel;
using System.Web.UI.WebControls;
using WebControls = SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    internal sealed class WcfConsumerEndPointWebUITypeEditor : WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new WcfConsumerEndPointPropertyGridItem(context);
        }

        class WcfConsumerEndPointPropertyGridItem : WebControls.PropertyGridDropDownItem
        {
            public WcfConsumerEndPointPropertyGridItem(ITypeDescriptorContext context) : base(context) { }

            /// <summary>
            /// The list is rebuilt from the reflector on every bind. Clearing it first keeps items
            /// from repeating across binds.
            /// </summary>
            protected override void BindProperty()
            {
                var dropDown = this.DropDown;
                if (dropDown != null)
                {
                    dropDown.Items.Clear();

                    // The cast requires the instance to be a MethodBindingTypeDescriptor. If its
                    // Editor is not an IMethodBindingEditor, the drop-down is left empty and no
                    // error is shown.
                    var descriptor = ((MethodBindingTypeDescriptor)Instance).Editor as IMethodBindingEditor;
                    if (descriptor != null)
                    {
                        var factory = ((ServiceConsumerProxyReflector)descriptor.Factory.Reflector);

                        var endpoints = factory.GetEndPoints(descriptor.ServiceName);
                        foreach (var item in endpoints)
                        {
                            dropDown.Items.Add(new ListItem(item, item));
                        }

                        // With no endpoints, nothing is selected and only the error is reported.
                        if (dropDown.Items.Count == 0)
                        {
                            ShowEndpointsNotFoundError(descriptor, factory);
                        }
                        else
                        {
                            // The selection is attempted with the current value as a string, for
                            // example the endpoint name saved earlier.
                            dropDown.TrySetSelectedValue((string)GetValue());
                        }
                    }
                }
            }

            /// <summary>
            /// The error is shown only when the page is an IServiceProviderEx that provides
            /// IUIService; otherwise it is silently skipped. Both messages insert the full name of
            /// the contract type for the service.
            /// </summary>
            void ShowEndpointsNotFoundError(IMethodBindingEditor editor, ServiceConsumerProxyReflector reflector)
            {
                var provider = this.Page as IServiceProviderEx;
                if (provider != null)
                {
                    var ui = provider.GetService<IUIService>();
                    if (ui != null)
                    {
                        var type = reflector.GetContractType(editor.ServiceName);

                        if (((ServiceConsumerProxyFactory)editor.Factory).UseConfigurationFile)
                            ui.ShowError(string.Format(DesignRs.ExWcfEndpointsForContractNotFoundInConfigFile, type.FullName));
                        else
                            ui.ShowError(string.Format(DesignRs.ExWcfEndpointsForContractNotFound, type.FullName));
                    }
                }
            }
        }
    }
}
