/*
 * Turns a method call into XML and back, on both sides of the call. A request element named after
 * the method carries the inputs. A response element carries the return value and the outputs. The
 * constructor splits the parameter list once, and that split fixes the order of the child
 * elements, so writer and reader must use the same method. Every value goes through an
 * XmlSerializer for its type with the parameter name as root element.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// Writes and reads a method call as XML: a request element named after the method holding
	/// one element per input parameter, and a response element holding the return value and the
	/// out parameters, each value written with the XmlSerializer of its type.
	/// </summary>
	internal sealed class XmlDynamicMethodFormatter : IDynamicMethodRequestFormatter, IDynamicMethodResponseFormatter
	{
		private readonly MethodInfo method;
		private readonly ParameterInfo[] inParameters;
		private readonly ParameterInfo[] outParameters;

		public XmlDynamicMethodFormatter(MethodInfo method, Type serviceType)
		{
			this.method = method;
			// Ref parameters count as inputs and also as outputs, so a ref value travels both
			// ways; out parameters travel only in the response.
			inParameters = method.GetParameters().Where(p => !p.IsOut).ToArray();
			// e.g. for M(int a, ref int b, out int c) the inputs are a and b, and the outputs are
			// b and c.
			outParameters = method.GetParameters().Where(p => p.IsOut || p.ParameterType.IsByRef).ToArray();
		}

		void IDynamicMethodRequestFormatter.Serialize(XmlWriter writer, object instance, object[] inputs)
		{
			writer.WriteStartElement(method.Name);
			for (int i = 0; i < inParameters.Length; i++)
				WriteValue(writer, inParameters[i].Name, ValueType(inParameters[i]), inputs[i]);
			writer.WriteEndElement();
		}

		void IDynamicMethodRequestFormatter.Deserialize(XmlReader reader, object instance, out object[] inputs)
		{
			// Values are read back strictly in written order; a missing or reordered element makes
			// the serializer reject the root name rather than being matched by name.
			inputs = new object[inParameters.Length];
			reader.ReadStartElement(method.Name);
			for (int i = 0; i < inParameters.Length; i++)
				inputs[i] = ReadValue(reader, inParameters[i].Name, ValueType(inParameters[i]));
			reader.ReadEndElement();
		}

		void IDynamicMethodResponseFormatter.Serialize(XmlWriter writer, object instance, object result, object[] outputs)
		{
			writer.WriteStartElement(method.Name + "Response");
			// A void method writes no ReturnValue element, and the matching Deserialize then
			// returns null.
			if (method.ReturnType != typeof(void))
				WriteValue(writer, "ReturnValue", method.ReturnType, result);
			for (int i = 0; i < outParameters.Length; i++)
				WriteValue(writer, outParameters[i].Name, ValueType(outParameters[i]), outputs[i]);
			writer.WriteEndElement();
		}

		object IDynamicMethodResponseFormatter.Deserialize(XmlReader reader, object instance, out object[] outputs)
		{
			object result = null;
			outputs = new object[outParameters.Length];
			reader.ReadStartElement(method.Name + "Response");
			if (method.ReturnType != typeof(void))
				result = ReadValue(reader, "ReturnValue", method.ReturnType);
			for (int i = 0; i < outParameters.Length; i++)
				outputs[i] = ReadValue(reader, outParameters[i].Name, ValueType(outParameters[i]));
			reader.ReadEndElement();
			return result;
		}

		private static Type ValueType(ParameterInfo parameter)
		{
			// Strips the by-ref marker of a ref or out parameter, e.g. Int32& gives Int32, since
			// XmlSerializer needs the plain type.
			return parameter.ParameterType.IsByRef ? parameter.ParameterType.GetElementType() : parameter.ParameterType;
		}

		private static void WriteValue(XmlWriter writer, string name, Type type, object value)
		{
			// A new serializer is built for each value, with its root element renamed to the given
			// name.
			new XmlSerializer(type, new XmlRootAttribute(name)).Serialize(writer, value);
		}

		private static object ReadValue(XmlReader reader, string name, Type type)
		{
			// Skips whitespace, comments and other non-content nodes, so the serializer starts on
			// the value's own element.
			reader.MoveToContent();
			return new XmlSerializer(type, new XmlRootAttribute(name)).Deserialize(reader);
		}
	}
}
