/*
 * Base class whose ToString reflects over the public instance properties of the actual derived
 * type and prints them as a brace-wrapped, comma-separated list of name=value pairs.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;

namespace SelleZo.Sequence.Expressions.Compilation
{
    public abstract class DynamicType
    {
        public DynamicType()
        {
        }

        public override string ToString()
        {
            PropertyInfo[] properties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            StringBuilder sb = new StringBuilder();

            sb.Append("{");
            for (Int32 i = 0; i < properties.Length; i++)
            {
                if (i > 0) sb.Append(", ");
                sb.Append(properties[i].Name);
                sb.Append("=");
                // A null value appends nothing, so A holding null and B holding 2 render as {A=,
                // B=2}.
                sb.Append(properties[i].GetValue(this, null));
            }
            sb.Append("}");

            return sb.ToString();
        }
    }
}
