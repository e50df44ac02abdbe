/*
 * Maps qualified names to read-only flags. A listed name is read-only, and its stored value says
 * whether that also applies to everything beneath it.
 */
using System.Collections.Generic;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using System.Xml;

    public class XmlSchemaObjectReadOnlyOverrides
    {
        private Dictionary<XmlQualifiedName, bool> overrides = new Dictionary<XmlQualifiedName, bool>();
        
        internal XmlSchemaObjectReadOnlyOverrides()
        {
        }
        
        internal bool IsReadOnly(XmlQualifiedName name)
        {
            return this.overrides.ContainsKey(name);
        }
        
        internal bool IsReadOnlyRecursive(XmlQualifiedName name)
        {
            bool isReadOnlyRecursive;
            // A missing name leaves the out value false, so unknown names are not recursive.
            this.overrides.TryGetValue(name, out isReadOnlyRecursive);
            return isReadOnlyRecursive;
        }
        
        internal void Add(XmlQualifiedName name, bool isReadOnlyRecursive)
        {
            // Adding the same name again replaces its flag instead of throwing.
            this.overrides[name] = isReadOnlyRecursive;
        }
    }
}
