/*
 * Holds the per-method and per-header results of SOAP reflection as plain fields with no logic of
 * their own, and provides a comparer that orders SoapHeaderAttribute objects by member name.
 * SoapMethodType reads the action, style, use and mappings from a SoapReflectedMethod when it
 * builds each SoapMethod.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Web.Services.Configuration;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Xml;
using System.Web.Services.Description;



namespace SelleZo.Sequence.Dynamic
{
    /// <summary>
    /// SoapReflectedMethod class definition
    /// </summary>
    internal class SoapReflectedMethod
    {
        internal SoapReflectedMethod()
        {
            // Binding starts as a default attribute rather than null.
            Binding = new WebServiceBindingAttribute();
        }
        internal string Action;
        internal WebServiceBindingAttribute Binding;
        internal LogicalMethodInfo MethodInfo;
        internal string Name;
        internal bool OneWay;
        internal SoapParameterStyle ParamStyle;
        internal XmlQualifiedName RequestElementName;
        internal XmlMembersMapping RequestMappings;
        /// <summary>
        /// This stays null when the method has no response, and the serializer indexing in
        /// SoapMethodType depends on that.
        /// </summary>
        internal XmlMembersMapping ResponseMappings;
        internal bool Rpc;
        internal SoapBindingUse Use;
    }

    /// <summary>
    /// SoapReflectedHeader class definition
    /// </summary>
    internal class SoapReflectedHeader
    {
        internal Type HeaderType;
        internal MemberInfo MemberInfo;
        internal SoapHeaderDirection Direction;
    }

    /// <summary>
    /// Implements the <see cref="IComparer" />
    /// </summary>
    internal class SoapHeaderAttributeComparer : IComparer
    {
        /// <summary>
        /// Compares the specified x.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>System.Int32.</returns>
        public int Compare(object x, object y)
        {
            // The comparison is ordinal and so case-sensitive: "Zeta" sorts before "alpha".
            // Arguments that are not SoapHeaderAttribute throw InvalidCastException, and a null
            // argument throws on the MemberName access.
            return string.Compare(((SoapHeaderAttribute)x).MemberName, ((SoapHeaderAttribute)y).MemberName, StringComparison.Ordinal);
        }
    }
}
