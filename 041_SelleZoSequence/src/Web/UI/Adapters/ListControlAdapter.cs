/*
 * Copies a value between a bound entity property or data field and the list's SelectedValue,
 * converting with the invariant culture in both directions; an association reads and writes its
 * key member instead of the related row.
 */
namespace SelleZo.Sequence.Web.UI.Adapters
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Data.Modeling;

    /// <summary>
    /// Binds the selected value of a list control. For an association the selected value is the
    /// key of the related row (its first key member).
    /// </summary>
    internal class ListControlAdapter : BindableControlAdapter<ListControl>
    {
        public ListControlAdapter(ListControl control)
            : base(control)
        {
        }

        protected internal override void SetValues(EntityProperty property, BindingContext bindingContext)
        {
            // For an association the key member is formatted, not the association itself.
            Select(GetFormattedValue(GetBoundMember(property), bindingContext, CultureInfo.InvariantCulture));
        }

        protected internal override void SetValues(string dataField, Type dataType, BindingContext bindingContext)
        {
            Select(GetFormattedValue(dataField, dataType, bindingContext, CultureInfo.InvariantCulture));
        }

        protected internal override void ExtractValues(IDictionary dictionary, EntityProperty property, BindingContext bindingContext)
        {
            var member = GetBoundMember(property);
            // The entry is keyed by the bound member's name, so an association fills its key
            // member's entry; for example, a key member CustomerId gives dictionary["CustomerId"].
            dictionary[member.Name] = ConvertValueBack(this.Control.SelectedValue, member, CultureInfo.InvariantCulture);
        }

        protected internal override void ExtractValues(IDictionary dictionary, string dataField, Type dataType, BindingContext bindingContext)
        {
            dictionary[dataField] = ConvertValueBack(this.Control.SelectedValue, dataType, CultureInfo.InvariantCulture);
        }

        private static EntityProperty GetBoundMember(EntityProperty property)
        {
            // An association with no key members is bound as the property itself.
            return property.IsAssociation && property.Association.KeyMembers.Count > 0 ? property.Association.KeyMembers[0] : property;
        }

        /// <summary>
        /// A value the list has no item for clears the selection instead of failing.
        /// </summary>
        private void Select(string value)
        {
            // A null value skips the lookup and clears the selection.
            var item = value == null ? null : this.Control.Items.FindByValue(value);
            if (item != null)
            {
                this.Control.SelectedValue = value;
            }
            else
            {
                // With no item selected, a later ExtractValues reads SelectedValue as an empty
                // string.
                this.Control.ClearSelection();
            }
        }
    }
}
