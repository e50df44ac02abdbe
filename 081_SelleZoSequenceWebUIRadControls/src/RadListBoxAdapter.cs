/*
 * Binds a list box's single selection to a plain entity property or to a single-key association,
 * and back. When loading, the key value, or the plain property value, selects the matching item by
 * its string form. When saving a single-key association, both the selected item's value and its
 * text are written, the latter under the display member if there is one.
 */
using SelleZo.Rad.Web.UI;

using SelleZo.Sequence.Data.Modeling;

using System;
using System.Collections;

using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Web.UI.RadControls
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public class RadListBoxAdapter : BindableControlAdapter<RadListBox>
    {
        public RadListBoxAdapter(RadListBox control) : base(control) { }

        protected internal override void SetValues(EntityProperty property, BindingContext bindingContext)
        {
            BindingValue bindingValue0 = null;

            // Only an association with exactly one key member is handled, and that key's value
            // selects the item. Associations with other key counts are skipped.
            if (property.TypeKind == EntityTypeKind.List || property.TypeKind == EntityTypeKind.Query)
            {
                var ea = property.Association;
                if (ea.KeyMembers.Count == 1)
                {
                    bindingValue0 = base.GetBindingValue(ea.KeyMembers[0], bindingContext);
                }
            }
            else
            {
                bindingValue0 = base.GetBindingValue(property, bindingContext);
            }

            // A null or empty value leaves the current selection unchanged.
            if (bindingValue0 != null && !bindingValue0.IsEmpty)
            {
                base.Control.SelectedValue = bindingValue0.Value.ToString();
            }
        }

        protected internal override void SetValues(string dataField, Type dataType, BindingContext bindingContext)
        {
            BindingValue bindingValue0 = base.GetBindingValue(dataField, dataType, bindingContext);

            if (bindingValue0 != null && !bindingValue0.IsEmpty)
            {
                base.Control.SelectedValue = bindingValue0.Value.ToString();
            }
        }

        /// <summary>
        /// Mirrors the load: association keys and display text come from the selected item, while
        /// plain properties use SelectedValue converted to the property's type.
        /// </summary>
        protected internal override void ExtractValues(IDictionary dictionary, EntityProperty property, BindingContext bindingContext)
        {
            if (property.TypeKind == EntityTypeKind.List || property.TypeKind == EntityTypeKind.Query)
            {
                var ea = property.Association;
                if (ea.KeyMembers.Count == 1)
                {
                    string value = null;
                    string text = null;

                    // With no selected item, key and text are both null, and both are still
                    // written through conversion, which clears the association in the dictionary.
                    var selectedItem = base.Control.SelectedItem;
                    if (selectedItem != null)
                    {
                        value = selectedItem.Value;
                        text = selectedItem.Text;
                    }

                    dictionary[ea.KeyMembers[0].Name] = base.ConvertValueBack(value, ea.KeyMembers[0]);
                    if (ea.DisplayMember != null)
                    {
                        dictionary[ea.DisplayMember.Name] = base.ConvertValueBack(text, ea.DisplayMember);
                    }
                }
            }
            else
            {
                dictionary[property.Name] = base.ConvertValueBack(base.Control.SelectedValue, property);
            }
        }

        /// <summary>
        /// Writes SelectedValue converted to the declared field type.
        /// </summary>
        protected internal override void ExtractValues(IDictionary dictionary, string dataField, Type dataType, BindingContext bindingContext)
        {
            dictionary[dataField] = base.ConvertValueBack(base.Control.SelectedValue, dataType);
        }
    }
}
