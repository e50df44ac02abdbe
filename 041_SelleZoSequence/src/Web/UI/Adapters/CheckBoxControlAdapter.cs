/*
 * Maps boolean data to and from a check box's Checked state, through an entity property model or
 * through a named data field with a CLR type. Values are pushed only when they aren't null, so a
 * null leaves the box as it was. Extraction always writes the current Checked value back.
 */
namespace SelleZo.Sequence.Web.UI.Adapters
{
    using System;
    using System.Collections;
    using System.Web.UI;
    using SelleZo.Sequence.Data.Modeling;

    internal class CheckBoxControlAdapter : BindableControlAdapter<ICheckBoxControl>
    {
        public CheckBoxControlAdapter(ICheckBoxControl control)
            : base(control)
        {
        }

        /// <summary>
        /// Properties that aren't Boolean are ignored, and a null value leaves Checked unchanged
        /// rather than clearing it.
        /// </summary>
        protected internal override void SetValues(EntityProperty property, BindingContext bindingContext)
        {
            if (property.TypeKind == EntityTypeKind.Boolean)
            {
                var value = this.GetValue<bool?>(property, bindingContext);
                if (value.HasValue)
                {
                    this.Control.Checked = value.Value;
                }
            }
        }

        protected internal override void SetValues(string dataField, Type dataType, BindingContext bindingContext)
        {
            var value = this.GetValue<bool?>(dataField, dataType, bindingContext);
            if (value.HasValue)
            {
                this.Control.Checked = value.Value;
            }
        }

        /// <summary>
        /// Writes under the property's name only for Boolean properties, so other property kinds
        /// add no dictionary entry.
        /// </summary>
        protected internal override void ExtractValues(IDictionary dictionary, EntityProperty property, BindingContext bindingContext)
        {
            if (property.TypeKind == EntityTypeKind.Boolean)
            {
                dictionary[property.Name] = this.Control.Checked;
            }
        }

        /// <summary>
        /// Unlike the property overload, this writes for any data type and converts the bool to
        /// dataType through ConvertValueBack.
        /// </summary>
        protected internal override void ExtractValues(IDictionary dictionary, string dataField, Type dataType, BindingContext bindingContext)
        {
            dictionary[dataField] = ConvertValueBack(this.Control.Checked, dataType);
        }
    }
}
