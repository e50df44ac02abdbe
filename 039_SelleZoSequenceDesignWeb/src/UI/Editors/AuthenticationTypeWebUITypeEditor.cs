/*
 * Fills a property-grid drop-down with a blank entry, then the authentication types of all modules
 * registered with System.Net.AuthenticationManager, sorted by name. It then selects the property's
 * current value. BindProperty disables the list when the edited object's method binding uses a
 * credential type other than None. That binding comes from IDynamicMethodActivity.Method or, for
 * any other instance, from the editor of a MethodBindingTypeDescriptor.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Dynamic.ComponentModel;
    using System.Linq;
    using System.ComponentModel;
    using System.Net;
    using System.Web.UI.WebControls;

    internal sealed class AuthenticationTypeWebUITypeEditor : WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new AuthenticationTypePropertyGridItem(context);
        }

        private class AuthenticationTypePropertyGridItem : PropertyGridDropDownItem
        {
            public AuthenticationTypePropertyGridItem(ITypeDescriptorContext context) : base(context)
            { }

            protected override void BindProperty()
            {
                var dropDown = DropDown;

                if (dropDown != null)
                {
                    dropDown.Items.Clear();
                    // The empty first item lets the user choose no authentication type.
                    dropDown.Items.Add(new ListItem());

                    var iter = AuthenticationManager.RegisteredModules;

                    var registeredModules = new System.Collections.Generic.List<string>();
                    // RegisteredModules is an IEnumerator, not an IEnumerable, so it is walked by
                    // hand and copied into a list that LINQ can sort.
                    while (iter.MoveNext())
                    {
                        registeredModules.Add(((System.Net.IAuthenticationModule)iter.Current).AuthenticationType);
                    }
                    // OrderBy with the identity key uses the default, culture-sensitive string
                    // comparison.
                    foreach (var item in registeredModules.OrderBy(s => s))
                    {
                        ListItem listItem = new ListItem(item, item);
                        dropDown.Items.Add(listItem);
                    }

                    // The value is cast to string, so the property must be string-typed; a null
                    // value passes the cast.
                    string value = (string)GetValue();
                    dropDown.TrySetSelectedValue(value);

                    // A method with no credential type, or no method at all, leaves the list
                    // enabled.
                    if (Instance is IDynamicMethodActivity dma)
                    {
                        if ((dma.Method != null) &&
                            (dma.Method.CredentialType != SelleZo.Sequence.Security.CredentialType.None))
                            dropDown.Enabled = false;
                    }
                    else
                    {
                        // Any instance that is not an IDynamicMethodActivity must be a
                        // MethodBindingTypeDescriptor, or this direct cast throws. An editor that
                        // is not an IMethodBindingEditor leaves the list enabled.
                        var bindingEditor = ((MethodBindingTypeDescriptor)Instance).Editor as IMethodBindingEditor;
                        if ((bindingEditor != null) &&
                            (bindingEditor.CredentialType != SelleZo.Sequence.Security.CredentialType.None))
                            dropDown.Enabled = false;
                    }
                }
            }
        }
    }
}
