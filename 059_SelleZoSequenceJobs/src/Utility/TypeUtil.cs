/*
 * Finds the closed form of a generic definition that a type is, inherits or implements, or returns
 * null when there is none.
 */
using System;

namespace SelleZo.Sequence.Jobs.Utility
{
    internal static class TypeUtil
    {
        internal static Type GetGenericType(Type generic, Type type)
        {
            while (type != null && type != typeof(object))
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == generic)
                {
                    return type;
                }
                // Only an interface target searches each level's interfaces, recursing into them;
                // a class target follows just the BaseType chain and stops at object.
                if (generic.IsInterface)
                {
                    foreach (var t in type.GetInterfaces())
                    {
                        var genericType = GetGenericType(generic, t);
                        if (genericType != null)
                        {
                            return genericType;
                        }
                    }
                }
                type = type.BaseType;
            }
            return null;
        }
    }
}
