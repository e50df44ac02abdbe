/*
 * Turns a service type's methods into SOAP method descriptors keyed by method name. SoapMethodType
 * first reads the type's binding attribute and encoding default, then GenerateXmlMappings reflects
 * each method into a SoapReflectedMethod and collects its request mapping, plus a response mapping
 * when there is one. One XmlSerializer batch is built from all mappings, and the constructor hands
 * the serializers out in that same order. SoapMethodReflector registers types with the XML
 * importer before any method is reflected.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Web.Services.Description;



namespace SelleZo.Sequence.Dynamic
{
    /// <summary>
    /// SoapMethodReflector class definition
    /// </summary>
    internal class SoapMethodReflector
    {
        /// <summary>
        /// The private constructor stops instantiation, so callers use only the static members.
        /// </summary>
        private SoapMethodReflector()
        {
        }

        /// <summary>
        /// Includes the types.
        /// </summary>
        /// <param name="methods">The methods.</param>
        /// <param name="importer">The importer.</param>
        internal static void IncludeTypes(LogicalMethodInfo[] methods, XmlReflectionImporter importer)
        {
            for (int i = 0; i < methods.Length; i++)
            {
                IncludeTypes(methods[i], importer);
            }
        }

        /// <summary>
        /// Includes the types.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="importer">The importer.</param>
        internal static void IncludeTypes(LogicalMethodInfo method, XmlReflectionImporter importer)
        {
            importer.IncludeTypes(method.DeclaringType);
            // Passing the method's attribute provider lets the importer also register types named
            // by XmlInclude attributes on the method, beyond those on its declaring class.
            importer.IncludeTypes(method.CustomAttributeProvider);
        }
    }

    /// <summary>
    /// SoapMethodType class definition
    /// </summary>
    internal class SoapMethodType
    {
        private Hashtable methods;
        private WebServiceBindingAttribute binding;
        private string serviceNamespace;
        private bool serviceDefaultIsEncoded;

        /// <summary>
        /// Gets the methods.
        /// </summary>
        internal Hashtable Methods
        {
            get { return this.methods; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SoapMethodType"/> class.
        /// </summary>
        /// <param name="type">The method type.</param>
        /// <param name="methods">The methods.</param>
        internal SoapMethodType(Type type, MethodInfo[] methods)
        {
            this.methods = new Hashtable();

            // Inherited attributes count, and only the first match is used; with none, a default
            // attribute supplies the namespace.
            this.binding = type.GetCustomAttributes(typeof(WebServiceBindingAttribute), true).Cast<WebServiceBindingAttribute>().FirstOrDefault();
            if (this.binding == null)
            {
                this.binding = new WebServiceBindingAttribute();
            }

            this.serviceNamespace = this.binding.Namespace;
            this.serviceDefaultIsEncoded = SoapReflector.ServiceDefaultIsEncoded(type);
            ArrayList methodInfos = new ArrayList();
            ArrayList mappings = new ArrayList();
            GenerateXmlMappings(type, methods, methodInfos, this.serviceNamespace, this.serviceDefaultIsEncoded, mappings);

            // FromMappings returns serializers in mapping order, and the loop below relies on
            // matching that order.
            var serializers = XmlSerializer.FromMappings((XmlMapping[])mappings.ToArray(typeof(XmlMapping)));
            // Cursor into serializers that moves one step per request mapping and one more per
            // response mapping. For example, with method A having a response and one-way method B
            // not having one, the mappings are [A.req, A.resp, B.req], so A takes serializers 0
            // and 1 and B takes 2.
            int c = 0;
            for (int i = 0; i < methodInfos.Count; i++)
            {
                SoapReflectedMethod m = (SoapReflectedMethod)methodInfos[i];
                SoapMethod soapMethod = new SoapMethod();
                soapMethod.ParameterSerializer = serializers[c++];
                // This must test the same condition that GenerateXmlMappings used to add a
                // response mapping, or every later method gets the wrong serializer.
                if (m.ResponseMappings != null)
                {
                    soapMethod.ReturnSerializer = serializers[c++];
                }

                soapMethod.Action = m.Action;
                soapMethod.IsOneWay = m.OneWay;
                soapMethod.IsRpc = m.Rpc;
                soapMethod.BindingUse = m.Use;
                soapMethod.ParameterStyle = m.ParamStyle;
                soapMethod.MethodInfo = m.MethodInfo;

                // Hashtable.Add throws ArgumentException if two reflected methods share a name.
                this.methods.Add(m.Name, soapMethod);
            }
        }

        /// <summary>
        /// Generates XML mappings.
        /// </summary>
        /// <param name="type">The method type.</param>
        /// <param name="methodsInfo">The methods info.</param>
        /// <param name="soapMethodList">The soap methods list.</param>
        /// <param name="serviceNamespace">The service namespace.</param>
        /// <param name="serviceDefaultIsEncoded">Whether the service is SOAP encoded.</param>
        /// <param name="mappings">For output.</param>
        internal static void GenerateXmlMappings(Type type, MethodInfo[] methodsInfo, ArrayList soapMethodList, string serviceNamespace, bool serviceDefaultIsEncoded, ArrayList mappings)
        {
            LogicalMethodInfo[] methods = new LogicalMethodInfo[methodsInfo.Length];
            for (int i = 0; i < methodsInfo.Length; i++)
            {
                methods[i] = new LogicalMethodInfo(methodsInfo[i]);
            }

            var soapImporter = SoapReflector.CreateSoapImporter(serviceNamespace, serviceDefaultIsEncoded);
            var xmlImporter = SoapReflector.CreateXmlImporter(serviceNamespace, serviceDefaultIsEncoded);

            // Types must be included in both importers before ReflectMethod runs, so derived or
            // included types are known when the mappings are built.
            SoapMethodReflector.IncludeTypes(methods, xmlImporter);
            SoapReflector.IncludeTypes(methods, soapImporter);

            for (int i = 0; i < methods.Length; i++)
            {
                SoapReflectedMethod method = SoapReflector.ReflectMethod(methods[i], true, xmlImporter, soapImporter, serviceNamespace);
                // A method that reflects to null is skipped, which adds neither a list entry nor a
                // mapping, so both lists stay aligned.
                if (method != null)
                {
                    soapMethodList.Add(method);
                    mappings.Add(method.RequestMappings);
                    if (method.ResponseMappings != null)
                    {
                        mappings.Add(method.ResponseMappings);
                    }
                }
            }
        }
    }
}
