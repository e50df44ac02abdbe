using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using LinqExpression = System.Linq.Expressions.Expression;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// A composite value built by setting its public writable properties and fields, one member
	/// binding each. At the root it also holds the bindings of the methods called on the type.
	/// </summary>
	public sealed class TypeTypeBinding : TypeBinding
	{
		private List<MemberBinding> members;
		private readonly List<MethodBinding> methods = new List<MethodBinding>();
		private readonly List<CustomMemberBinding> customMembers = new List<CustomMemberBinding>();
		private TypeBuilderBinding typeBuilder;
		private Type derivedType;
		private string dataSource;

		internal TypeTypeBinding(Type type, Binding parent)
			: base(type, parent)
		{
			if (parent != null && type.IsDefined(typeof(TypeBuilderBindingAttribute), true))
				typeBuilder = CreateTypeBuilder(type, this);
		}

		/// <summary>
		/// The type the value is built as: the bound type or one derived from it (an abstract
		/// member gets a concrete type this way). Changing it rebuilds the members and the builder.
		/// </summary>
		public Type DerivedType
		{
			get { return derivedType ?? Type; }
			set
			{
				derivedType = value == null || value == Type ? null : value;
				members = null;
				typeBuilder = Parent != null && DerivedType.IsDefined(typeof(TypeBuilderBindingAttribute), true) ? CreateTypeBuilder(DerivedType, this) : null;
			}
		}

		/// <summary>
		/// Created on first use, so a type that contains itself is expanded only as deep as it is
		/// read.
		/// </summary>
		public MemberBinding[] Members => MemberList.ToArray();

		private List<MemberBinding> MemberList
		{
			get
			{
				if (members == null)
				{
					const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
					members = DerivedType.GetProperties(flags).Where(p => p.CanWrite && p.GetIndexParameters().Length == 0).Cast<MemberInfo>()
						.Concat(DerivedType.GetFields(flags).Where(f => !f.IsInitOnly))
						.Where(m => !m.IsDefined(typeof(IgnoreMemberBindingAttribute), true))
						.Select(m => CreateMember(m, this)).ToList();
				}
				return members;
			}
		}

		public MethodBinding[] Methods => methods.ToArray();

		public CustomMemberBinding[] CustomMembers => customMembers.ToArray();

		public TypeBuilderBinding TypeBuilder => typeBuilder;

		/// <summary>
		/// The binding of the method, created on first request.
		/// </summary>
		/// <summary>
		/// An expression whose value (an item, or the first of a list) the members' expressions are
		/// evaluated against, as a list binding's data source is for its items.
		/// </summary>
		public string DataSource
		{
			get { return dataSource; }
			set { dataSource = string.IsNullOrEmpty(value) ? null : value; }
		}

		/// <summary>
		/// The binding of a method given by its signature; null when the type has no such method.
		/// </summary>
		public MethodBinding GetOrCreateMethod(string signature, ParameterDirection direction)
		{
			var method = methods.FirstOrDefault(m => m.Signature == signature);
			if (method != null)
				return method;
			MethodInfo methodInfo = Reflector.GetMethod(DerivedType, signature);
			return methodInfo != null ? GetMethod(methodInfo, direction) : null;
		}

		/// <summary>
		/// The binding of a public property or field by name, also one left out of the members
		/// listed (read-only or marked to be ignored); null when the type has none of that name.
		/// </summary>
		public MemberBinding GetOrCreateMember(string name)
		{
			var member = MemberList.FirstOrDefault(m => m.Name == name);
			if (member == null)
			{
				MemberInfo memberInfo = (MemberInfo)DerivedType.GetProperty(name, BindingFlags.Public | BindingFlags.Instance)
					?? DerivedType.GetField(name, BindingFlags.Public | BindingFlags.Instance);
				if (memberInfo != null)
				{
					member = CreateMember(memberInfo, this);
					MemberList.Add(member);
				}
			}
			return member;
		}

		/// <summary>
		/// A value of the binding that is no member of the type (e.g. a WCF consumer's endpoint name).
		/// </summary>
		public CustomMemberBinding GetOrCreateCustomMember(string name, Type type)
		{
			var member = customMembers.FirstOrDefault(m => m.Name == name);
			if (member == null)
			{
				member = CreateCustomMember(name, type, this);
				customMembers.Add(member);
			}
			return member;
		}

		public MethodBinding GetMethod(MethodInfo method, ParameterDirection direction)
		{
			var binding = methods.FirstOrDefault(m => m.MethodInfo == method);
			if (binding == null)
			{
				binding = CreateMethod(method, direction, this);
				methods.Add(binding);
			}
			return binding;
		}

		internal override void Accept(BindingVisitor visitor)
		{
			visitor.VisitTypeType(this);
		}

		protected override void LoadContent(XElement element)
		{
			var derivedTypeName = (string)element.Attribute("Type");
			if (derivedTypeName != null)
				DerivedType = Reflector.GetType(derivedTypeName);
			typeBuilder?.Load(element);
			dataSource = (string)element.Attribute("DataSource");
			foreach (var item in element.Elements(Namespace + "CustomMember"))
			{
				var type = System.Type.GetType((string)item.Attribute("Type") ?? typeof(string).AssemblyQualifiedName, false);
				if (type != null)
					GetOrCreateCustomMember((string)item.Attribute("Name"), type).Load(item);
			}
			foreach (var item in element.Elements(Namespace + "Member"))
			{
				var member = MemberList.FirstOrDefault(m => m.Name == (string)item.Attribute("Name"));
				member?.Load(item);
			}
			foreach (var item in element.Elements(Namespace + "Method"))
			{
				var method = methods.FirstOrDefault(m => m.MethodInfo.Name == (string)item.Attribute("Name"));
				method?.Load(item);
			}
		}

		protected override void SaveContent(XElement element)
		{
			if (derivedType != null)
				element.Add(new XAttribute("Type", Reflector.GetTypeName(derivedType)));
			if (typeBuilder != null && !typeBuilder.IsNull)
				typeBuilder.Save(element);
			if (dataSource != null)
				element.Add(new XAttribute("DataSource", dataSource));
			foreach (var member in customMembers.Where(m => !m.TypeBinding.IsNull))
			{
				var item = new XElement(Namespace + "CustomMember", new XAttribute("Name", member.Name), new XAttribute("Type", member.Type.AssemblyQualifiedName));
				member.Save(item);
				element.Add(item);
			}
			foreach (var member in MemberList.Where(m => !m.TypeBinding.IsNull))
			{
				var item = new XElement(Namespace + "Member", new XAttribute("Name", member.Name));
				member.Save(item);
				element.Add(item);
			}
			foreach (var method in methods)
			{
				var item = new XElement(Namespace + "Method", new XAttribute("Name", method.MethodInfo.Name));
				method.Save(item);
				element.Add(item);
			}
		}

		/// <summary>
		/// A new instance with every bound member set; types without a public parameterless
		/// constructor give their default.
		/// </summary>
		protected override LinqExpression ToValueExpression(BindingContext ctx)
		{
			// A type builder (e.g. a message body's text) makes the value itself.
			if (typeBuilder != null)
				return typeBuilder.IsNull ? base.ToValueExpression(ctx) : LinqExpression.Convert(typeBuilder.ToExpression(ctx), Type);
			Type type = DerivedType;
			if (type.IsAbstract || (!type.IsValueType && type.GetConstructor(Type.EmptyTypes) == null))
				return base.ToValueExpression(ctx);
			// With a data source the members are evaluated against its (first) item, as a list
			// binding's items are.
			LinqExpression dataReaderExpression = null;
			if (dataSource != null)
			{
				var dataExpression = ctx.ParseExpression(dataSource);
				bool enumerable = typeof(System.Collections.IEnumerable).IsAssignableFrom(dataExpression.Type) && dataExpression.Type != typeof(string);
				Type itemType = enumerable ? Utility.TypeUtil.GetEnumerableElementType(dataExpression.Type) : dataExpression.Type;
				dataReaderExpression = LinqExpression.New(
					typeof(Data.MethodDataReader<,>).MakeGenericType(dataExpression.Type, itemType).GetConstructors()[0],
					dataExpression, enumerable ? dataExpression : LinqExpression.NewArrayInit(dataExpression.Type, dataExpression));
				ctx.PushDataSource(dataExpression, dataReaderExpression.Type);
			}
			var bindings = MemberList.Where(m => !m.TypeBinding.IsNull)
				.Select(m => (System.Linq.Expressions.MemberBinding)LinqExpression.Bind(m.MemberInfo, m.ToExpression(ctx))).ToList();
			LinqExpression value = LinqExpression.MemberInit(LinqExpression.New(type), bindings);
			if (dataReaderExpression != null)
			{
				var memberBinderType = typeof(MemberBinder<>).MakeGenericType(type);
				value = LinqExpression.Call(
					LinqExpression.MemberInit(
						LinqExpression.New(memberBinderType.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).First(),
							ctx.RuntimeExprParameter, dataReaderExpression, LinqExpression.Constant(0)),
						LinqExpression.Bind(memberBinderType.GetProperty("Instance"), value)),
					memberBinderType.GetMethod("Complete"));
				ctx.PopDataSource();
			}
			return type == Type ? value : LinqExpression.Convert(value, Type);
		}
	}
}
