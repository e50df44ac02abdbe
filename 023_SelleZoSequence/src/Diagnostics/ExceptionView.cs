/*
 * Captures an exception chain as plain data so it can be kept or shown after the exception object
 * is gone. For each exception it holds the type names, message, stack trace, full ToString text,
 * Win32 native error code, the Data dictionary and a nested view for the inner exception.
 * FromException builds the chain recursively. ToXml saves it as a namespaced Exception element
 * inside the record an XmlWriterTraceListener writes, and FromXml finds that element again and
 * rebuilds a view. FromXml reads back the type, message, stack trace, exception string and inner
 * chain.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Diagnostics
{
    public sealed class ExceptionView
    {
        /// <summary>
        /// Every element written or looked up uses this namespace. FromXml(string) binds it to the
        /// prefix sq for its XPath query.
        /// </summary>
        private static readonly XNamespace Namespace = "http://vendor.example/sequence/2008/03/diagnostics/exception";
        private string name;
        private string fullName;
        private string assemblyQualifiedName;
        private string message;
        private string stackTrace;
        private string exceptionString;
        private ExceptionView innerException;
        /// <summary>
        /// Zero means no Win32 error code, and Save omits the element in that case.
        /// </summary>
        private int nativeErrorCode;
        private IDictionary data; 
        internal ExceptionView()
        {

        }

        public string Name
        {
            get { return name; }
        }

        public string FullName
        {
            get { return fullName; }
        }

        public string AssemblyQualifiedName
        {
            get { return assemblyQualifiedName; }
        }

        public string Message
        {
            get { return message; }
        }

        public string StackTrace
        {
            get { return stackTrace; }
        }

        public string ExceptionString
        {
            get { return exceptionString; }
        }

        public ExceptionView InnerException
        {
            get { return innerException; }
        }

        internal int NativeErrorCode
        {
            get { return nativeErrorCode; }
        }

        internal IDictionary Data
        {
            get { return data; }
        }

        internal string ToXml(string source)
        {
            StringBuilder sb = new StringBuilder();

            using (StringWriter writer = new StringWriter(sb))
            {
                // The navigator is passed as trace data, which XmlWriterTraceListener writes as
                // XML inside its trace event record. The event uses source as its source name,
                // severity Error and event id 0.
                XmlWriterTraceListener traceListener = new XmlWriterTraceListener(writer);

                traceListener.TraceData(new TraceEventCache(), source, TraceEventType.Error, 0, this.CreateNavigator());
            }

            return sb.ToString();
        }


        internal static ExceptionView FromXml(string xml)
        {
            // Null or empty text yields null. Text with no Exception element in the namespace also
            // yields null, through the element overload.
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }

            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                XElement root = XElement.Load(reader);

                XmlNamespaceManager manager = new XmlNamespaceManager(reader.NameTable);
                manager.AddNamespace("sq", Namespace.NamespaceName);

                // The descendant search takes the first Exception element at any depth, so the
                // trace-event wrapper produced by ToXml need not be stripped first. Nested
                // exceptions sit under InnerException and are read by recursion instead.
                return FromXml(root.XPathSelectElement("//sq:Exception", manager));
            }
        }

        internal static ExceptionView FromException(Exception ex)
        {
            if (ex == null)
            {
                return null;
            }

            ExceptionView view = new ExceptionView();
           
            Type exceptionType = ex.GetType();
            view.assemblyQualifiedName = exceptionType.AssemblyQualifiedName;
            view.fullName = exceptionType.FullName;
            view.name = exceptionType.Name;
            view.message = ex.Message;
            view.stackTrace = ex.StackTrace;
            view.exceptionString = ex.ToString();
            view.data = ex.Data;

            // Only Win32Exception and its subclasses supply a native error code; for any other
            // type it stays 0.
            Win32Exception win32Ex = ex as Win32Exception;

            if (win32Ex != null)
            {
                view.nativeErrorCode = win32Ex.NativeErrorCode;
            }

            // Recursion follows InnerException until it is null, which ends the chain with a null
            // view.
            view.innerException = FromException(ex.InnerException);

            return view;
        }


        private XPathNavigator CreateNavigator()
        {
            // The element is placed in a document before saving, so the navigator starts at a
            // document root whose only child is Exception.
            XDocument document = new XDocument();
            XElement element = new XElement(ExceptionView.Namespace + "Exception");
            document.Add(element);
            this.Save(element);
            
            return document.CreateNavigator();
        }

        /// <summary>
        /// Writes children in a fixed order: ExceptionType, Message, StackTrace and
        /// ExceptionString, then the optional NativeErrorCode, DataItems and InnerException.
        /// Message, ExceptionString and the data keys and values pass through SanitizeString; the
        /// stack trace and type name are written unchanged.
        /// </summary>
        private void Save(XContainer container)
        { 
            container.Add(new XElement(ExceptionView.Namespace + "ExceptionType", this.AssemblyQualifiedName));
            container.Add(new XElement(ExceptionView.Namespace + "Message", SanitizeString(this.Message)));
            container.Add(new XElement(ExceptionView.Namespace + "StackTrace", this.StackTrace));
            container.Add(new XElement(ExceptionView.Namespace + "ExceptionString", SanitizeString(this.ExceptionString)));

            if (this.nativeErrorCode != 0)
            {
                // Written in hex with invariant culture. A negative int prints its
                // two's-complement bits, for example -2147467259 becomes "80004005".
                container.Add(new XElement(ExceptionView.Namespace + "NativeErrorCode", 
                    this.nativeErrorCode.ToString("X", CultureInfo.InvariantCulture)));
            }

            if (this.data != null && data.Count > 0)
            {
                XElement containerElement = new XElement(ExceptionView.Namespace + "DataItems");

                foreach (object key in data.Keys)
                {
                    // Null keys are skipped. DataItems is still added even if every key was null,
                    // because the Count check ran earlier.
                    if (key != null)
                    {
                       
                        XElement dataElement = new XElement(ExceptionView.Namespace + "Data");

                        object keyValue;

                        // Keys and values are first converted to string with
                        // TypeUtil.TryConvertValue; when that fails, ToString is used.
                        if(!TypeUtil.TryConvertValue(key, typeof(string), out keyValue))
                        {
                            keyValue = key.ToString();
                        }

                        dataElement.Add(new XElement(ExceptionView.Namespace + "Key", SanitizeString((string)keyValue)));

                        object value = data[key];

                        if(value != null)
                        {
                            object valueString;

                            if (!TypeUtil.TryConvertValue(value, typeof(string), out valueString))
                            {
                                valueString = value.ToString();
                            }

                            dataElement.Add(new XElement(ExceptionView.Namespace + "Value", SanitizeString((string)valueString)));
                        }
                        else
                        {
                            // A null value is kept as an empty Value element, so the key still
                            // appears.
                            dataElement.Add(new XElement(ExceptionView.Namespace + "Value"));
                        }

                        containerElement.Add(dataElement);
                    }
                }

                container.Add(containerElement);
            }

            if (this.innerException != null)
            {
                // The inner view writes its own children directly into this InnerException
                // element, giving the same shape one level deeper, which FromXml(XElement) reads
                // back by recursion.
                XElement innerExceptionContainer = new XElement(ExceptionView.Namespace + "InnerException");
                container.Add(innerExceptionContainer);
                innerException.Save(innerExceptionContainer);
            }
        }

        private static ExceptionView FromXml(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            ExceptionView view = new ExceptionView();
                
            // Children are matched on local name alone, so their namespace is not checked, and
            // names not listed below are passed over.
            foreach (XElement child in element.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "ExceptionType":
                    {
                        string assemblyQualifiedName = child.Value;
                        view.assemblyQualifiedName = assemblyQualifiedName;

                        // Example: "System.IO.IOException, mscorlib" gives FullName
                        // "System.IO.IOException" and Name "IOException". A full name without a
                        // dot is used as the Name too.
                        string fullName = assemblyQualifiedName.Substring(0, assemblyQualifiedName.IndexOf(',')).Trim();
                        view.fullName = fullName;

                        // parse Name from Full name
                        if (fullName.IndexOf('.') != -1)
                        {
                            view.name = fullName.Substring(fullName.LastIndexOf(".") + 1);
                        }
                        else
                        {
                            view.name = fullName;
                        }

                        break;
                    }
                    case "Message":
                   {
                        view.message = child.Value;
                        break;
                    }

                    case "StackTrace":
                    {
                        view.stackTrace = child.Value;
                        break;
                    }
                    case "ExceptionString":
                    {
                        view.exceptionString = child.Value;
                        break;
                    }
                    case "InnerException":
                    {
                        view.innerException = FromXml(child);
                        break;
                    }
                }
            }

            return view;
        }


        
        /// <summary>
        /// this method replaces invalid XML chars with their Hex representation
        /// </summary>
        private static string SanitizeString(string input)
        {
            // Example: "a", then character 0x07, then "b" becomes "aU+0007b", since 7 is below
            // 0x20 and is not tab, line feed or carriage return.
            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < input.Length; i++)
            {
                int c = (int)input[i];

                if (IsValidXmlChar(c))
                {
                    builder.Append(input[i]);
                }
                else
                {
                    //U+001C
                    builder.AppendFormat(CultureInfo.InvariantCulture,"U+{0:X4}", (int)input[i]);
                }
            }

            return builder.ToString();
        }

        private static bool IsValidXmlChar(int ch)
        {
            // These ranges are the characters XML 1.0 permits: tab, LF, CR and the listed Unicode
            // ranges.
            if((ch == 0x9) || (ch == 0xA) || (ch == 0xD) || ((ch >= 0x20) && (ch <= 0xD7FF)) || ((ch >= 0xE000) && (ch <= 0xFFFD)) || 
                ((ch >= 0x10000) && (ch <= 0x10FFFF)))
            {
                return true;
            }

            return false;
        }

    }
    
}
