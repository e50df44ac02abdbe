/*
 * Holds one required, non-null pairing of a property name with its type, which
 * DynamicTypeSignature hashes and compares.
 */
using System;
using System.Reflection.Emit;

namespace SelleZo.Sequence.Expressions.Compilation
{
    internal class DynamicProperty
    {
        String name;
        Type type;

        public DynamicProperty(String name, Type type)
        {
            // Rejecting nulls here lets signature hashing and comparison read Name and Type
            // without checks.
            if (name == null) throw new ArgumentNullException("name");
            if (type == null) throw new ArgumentNullException("type");
            this.name = name;
            this.type = type;
        }

        public String Name
        {
            get { return name; }
        }

        public Type Type
        {
            get { return type; }
        }
    }
}
