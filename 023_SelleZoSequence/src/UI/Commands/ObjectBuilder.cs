using System;
using System.Collections.Generic;
using System.Xml;

namespace SelleZo.Sequence.UI.Commands
{
	/// <summary>
	/// What a command is built in: the host's state (its explorer, its services...).
	/// </summary>
	public class CommandContext
	{
		public CommandContext(object state)
		{
			State = state;
		}

		public object State { get; }
	}

	/// <summary>
	/// Builds the objects of a command document element: an object of the type the element's
	/// name maps to, made by the adapter the type names in its ObjectBuilderAdapter attribute
	/// (plain construction without one).
	/// </summary>
	public partial class ObjectBuilder
	{
		public ObjectBuilder(Type objectType)
		{
			ObjectType = objectType;
		}

		public Type ObjectType { get; }

		/// <summary>
		/// The built object; null when the adapter declines to build one.
		/// </summary>
		public object Build(ObjectBuilderAdapter adapter, CommandContext context)
		{
			return (adapter ?? new ObjectBuilderAdapter()).Build(this, context);
		}

		/// <summary>
		/// The adapter the object type asks for, or null.
		/// </summary>
		public ObjectBuilderAdapter CreateAdapter()
		{
			var attribute = (ObjectBuilderAdapterAttribute)Attribute.GetCustomAttribute(ObjectType, typeof(ObjectBuilderAdapterAttribute));
			return attribute == null ? null : (ObjectBuilderAdapter)Activator.CreateInstance(attribute.AdapterType, true);
		}
	}

	/// <summary>
	/// Takes part in building an object: its settings come from the document, and CreateObject
	/// makes the object (the builder's type, constructed plainly, unless overridden).
	/// </summary>
	public class ObjectBuilderAdapter
	{
		internal object Build(ObjectBuilder builder, CommandContext context)
		{
			return CreateObject(builder, context);
		}

		protected virtual object CreateObject(ObjectBuilder builder, CommandContext context)
		{
			return Activator.CreateInstance(builder.ObjectType, true);
		}
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class ObjectBuilderAdapterAttribute : Attribute
	{
		public ObjectBuilderAdapterAttribute(Type adapterType)
		{
			AdapterType = adapterType;
		}

		public Type AdapterType { get; }
	}

	/// <summary>
	/// The types command document elements stand for, by qualified element name.
	/// </summary>
	public class MappingTable
	{
		private readonly Dictionary<XmlQualifiedName, Type> mappings = new Dictionary<XmlQualifiedName, Type>();

		public void RegisterMapping(XmlQualifiedName name, Type type)
		{
			mappings[name] = type;
		}

		/// <summary>
		/// The type the element name maps to; null when it maps to none.
		/// </summary>
		public Type GetMappedType(XmlQualifiedName name)
		{
			Type type;
			return mappings.TryGetValue(name, out type) ? type : null;
		}
	}

	/// <summary>
	/// The services and element mappings all command documents of a host share.
	/// </summary>
	public class CommandManagerCommonServices : IServiceProvider
	{
		private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
		private readonly MappingTable mappingTable = new MappingTable();

		public MappingTable MappingTable
		{
			get { return mappingTable; }
		}

		protected void AddService(Type serviceType, object service)
		{
			services[serviceType] = service;
		}

		public virtual object GetService(Type serviceType)
		{
			object service;
			return services.TryGetValue(serviceType, out service) ? service : null;
		}
	}
}
