/*
 * Supplies the drop-down used to pick a concrete type for a type binding. Binding the control
 * clears the list and finds the edited binding, plus the member behind it when there is one. It
 * then offers either the single value type or a sorted set of candidate reference types, and
 * preselects the binding's current derived type. Candidates come from the reflector: for
 * object-typed bindings it lists types for the member; otherwise it collects non-abstract subtypes
 * visible from each binding up the parent chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Dynamic.Design;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Utility;
using System.Reflection;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
    public sealed class TypeBindingTypeWebUITypeEditor : SelleZo.Sequence.Design.Web.WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new TypeBindingTypePropertyGridDropDownItem(context);
        }

        sealed class TypeBindingTypePropertyGridDropDownItem : PropertyGridDropDownItem
        {
            public TypeBindingTypePropertyGridDropDownItem(ITypeDescriptorContext context)
                : base(context)
            {
            }

            protected override void BindProperty()
            {
                DropDownList dropDown = this.DropDown;

                if (dropDown != null)
                {
                    dropDown.Items.Clear();

                    MemberInfo member;
                    TypeTypeBinding typeBinding = this.GetTypeTypeBinding(out member) as TypeTypeBinding;

                    if (typeBinding != null)
                    {
                        Type type = typeBinding.Type;

                        // A value type is offered as the only entry.
                        if (!type.IsValueType)
                        {
                            HashSet<Type> types = new HashSet<Type>();

                            if (type == typeof(Object))
                            {
                                types.UnionWith(typeBinding.Reflector.GetTypes(member));
                            }
                            else
                            {
                                types.UnionWith(GetDerivedTypes(type, typeBinding));
                            }

                            // A concrete declared type is itself a valid choice; an abstract one
                            // is not, and an empty first entry is added instead so the list can
                            // show no selection.
                            if (!type.IsAbstract && !types.Contains(type))
                            {
                                types.Add(type);
                            }

                            if (type.IsAbstract)
                            {
                                dropDown.Items.Add(new ListItem());
                            }

                            // Items show the short name but carry the full name from
                            // TypeUtil.GetTypeName as their value; sorting uses the short name
                            // only.
                            foreach (Type derivedType in types.OrderBy(t => t.Name))
                            {
                                ListItem item = new ListItem(derivedType.Name, TypeUtil.GetTypeName(derivedType));
                                dropDown.Items.Add(item);
                            }

                            Type valueType = typeBinding.DerivedType;
                            // The current derived type, if any, is preselected by the same
                            // full-name form the items use.
                            if (valueType != null)
                            {
                                dropDown.TrySetSelectedValue(TypeUtil.GetTypeName(valueType));
                            }
                        }
                        else
                        {
                            dropDown.Items.Add(new ListItem(type.Name, TypeUtil.GetTypeName(type)));
                        }
                    }
                }
            }

            /// <summary>
            /// member stays null unless the named binding is a MemberBinding; an instance that is
            /// not a named-binding descriptor is taken as a TypeTypeBindingTypeDescriptor.
            /// </summary>
            private TypeBinding GetTypeTypeBinding(out MemberInfo member)
            {
                member = null;

                if (this.Instance is NamedTypeBindingTypeDescriptor)
                {
                    MemberBinding memberBinding = ((NamedTypeBindingTypeDescriptor)this.Instance).Binding as MemberBinding;
                    if (memberBinding != null)
                    {
                        member = memberBinding.MemberInfo;
                    }

                    return ((NamedTypeBindingTypeDescriptor)this.Instance).Binding.TypeBinding;
                }

                return ((TypeTypeBindingTypeDescriptor)this.Instance).Binding;
            }

            private TypeBinding GetTypeTypeBinding()
            {
                MemberInfo member;
                return this.GetTypeTypeBinding(out member);
            }

            /// <summary>
            /// Walks from the given binding up through its parents. Each TypeTypeBinding
            /// contributes subtypes of baseType in the context of its Type, each MethodBinding in
            /// the context of its MethodInfo, and other kinds contribute nothing. Abstract types
            /// are filtered out of the merged set.
            /// </summary>
            internal static IEnumerable<Type> GetDerivedTypes(Type baseType, Binding binding)
            {
                HashSet<Type> types = new HashSet<Type>();

                while (binding != null)
                {
                    if (binding is TypeTypeBinding)
                    {
                        types.UnionWith(binding.Reflector.GetDerivedTypes(baseType, ((TypeTypeBinding)binding).Type));
                    }
                    else if (binding is MethodBinding)
                    {
                        types.UnionWith(binding.Reflector.GetDerivedTypes(baseType, ((MethodBinding)binding).MethodInfo));
                    }
                    binding = binding.Parent;
                }

                return types.Distinct().Where(t => !t.IsAbstract);
            }
        }
    }
}
