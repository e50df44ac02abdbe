/*
 * Describes, as a tree of binding nodes, how to build values of reflected types, and reads and
 * writes that description as XML. It also compiles the tree into LINQ expression trees. A tree is
 * started through the public CreateType, which stores the reflector on the root node. Child nodes
 * reach that reflector by walking up to Root. The protected factory methods choose which concrete
 * node class a reflected type or member gets. ListTypeBinding keeps its settings and its item
 * nodes in step through RefreshTypeBindings. Its ToExpression then picks one of several ways to
 * construct the list from those settings. LoadXml and ToXml wrap the abstract Load and Save in a
 * DynamicBindings root element.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Linq;
using System.ComponentModel;
using LinqExpression = System.Linq.Expressions.Expression;
using SelleZo.Sequence.Dynamic.Data;
using System.Reflection;
using SelleZo.Sequence.Dynamic.WebClient;
using System.Xml.Schema;
using SelleZo.Sequence.Utility;
using System.Collections;
using System.Collections.Generic;
using System.Data;

#pragma warning disable 1591

namespace SelleZo.Sequence.Dynamic
{
	public abstract class Binding
	{
		/// <summary>
		/// Every element name read or written by the bindings is qualified with this namespace,
		/// while attributes such as DataSource or Length stay unqualified.
		/// </summary>
		public static readonly XNamespace Namespace = "http://galvirix.com/sequence/2008/03/dynamic";

		private readonly Binding parent;
		/// <summary>
		/// Holds the node itself for a tree top and null for every other node, so Root has to
		/// resolve non-root nodes through their parent chain.
		/// </summary>
		private readonly Binding root;
		/// <summary>
		/// Only the copy on the root node is read, because Reflector always goes through Root.
		/// </summary>
		private IDynamicProxyReflector reflector;
		
		protected Binding()
			: this(null) 
		{
		}

		protected Binding(Binding parent)
		{
			this.parent = parent;
			if (parent == null)
				this.root = this;
		}

		[Browsable(false)]
		public Binding Parent
		{
			get { return this.parent; }
		}

		[Browsable(false)]
		public Binding Root
		{
			// For a chain top → list → item, item.Root calls list.Root, which calls top.Root;
			// top's root field is itself, so that is the result.
			get { return (this.root == null ? parent.Root : this.root); }
		}

		[Browsable(false)]
		public IDynamicProxyReflector Reflector
		{
			get { return Root.reflector; }
		}

		/// <summary>
		/// XmlResolver is null, so no external resource is fetched while reading. Whitespace nodes
		/// are dropped and character checking is off. If the top element is not DynamicBindings in
		/// the binding namespace, nothing is loaded and the node keeps its current state.
		/// </summary>
		public void LoadXml(string xml)
		{
			using (var input = new StringReader(xml))
			{
				var settings = new XmlReaderSettings
				{
					CheckCharacters = false,
					XmlResolver = null,
					IgnoreWhitespace = true
				};
				
				using (var reader = XmlReader.Create(input, settings))
				{
					var document = XDocument.Load(reader);
					var root = document.Element(Namespace + "DynamicBindings");

					if (root != null)
						this.Load(root);
				}
			}
		}

		/// <summary>
		/// Save appends this node's content under the new root element, and the text is returned
		/// without indentation.
		/// </summary>
		public string ToXml()
		{
			var document = new XDocument();
			var root = new XElement(Namespace + "DynamicBindings");
			document.Add(root);
			this.Save(root);

			return document.ToString(SaveOptions.DisableFormatting);
		}

		public override string ToString()
		{
			return ToXml();
		}

		internal void SetReflector(IDynamicProxyReflector reflector)
		{
			this.reflector = reflector;
		}

		internal abstract void Accept(BindingVisitor visitor);
		
		/// <summary>
		/// Load reads this node's state from the given container, and Save appends it to a
		/// container the caller supplies.
		/// </summary>
		protected internal abstract void Load(XContainer xContainer);
		protected internal abstract void Save(XContainer xContainer);

		protected internal abstract LinqExpression ToExpression(BindingContext ctx);

		public static TypeBinding CreateType(Type type, IDynamicProxyReflector reflector)
		{
			return CreateType(type, reflector, null);
		}

		/// <summary>
		/// The node is created with a null parent, so it becomes a root whose own reflector is the
		/// one Reflector returns. The reflector is set before LoadXml so that anything reached
		/// during loading that reads Reflector finds it. Null or empty xml leaves the node in its
		/// freshly created state.
		/// </summary>
		public static TypeBinding CreateType(Type type, IDynamicProxyReflector reflector, string xml)
		{
			var binding = CreateType(type, (Binding) null);
			binding.SetReflector(reflector);
			
			if (!string.IsNullOrEmpty(xml))
				binding.LoadXml(xml);
			
			return binding;
		}

		protected static ParameterBinding CreateParameter(ParameterInfo parameter, MethodBinding parent)
		{
			return new ParameterBinding(parameter, parent);
		}

		protected static ParameterBinding CreateParameter(ParameterInfo parameter, MethodBinding parent, bool isReturn)
		{
			return new ParameterBinding(parameter, parent, isReturn);
		}

		/// <summary>
		/// Methods whose declaring type TypeUtil reports as a web client or web service get a
		/// WebMethodBinding; all other methods get a plain MethodBinding.
		/// </summary>
		protected static MethodBinding CreateMethod(MethodInfo method, ParameterDirection direction, TypeTypeBinding parent) 
		{
			var type = method.DeclaringType;
			if (!(TypeUtil.IsWebClient(type) || TypeUtil.IsWebService(type)))
				return new MethodBinding(method, direction, parent);
			else
				return new WebMethodBinding(method, direction, parent);
		}

		protected static MemberBinding CreateMember(MemberInfo member, Binding parent)
		{
			return new MemberBinding(member, parent);
		}

		protected static CustomMemberBinding CreateCustomMember(string name, Type type, Binding parent)
		{
			return new CustomMemberBinding(name, type, parent);
		}

		protected static TypeBinding CreateType(MethodInfo method, Binding parent)
		{
			return Binding.CreateType(method.DeclaringType, parent);
		}

		/// <summary>
		/// The checks run in order: primitive types first, then anything assignable to XmlNode
		/// (also a primitive binding), then enumerables. The enumerable case applies only below a
		/// parent. For example, a List&lt;int&gt; passed with a null parent becomes a
		/// TypeTypeBinding, while the same type under a parent becomes a ListTypeBinding.
		/// </summary>
		protected static TypeBinding CreateType(Type type, Binding parent)
		{
			if (TypeUtil.IsPrimitiveType(type))
				return new PrimitiveTypeBinding(type, parent);

			if (typeof(XmlNode).IsAssignableFrom(type))
                return new PrimitiveTypeBinding(type, parent);

			if (TypeUtil.IsEnumerable(type) && parent != null)
				return new ListTypeBinding(type, parent);
			
			else
				return new TypeTypeBinding(type, parent);
		}

		protected static ListItemBinding CreateListItem(Type type, ListTypeBinding parent, int index)
		{
			return new ListItemBinding(type, parent, index);
		}

		/// <summary>
		/// The type, or one of its ancestors, must carry TypeBuilderBindingAttribute. Its TypeName
		/// is resolved through the parent's reflector, and the resolved type is instantiated with
		/// the parent as the only constructor argument.
		/// </summary>
		protected static TypeBuilderBinding CreateTypeBuilder(Type type, Binding parent)
		{
			var attribute = AttributeUtil.GetAttribute<TypeBuilderBindingAttribute>(type, true);
			return (TypeBuilderBinding) Activator.CreateInstance(parent.Reflector.GetType(attribute.TypeName), parent);
		}
	}

	public sealed class ListItemBinding : NamedTypeBinding
	{
		private int index;

		internal ListItemBinding(Type type, ListTypeBinding parent, int index)
			: base(parent, type)
		{
			this.index = index;
		}

		/// <summary>
		/// Under auto-population there is a single template item, so it takes the bare type name.
		/// Otherwise the position is appended, for example an Int32 item at index 2 is named
		/// "Int32_2". The invariant culture keeps the digits the same on every machine.
		/// </summary>
		public override string Name
		{
			get
			{
				// The constructor only accepts a ListTypeBinding parent, so this cast holds.
				var parent = (ListTypeBinding) this.Parent;

				if (parent.AutoPopulate)
					return Type.Name;

				return Type.Name + "_" + index.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		internal override void Accept(BindingVisitor visitor)
		{
			visitor.VisitListItem(this);
		}
	}

	public sealed class ListTypeBinding : TypeBinding
	{
		/// <summary>
		/// Marks the list as explicitly present even when no other setting is filled in; IsNull
		/// reads this flag together with the other settings.
		/// </summary>
		private bool hasValue;
		private Type elementType;
		private string dataSource;
		private bool autoPopulate;
		private int length;
		private string value;
		/// <summary>
		/// One node per list element. RefreshTypeBindings adds and removes entries after each
		/// settings change, while LoadBindings fills the list straight from XML.
		/// </summary>
		private List<ListItemBinding> bindings;

		internal ListTypeBinding(Type type, Binding parent)
			: base(type, parent)
		{
			elementType = TypeUtil.GetEnumerableElementType(type);
			bindings = new List<ListItemBinding>();
		}

		public string DataSource
		{
			get { return dataSource; }
			// An empty string clears the data source and leaves Value alone. Any other value,
			// including null, replaces the data source and clears Value.
			set
			{
				if (value != null && value.Length == 0)
					dataSource = null;
				else
				{
					dataSource = value;
					this.value = null;
				}
				this.RefreshTypeBindings();
			}
		}

		public bool AutoPopulate
		{
			get { return autoPopulate; }
			set
			{
				autoPopulate = value;
				this.RefreshTypeBindings();
			}
		}

		public int Length
		{
			get { return length; }
			// Setting 0 also sets hasValue, so an explicit zero length reads as an empty list
			// rather than a null one.
			set
			{
				length = value;
				
				if (length == 0)
				{
					this.hasValue = true;
				}
				
				RefreshTypeBindings();
			}
		}

		public override string Value
		{
			get { return value; }
			// Empty text is stored as null. When the text is non-empty, the refresh that follows
			// clears length, auto-population, data source and items, so an expression value
			// overrides every other setting.
			set
			{
				if (value != null && value.Length == 0)
					this.value = null;
				else
				{
					this.value = value;
				}

				RefreshTypeBindings();
			}
		}

		public override bool IsNull
		{
			get { return !hasValue && !autoPopulate && string.IsNullOrEmpty(dataSource) && string.IsNullOrEmpty(value) && Length == 0; }
			// Setting true clears every setting and the items. Setting false only sets hasValue
			// and keeps the current settings.
			set
			{
				if (value)
				{
					autoPopulate = false;
					dataSource = null;
					this.value = null;
					length = 0;
					bindings.Clear();
					hasValue = false;
				}

				hasValue = !value;
			}
		}
		
		public ListItemBinding[] Bindings
		{
			// Returns a copy, so callers cannot add or remove items behind RefreshTypeBindings.
			get { return bindings.ToArray(); }
		}

		/// <summary>
		/// The container must hold a TypeBinding element in the binding namespace. When HasValue,
		/// Length or AutoPopulate are absent, their fields keep their earlier values, but
		/// DataSource and Value become null. The fields are set directly, without
		/// RefreshTypeBindings, so the items come from the XML exactly as written.
		/// </summary>
		protected internal override void Load(XContainer xContainer)
		{
			if (xContainer == null)
				return;

			var element = xContainer.Element(Namespace + "TypeBinding");
			
			var hasValue = element.Attribute("HasValue");
			if (hasValue != null)
				this.hasValue = (bool) hasValue;

			this.dataSource = (string) element.Attribute("DataSource");
			this.value = (string) element.Attribute("Value");

			var length = element.Attribute("Length");
			if (length != null)
				this.length = (int) length;

			var autoPopulate = element.Attribute("AutoPopulate");
			if (autoPopulate != null)
				this.autoPopulate = (bool) autoPopulate;

			this.LoadBindings(element);
		}

		protected internal override void Save(XContainer xContainer)
		{
			// The element is always appended, so a null list saves as an empty TypeBinding
			// element; only non-empty and non-zero settings are written.
			var element = new XElement(Namespace + "TypeBinding");
			
			xContainer.Add(element);
			if (!IsNull)
			{
				if (!string.IsNullOrEmpty(dataSource))
					element.Add(new XAttribute("DataSource", dataSource));

				if (!string.IsNullOrEmpty(value))
					element.Add(new XAttribute("Value", value));

				if (length > 0)
					element.Add(new XAttribute("Length", length));

				if (autoPopulate)
					element.Add(new XAttribute("AutoPopulate", autoPopulate));

				if (hasValue)
					element.Add(new XAttribute("HasValue", true));

				this.SaveBindings(element);
			}
		}

		/// <summary>
		/// The checks run in order of precedence: null gives a null constant, and a Value
		/// expression is parsed and used. No items, or auto-population without a data source, gives
		/// an empty instance. Auto-population builds the list at runtime from the data source, a
		/// data source with fixed items binds each item to a row, and otherwise the items form a
		/// static list.
		/// </summary>
		protected internal override LinqExpression ToExpression(BindingContext ctx)
		{
			if (this.IsNull)
				return LinqExpression.Constant(null);

			if (!string.IsNullOrEmpty(value))
			{
				var text = ctx.ParseExpression(value);
				
				// Converts when the parsed expression's static type differs from the declared list
				// type, for example when a concrete list is parsed for an interface-typed member.
				if (Type != text.Type)
					text = LinqExpression.Convert(text, Type);
				
				return text;
			}

			if (bindings.Count == 0 || (autoPopulate && string.IsNullOrEmpty(dataSource)))
			{
				// For a non-array type, Expression.New needs a parameterless constructor on that
				// type.
				if (!Type.IsArray)
					return LinqExpression.New(Type);
				else
					return LinqExpression.NewArrayInit(Type.GetElementType());
			}

			//Auto Populate
			if (autoPopulate)
			{
				// Enumerable data is wrapped in a MethodDataReader over its own element type. A
				// single object is wrapped in a one-element array, so both shapes are read the
				// same way.
				var dataExpression = ctx.ParseExpression(dataSource);
				LinqExpression dataReaderExpression = null;
				
				//Enumerable
				if (typeof(IEnumerable).IsAssignableFrom(dataExpression.Type))
					dataReaderExpression = LinqExpression.New
					(
						typeof(MethodDataReader<,>).MakeGenericType
						(
							dataExpression.Type, TypeUtil.GetEnumerableElementType(dataExpression.Type)
						).GetConstructors()[0],
						dataExpression, dataExpression
					);

				//Single
				else
					dataReaderExpression = LinqExpression.New
					(
						typeof(MethodDataReader<,>).MakeGenericType
						(
							dataExpression.Type, dataExpression.Type
						).GetConstructors()[0],
						dataExpression, LinqExpression.NewArrayInit(dataExpression.Type, dataExpression)
					);

				// The data source stays pushed while the item expressions are built and is popped
				// only after the final expression exists, so item expressions are built against
				// this source.
				ctx.PushDataSource(dataExpression, dataReaderExpression.Type);

				// Only the first item is used, as the template for every row; under
				// auto-population RefreshTypeBindings keeps exactly one item.
				var valueBinding = bindings[0];
				var valueExpression = valueBinding.TypeBinding.IsNull
					? LinqExpression.Constant(TypeUtil.GetDefaultValue(valueBinding.Type), valueBinding.Type)
					: valueBinding.ToExpression(ctx);

				var listBinderType = typeof(ListBinder<>).MakeGenericType(elementType);
				// Arrays are filled through a List<T> and converted with Enumerable.ToArray
				// afterwards, since Add is looked up on the list type.
				var listType = Type.IsArray ? typeof(List<>).MakeGenericType(elementType) : Type;
				var addMethod = listType.GetMethod("Add");

				// ListBinder.Complete receives the runtime parameter, a new list, its Add method,
				// the reader, and a count limit. It also receives a lambda of (RuntimeExpression,
				// object item, int index) returning an element. Length 5 passes 5 as the limit;
				// Length 0 passes int.MaxValue.
				var populateExpression = LinqExpression.Call
				(
					LinqExpression.New(listBinderType.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).First()),
					listBinderType.GetMethod("Complete"),
					ctx.RuntimeExprParameter,
					LinqExpression.New(listType),
					LinqExpression.Constant(addMethod),
					dataReaderExpression,
					LinqExpression.Constant(length == 0 ? int.MaxValue : length),
					LinqExpression.Lambda
					(
						typeof(Func<,,,>).MakeGenericType(typeof(Expressions.RuntimeExpression), typeof(object), typeof(int), elementType),
						valueExpression,
						ctx.RuntimeExprParameter,
						LinqExpression.Parameter(typeof(object), "item"),
						LinqExpression.Parameter(typeof(int), "index")				
					)
				);

				LinqExpression populateAssignmentExpression = null;

				if (Type.IsArray)
					populateAssignmentExpression = LinqExpression.Call
					(
						typeof(Enumerable), "ToArray", new[] { elementType }, populateExpression
					);
				
				else
					populateAssignmentExpression = LinqExpression.Convert(populateExpression, listType);

				ctx.PopDataSource();
				return populateAssignmentExpression;
			}

			//Data source
			if (!string.IsNullOrEmpty(dataSource))
			{
				// Each item is bound to the reader by its position. Item 0 gets index 0 and item 1
				// gets index 1, and a null item still uses up its index.
				var dataExpression = ctx.ParseExpression(dataSource);
				LinqExpression dataReaderExpression = null;
				
				//Enumerable
				if (typeof(IEnumerable).IsAssignableFrom(dataExpression.Type))
					dataReaderExpression = LinqExpression.New
					(
						typeof(MethodDataReader<,>).MakeGenericType
						(
							dataExpression.Type, TypeUtil.GetEnumerableElementType(dataExpression.Type)
						).GetConstructors()[0],
						dataExpression, dataExpression
					);

				//Single
				else
					dataReaderExpression = LinqExpression.New
					(
						typeof(MethodDataReader<,>).MakeGenericType
						(
							dataExpression.Type, dataExpression.Type
						).GetConstructors()[0],
						dataExpression, LinqExpression.NewArrayInit(dataExpression.Type, dataExpression)
					);

				ctx.PushDataSource(dataExpression, dataReaderExpression.Type);

				var listType = Type.IsArray ? typeof(List<>).MakeGenericType(elementType) : Type;
				var addMethod = listType.GetMethod("Add");
				var initializers = new List<ElementInit>();
				int index = 0;

				foreach (var valueBinding in bindings)
				{
					LinqExpression valueExpression = null;

					if (valueBinding.TypeBinding.IsNull)
						valueExpression = LinqExpression.Constant(TypeUtil.GetDefaultValue(valueBinding.TypeBinding.Type), valueBinding.TypeBinding.Type);
					else
					{
						// A MemberBinder is built from the runtime parameter, the reader and the
						// index. Its Instance is set to the item's own expression, and Complete
						// produces the element that is passed to Add.
						var memberBinderType = typeof(MemberBinder<>).MakeGenericType(elementType);
						valueExpression = LinqExpression.Call
						(
							LinqExpression.MemberInit
							(
								LinqExpression.New(memberBinderType.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).First(),
									ctx.RuntimeExprParameter,
									dataReaderExpression,
									LinqExpression.Constant(index)
								),
								LinqExpression.Bind(memberBinderType.GetProperty("Instance"), valueBinding.TypeBinding.ToExpression(ctx))
							),
							memberBinderType.GetMethod("Complete")
						);
					}

					initializers.Add(LinqExpression.ElementInit(addMethod, valueExpression));
					index++;
				}

				// The list initializer calls Add once per item, in item order.
				var initExpression = LinqExpression.ListInit(LinqExpression.New(listType), initializers.ToArray());

				LinqExpression assignmentExpression = Type.IsArray
					? LinqExpression.Call(typeof(Enumerable), "ToArray", new[] { elementType }, initExpression)
					: (LinqExpression) initExpression;

				ctx.PopDataSource();
				return assignmentExpression;
			}

			//Static list
			else
			{
				// Recomputes the element type from Type, hiding the field of the same name inside
				// this branch.
				var elementType = TypeUtil.GetEnumerableElementType(Type);
				var listType = Type.IsArray ? typeof(List<>).MakeGenericType(elementType) : Type;
				var addMethod = listType.GetMethod("Add");
				var initializers = new List<ElementInit>();

				foreach (var valueBinding in bindings)
				{
					// Null items contribute a default value of their type, so the list still has
					// one entry per item.
					LinqExpression valueExpression = valueBinding.TypeBinding.IsNull 
						? LinqExpression.Constant(TypeUtil.GetDefaultValue(valueBinding.Type), valueBinding.Type)
						: valueBinding.ToExpression(ctx);

					initializers.Add(LinqExpression.ElementInit(addMethod, valueExpression));
				}

				var initExpression = LinqExpression.ListInit(LinqExpression.New(listType), initializers.ToArray());

				if (!Type.IsArray)
					return initExpression;

				return LinqExpression.Call(typeof(Enumerable), "ToArray", new[] { elementType }, initExpression);
			}
		}

		internal override void Accept(BindingVisitor visitor)
		{
			visitor.VisitListType(this);
		}

		/// <summary>
		/// Only Item elements that have child elements become items, and indices count only those.
		/// For example, three Item elements whose second one is empty give items with indices 0 and
		/// 1.
		/// </summary>
		private void LoadBindings(XContainer xContainer)
		{
			bindings.Clear();

			var element = xContainer.Element(Namespace + "Items");
			
			if (element != null)
			{
				int index = 0;
				
				foreach (var container in element.Elements(Namespace + "Item"))
				{
					if (container.HasElements)
					{
						var listItem = CreateListItem(elementType, this, index);
						listItem.TypeBinding.Load(container);

						this.bindings.Add(listItem);
						index++;
					}
				}
			}
		}

		/// <summary>
		/// Writes each item's binding into its own Item element, in list order. The Items element
		/// is added even when the list has no items.
		/// </summary>
		private void SaveBindings(XContainer xContainer)
		{
			var items = new XElement(Namespace + "Items");

			foreach (var binding in this.bindings)
			{
				var item = new XElement(Namespace + "Item");
				binding.TypeBinding.Save(item);

				items.Add(item);
			}

			xContainer.Add(items);
		}

		/// <summary>
		/// Order of precedence: a value clears everything. A matching length with no
		/// auto-population leaves the items alone. Auto-population keeps exactly one template item.
		/// Length 0 clears the items, and any other length grows or shrinks the list to fit.
		/// </summary>
		private void RefreshTypeBindings()
		{
			// If binding has been set, we just clear all highers types.
			if (!String.IsNullOrEmpty(value))
			{
				length = 0;
				autoPopulate = false;
				dataSource = null;
				bindings.Clear();
				return;
			}
			
			if (length > 0 && length == bindings.Count && !autoPopulate)
				return;

			//automatic population from data source
			if (autoPopulate)
			{
				if (bindings.Count == 0)
				{ 
                    var listItem = CreateListItem(elementType, this, 0);
					
					// New items are marked non-null only when their type is not abstract, since an
					// abstract type cannot be constructed.
					if (!listItem.Type.IsAbstract)
						listItem.TypeBinding.IsNull = false;

					bindings.Add(listItem);
					return;
				}

				while (bindings.Count > 1)
					bindings.RemoveAt(1);

				return;
			}

			if (length == 0)
			{
				bindings.Clear();
				return;
			}

			// For example, with 2 items and Length 5, items with indices 2, 3 and 4 are appended.
			if (length > bindings.Count)
			{
				for (int i = bindings.Count; i < length; i++)
				{
					var listItem = CreateListItem(elementType, this, i);
					
					if (!listItem.Type.IsAbstract)
						listItem.TypeBinding.IsNull = false;

					bindings.Add(listItem);
				}
			}
			else if (length < bindings.Count && string.IsNullOrEmpty(dataSource))
			{
				while (bindings.Count > length)
					bindings.RemoveAt(bindings.Count - 1);
			}
		}
	}

	/// <summary>
	/// Names the node after the reflected member, and uses the property or field type as the bound
	/// type.
	/// </summary>
	public class MemberBinding : NamedTypeBinding
	{
		private readonly MemberInfo memberInfo;

		internal MemberBinding(MemberInfo memberInfo, Binding parent)
			: base(parent, TypeUtil.GetPropertyOrFieldType(memberInfo))
		{
			this.memberInfo = memberInfo;
		}

		public override string Name
		{
			get
			{
				return memberInfo.Name;
			}
		}

		public MemberInfo MemberInfo
		{
			get { return memberInfo; }
		}

		internal override void Accept(BindingVisitor visitor)
		{
			visitor.VisitMember(this);
		}
	}
}
