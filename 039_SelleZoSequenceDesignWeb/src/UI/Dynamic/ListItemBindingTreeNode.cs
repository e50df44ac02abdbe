/*
 * Builds the tree-view node for one item of a list binding. The label is the item name, followed
 * by a styled, HTML-encoded value when one can be shown. When the item's type binding is null, the
 * value is a null marker or the type's default. Otherwise it is the binding's value or its data
 * source. Child nodes come from whatever node the owning tree view creates for the item's type
 * binding.
 */
using SelleZo.Sequence.Dynamic;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Dynamic
{
    public class ListItemBindingTreeNode : NamedTypeBindingTreeNode
    {
        public ListItemBindingTreeNode(BindingTreeView owner, ListItemBinding binding) : base(owner, binding) { }

        protected override string GetText()
        {
            ListItemBinding lib = (ListItemBinding)Binding;
            ListTypeBinding parent = (ListTypeBinding)lib.Parent;
            string result = lib.Name;
            string value = string.Empty;
            // A reference type shows "null". A primitive value type shows its default through its
            // TypeConverter, so int gives "0". Other value types show no value.
            if (lib.TypeBinding.IsNull)
            {
                if (!lib.Type.IsValueType)
                    value = "null";
                else if (lib.TypeBinding is PrimitiveTypeBinding)
                {
                    object raw = System.Activator.CreateInstance(lib.Type);
                    System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(lib.Type);

                    if (converter.CanConvertTo(typeof(string)))
                        value = converter.ConvertToInvariantString(raw);
                }
            }
            else
            {
                value = lib.TypeBinding.Value;
                // With no direct value, a type or list binding falls back to its data source name,
                // shown as "ds=name".
                if (string.IsNullOrEmpty(value))
                {
                    if (lib.TypeBinding is TypeTypeBinding)
                    {
                        string typeArg = ((TypeTypeBinding)lib.TypeBinding).DataSource;
                        if (!string.IsNullOrEmpty(typeArg))
                            value = "ds=" + typeArg;
                    }
                    else if (lib.TypeBinding is ListTypeBinding)
                    {
                        string typeArg = ((ListTypeBinding)lib.TypeBinding).DataSource;
                        if (!string.IsNullOrEmpty(typeArg))
                            value = "ds=" + typeArg;
                    }
                }
            }

            // An empty value leaves the label as the bare item name.
            if (!string.IsNullOrEmpty(value))
                result += " = <span class=\"btvnValue\">" + System.Web.HttpUtility.HtmlEncode(value) + "</span>";

            return result;
        }

        protected override void PopulateChildNodes(TreeNodeCollection coll)
        {
            ListItemBinding lib = (ListItemBinding)Binding;
            // A null node from the owner adds no children.
            BindingTreeNode node = Owner.CreateNodeFromBinding(lib.TypeBinding);
            if (node != null)
                node.PopulateTo(coll);
        }
    }
}
