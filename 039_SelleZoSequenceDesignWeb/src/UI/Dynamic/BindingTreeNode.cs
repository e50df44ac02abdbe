/*
 * Represents one Binding as a node in a BindingTreeView, with children filled in only when first
 * needed and HTML labels. Subclasses supply their children by overriding PopulateChildNodes and
 * their label by overriding GetText. PopulateTo fills a collection, lets the owner filter it, then
 * marks the node as populated. FindNode populates on demand before matching one path segment. The
 * type-name and value helpers build HTML fragments wrapped in CSS-class spans, with names and
 * values HTML-encoded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Dynamic
{
	public abstract class BindingTreeNode : TreeNode
	{
		/// <summary>
		/// Maps exact CLR types to their C# keywords. Nullable and array types are not keys;
		/// GetTypeName unwraps them and looks up the inner type.
		/// </summary>
		private static readonly Dictionary<Type, string> keywords;

		private readonly BindingTreeView owner;
		private Binding binding;
		private bool populated;

		static BindingTreeNode()
		{
			keywords = new Dictionary<Type, string>();
			keywords.Add(typeof(Boolean), "bool");
			keywords.Add(typeof(SByte), "sbyte");
			keywords.Add(typeof(Int16), "short");
			keywords.Add(typeof(Int32), "int");
			keywords.Add(typeof(Int64), "long");
			keywords.Add(typeof(Byte), "byte");
			keywords.Add(typeof(UInt16), "ushort");
			keywords.Add(typeof(UInt32), "uint");
			keywords.Add(typeof(UInt64), "ulong");
			keywords.Add(typeof(Single), "float");
			keywords.Add(typeof(Double), "double");
			keywords.Add(typeof(Decimal), "decimal");
			keywords.Add(typeof(String), "string");
		}

		public BindingTreeNode()
		{
		}

		/// <summary>
		/// GetText runs here, before any derived constructor body, so overrides can rely only on
		/// owner and binding.
		/// </summary>
		public BindingTreeNode(BindingTreeView owner, Binding binding)
			: base(owner, false)
		{
			this.owner = owner;
			this.binding = binding;
			Text = GetText();
		}

		protected BindingTreeView Owner
		{
			get { return owner; }
		}

		public Binding Binding
		{
			get { return binding; }
		}

		internal bool Populated
		{
			get { return populated; }
		}

		public void Populate()
		{
			PopulateTo(ChildNodes);
		}

		/// <summary>
		/// The owner's filter runs only when at least one node was added. The node is marked
		/// populated even when nothing was added, so FindNode does not populate it again. This also
		/// holds when the target collection is not ChildNodes.
		/// </summary>
		public void PopulateTo(TreeNodeCollection coll)
		{
			PopulateChildNodes(coll);

			if (coll.Count > 0)
			{
				var args = new BindingTreeNodeFilterEventArgs(Binding, coll);
				Owner.OnFilterNodes(args);
			}

			populated = true;
		}

		protected virtual void PopulateChildNodes(TreeNodeCollection coll)
		{
		}

		/// <summary>
		/// Matches only path[index] against the Value of direct children and returns null when no
		/// child matches. For example, with path {"a","b"} and index 1, it returns the child whose
		/// Value is "b".
		/// </summary>
		public virtual BindingTreeNode FindNode(string[] path, int index)
		{
			if (!Populated)
				Populate();

			string value = path[index];
			return ChildNodes.OfType<BindingTreeNode>().FirstOrDefault(n => n.Value == value);
		}

		protected virtual string GetText()
		{
			return string.Empty;
		}

		/// <summary>
		/// When a TypeTypeBinding's derived type differs from its declared type, both are shown.
		/// For example, object holding a string renders as object(string), each name in its own
		/// span.
		/// </summary>
		protected virtual string GetTypeNameText(TypeBinding binding)
		{
			var type = binding.Type;
			var typeName = GetTypeName(type);
			var derivedBinding = binding as TypeTypeBinding;
			if (derivedBinding != null && derivedBinding.DerivedType != type)
			{
				typeName = typeName + "(" + GetTypeName(derivedBinding.DerivedType) + ")";
			}
			return typeName;
		}

		/// <summary>
		/// A null binding shows "null" for reference and nullable types. A non-nullable primitive
		/// shows its invariant default, for example "0" for int. Any other value type shows
		/// nothing. A non-null binding shows its Value, or else "ds=" plus the data source of a
		/// type or list binding. An empty result is returned without a span.
		/// </summary>
		protected virtual string GetTypeValueText(TypeBinding binding)
		{
			var type = binding.Type;
			var typeBinding = binding as TypeTypeBinding;
			string text = string.Empty;
			if (binding.IsNull)
			{
				if (!type.IsValueType || TypeUtil.IsNullableType(type))
				{
					text = "null";
				}
				else if (binding is PrimitiveTypeBinding)
				{
					var typeConverter = TypeDescriptor.GetConverter(binding.Type);
					if (typeConverter.CanConvertTo(typeof(string)))
					{
						object defaultValue = TypeUtil.GetDefaultValue(binding.Type);
						text = typeConverter.ConvertToInvariantString(defaultValue);
					}
				}
			}
			else
			{
				string value = binding.Value;
				if (!string.IsNullOrEmpty(value))
				{
					text = value;
				}
				if (string.IsNullOrEmpty(text))
				{
					if (typeBinding != null)
					{
						string ds = typeBinding.DataSource;
						if (!string.IsNullOrEmpty(ds))
							text = "ds=" + ds;
					}
					else if (binding is ListTypeBinding)
					{
						string ds = ((ListTypeBinding)binding).DataSource;
						if (!string.IsNullOrEmpty(ds))
							text = "ds=" + ds;
					}
				}
			}
			if (!string.IsNullOrEmpty(text))
			{
				text = "<span class=\"btvnValue\">" + HttpUtility.HtmlEncode(text) + "</span>";
			}
			return text;
		}

		/// <summary>
		/// Recurses through arrays and nullables. For example, int?[] becomes the keyword span
		/// "int", then "?", then "[]". Other types use their friendly name.
		/// </summary>
		private string GetTypeName(Type type)
		{
			string keyword;
			if (keywords.TryGetValue(type, out keyword))
			{
				return "<span class=\"btvnPrimType\">" + keyword + "</span>";
			}
			else if (type.IsArray)
			{
				return GetTypeName(type.GetElementType()) + "[]";
			}
			else if (TypeUtil.IsNullableType(type))
			{
				return GetTypeName(type.GetGenericArguments()[0]) + "?";
			}
			else
			{
				return "<span class=\"btvnType\">" + HttpUtility.HtmlEncode(TypeUtil.GetTypeFriendlyName(type, true)) + "</span>";
			}
		}
	}
}
