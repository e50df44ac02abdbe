using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace SelleZo.Sequence.UI.Commands
{
	/// <summary>
	/// A context menu: its items in order, like a tool bar's.
	/// </summary>
	public class ContextMenu
	{
		private readonly List<ToolBarItem> items = new List<ToolBarItem>();

		public string Id { get; set; }

		public IList<ToolBarItem> Items
		{
			get { return items; }
		}
	}

	/// <summary>
	/// An expression of a command document, compiled once and run in each context a command is
	/// built in.
	/// </summary>
	public interface ICompiledExpression
	{
		object Invoke(CommandContext context);
	}

	/// <summary>
	/// Compiles the expressions ("{...}" attribute values) of command documents; a host adds one to
	/// its common services.
	/// </summary>
	public interface IExpressionCompiler
	{
		ICompiledExpression Compile(string expression, Type resultType, CommandDocumentParseContext context);
	}

	/// <summary>
	/// What an expression is compiled in: the document and the element it stands in.
	/// </summary>
	public class CommandDocumentParseContext
	{
		public CommandDocumentParseContext(CommandDocument document, XElement element)
		{
			Document = document;
			Element = element;
		}

		public CommandDocument Document { get; }

		public XElement Element { get; }
	}

	/// <summary>
	/// A command document: an XML document whose root names the command set (attribute "name")
	/// and whose elements are the tool bars, menus and commands of that set.
	/// </summary>
	public abstract class CommandDocument
	{
		public abstract XDocument Load();
	}

	public class FileBasedCommandDocument : CommandDocument
	{
		private readonly string path;

		public FileBasedCommandDocument(string path)
		{
			this.path = path;
		}

		public string Path
		{
			get { return path; }
		}

		public override XDocument Load()
		{
			using (var reader = SelleZo.Sequence.Utility.XmlReaderUtil.CreateSafeXmlReader(path))
			{
				return XDocument.Load(reader);
			}
		}
	}

	public class ObjectBuilderTableChangedEventArgs : EventArgs
	{
		public ObjectBuilderTableChangedEventArgs(ObjectBuilder item)
		{
			Item = item;
		}

		public ObjectBuilder Item { get; }
	}

	/// <summary>
	/// The builders of a command manager's top elements, in document order.
	/// </summary>
	public class ObjectBuilderTable : IEnumerable<ObjectBuilder>
	{
		private readonly List<ObjectBuilder> builders = new List<ObjectBuilder>();

		public event EventHandler<ObjectBuilderTableChangedEventArgs> Added;

		public void Add(ObjectBuilder builder)
		{
			builders.Add(builder);
			var handler = Added;
			if (handler != null)
				handler(this, new ObjectBuilderTableChangedEventArgs(builder));
		}

		public int Count
		{
			get { return builders.Count; }
		}

		public IEnumerator<ObjectBuilder> GetEnumerator()
		{
			return builders.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// The command documents of a host, and one command manager a command set, made on first use.
	/// </summary>
	public abstract class CommandManagerProvider
	{
		public const string CommandsNamespace = "http://schemas.sellezo.com/sequence/2013/01/ui/commands";

		private readonly CommandManagerCommonServices commonServices;
		private readonly List<CommandDocument> documents = new List<CommandDocument>();
		private readonly Dictionary<string, CommandManager> managers = new Dictionary<string, CommandManager>(StringComparer.OrdinalIgnoreCase);

		protected CommandManagerProvider(CommandManagerCommonServices commonServices)
		{
			this.commonServices = commonServices;
			var mappings = commonServices.MappingTable;
			foreach (var type in new[] { typeof(ToolBar), typeof(ToolBarItem), typeof(ContextMenu), typeof(Menu), typeof(InvokeCommand), typeof(OpenDialogCommand), typeof(OpenWindowCommand), typeof(JavaScriptCommand), typeof(CommandParameter), typeof(CommandResult) })
			{
				if (mappings.GetMappedType(new XmlQualifiedName(type.Name, CommandsNamespace)) == null)
					mappings.RegisterMapping(new XmlQualifiedName(type.Name, CommandsNamespace), type);
			}
		}

		public CommandManagerCommonServices CommonServices
		{
			get { return commonServices; }
		}

		public void RegisterCommandDocument(CommandDocument document)
		{
			lock (managers)
			{
				documents.Add(document);
				managers.Clear();
			}
		}

		/// <summary>
		/// The manager of the command set the documents name so; with no name, of all documents.
		/// </summary>
		public CommandManager GetCommandManager(string name)
		{
			lock (managers)
			{
				CommandManager manager;
				if (!managers.TryGetValue(name ?? string.Empty, out manager))
				{
					manager = CreateCommandManager();
					foreach (var document in documents)
					{
						var xml = document.Load();
						var setName = (string)xml.Root.Attribute("name");
						if (string.IsNullOrEmpty(name) || string.Equals(setName, name, StringComparison.OrdinalIgnoreCase))
							manager.LoadDocument(document, xml);
					}
					managers[name ?? string.Empty] = manager;
				}
				return manager;
			}
		}

		protected abstract CommandManager CreateCommandManager();
	}

	/// <summary>
	/// The tool bars, menus and commands of one command set: a builder a top element, each building
	/// its object anew in the context it is asked in.
	/// </summary>
	public class CommandManager
	{
		private readonly CommandManagerProvider provider;
		private readonly ObjectBuilderTable controlTable = new ObjectBuilderTable();

		protected CommandManager(CommandManagerProvider commandManagerProvider)
		{
			provider = commandManagerProvider;
		}

		public CommandManagerProvider CommandManagerProvider
		{
			get { return provider; }
		}

		public ObjectBuilderTable ControlTable
		{
			get { return controlTable; }
		}

		internal void LoadDocument(CommandDocument document, XDocument xml)
		{
			foreach (var element in xml.Root.Elements())
			{
				var builder = CreateBuilder(document, element);
				if (builder != null)
					controlTable.Add(builder);
			}
		}

		private ObjectBuilder CreateBuilder(CommandDocument document, XElement element)
		{
			var type = provider.CommonServices.MappingTable.GetMappedType(new XmlQualifiedName(element.Name.LocalName, element.Name.NamespaceName));
			return type == null ? null : new ObjectBuilder(type, element, document);
		}

		/// <summary>
		/// The control with the given Id, built in the given state; null when none has it.
		/// </summary>
		protected object GetControl(string id, object state)
		{
			foreach (var builder in controlTable)
			{
				var control = BuildObject(builder, state);
				if (control != null)
				{
					var idProperty = control.GetType().GetProperty("Id");
					if (idProperty != null && Equals(idProperty.GetValue(control, null), id))
						return control;
				}
			}
			return null;
		}

		/// <summary>
		/// Builds the builder's object in the given state: the element's attributes set the
		/// adapter's or the object's properties ("{...}" values are expressions run in the state),
		/// and its child elements fill the object's lists.
		/// </summary>
		protected object BuildObject(ObjectBuilder builder, object state)
		{
			var context = new CommandContext(state);
			var adapter = builder.CreateAdapter();
			var element = builder.Element;

			if (adapter != null && element != null)
				ApplyAttributes(adapter, element, builder.Document, context);

			var result = builder.Build(adapter, context);
			if (result == null || element == null)
				return result;

			ApplyAttributes(result, element, builder.Document, context);

			foreach (var child in element.Elements())
			{
				var property = result.GetType().GetProperty(child.Name.LocalName);
				if (property != null)
				{
					var list = property.GetValue(result, null) as IList;
					foreach (var item in child.Elements())
					{
						var itemBuilder = CreateBuilder(builder.Document, item);
						var value = itemBuilder == null ? null : BuildObject(itemBuilder, state);
						if (value == null)
							continue;
						if (list != null)
							list.Add(value);
						else if (property.CanWrite)
							property.SetValue(result, value, null);
					}
				}
				else
				{
					var itemBuilder = CreateBuilder(builder.Document, child);
					var items = result.GetType().GetProperty("Items");
					var list = items == null ? null : items.GetValue(result, null) as IList;
					var value = itemBuilder == null || list == null ? null : BuildObject(itemBuilder, state);
					if (value != null)
						list.Add(value);
				}
			}

			return result;
		}

		private void ApplyAttributes(object target, XElement element, CommandDocument document, CommandContext context)
		{
			foreach (var attribute in element.Attributes())
			{
				if (attribute.IsNamespaceDeclaration)
					continue;

				var property = target.GetType().GetProperty(attribute.Name.LocalName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (property == null || !property.CanWrite)
					continue;

				object value;
				var text = attribute.Value;
				if (text.Length > 1 && text[0] == '{' && text[text.Length - 1] == '}')
				{
					var compiler = (IExpressionCompiler)provider.CommonServices.GetService(typeof(IExpressionCompiler));
					if (compiler == null)
						throw new InvalidOperationException("No expression compiler for the expression " + text);
					value = compiler.Compile(text.Substring(1, text.Length - 2), property.PropertyType, new CommandDocumentParseContext(document, element)).Invoke(context);
				}
				else
				{
					value = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(text);
				}

				if (value is string && property.Name == "Url")
				{
					var resolver = (IUrlResolver)provider.CommonServices.GetService(typeof(IUrlResolver));
					if (resolver != null)
						value = resolver.ResolveUrl((string)value);
				}

				property.SetValue(target, value, null);
			}
		}
	}

	public partial class ObjectBuilder
	{
		public ObjectBuilder(Type objectType, XElement element, CommandDocument document)
			: this(objectType)
		{
			Element = element;
			Document = document;
		}

		/// <summary>
		/// The document element the object is built from; null for a builder made in code.
		/// </summary>
		public XElement Element { get; }

		public CommandDocument Document { get; }
	}
}
