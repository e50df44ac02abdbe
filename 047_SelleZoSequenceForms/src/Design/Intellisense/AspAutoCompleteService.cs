/*
 * Builds autocomplete data for the markup editor as lists of TagInfo, each describing a tag, its
 * attributes and the children it allows. The top-level list joins three sources in order: public
 * Control subclasses found in the assemblies of registered custom-control directives, a fixed set
 * of HTML tag names, and browsable "html" snippets that have a shortcut. For one named tag, a
 * prefixed name is resolved to a type through the reference manager, and that type's element
 * schema from TypeSchemaCache is walked along a path of child element names. An unprefixed name is
 * looked up in the HTML set. Services come from the provider given to the constructor and are read
 * again on every call.
 */
namespace SelleZo.Sequence.Forms.Design.Intellisense
{
	using System;
	using System.Collections.Generic;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.Design;
	using System.ComponentModel;
	using System.Web.Compilation;
	using System.ComponentModel.Design;
	using System.Reflection;
	using System.Web.UI.WebControls;
	using SelleZo.Sequence.Forms.Design.UI.Widgets.Editors;
	using SelleZo.Sequence.Forms.Design.Services;
	using System.Web.Security;
	using SelleZo.Sequence.Design.Web.UI.CodeEditor;

    class AspAutoCompleteService : IAspAutoCompleteService
	{
		/// <summary>
		/// Shared by all instances and filled once. The case-insensitive comparer lets "DIV" match
		/// "div" in GetTagInfoByTagName. Key and value are the same string, and the value becomes
		/// TagInfo.Type.
		/// </summary>
		static Dictionary<string, string> htmlTags;
		ReferenceManager referenceManager;
		ITypeResolutionService typeResolutionService;
		ISnippetListService snippetListService;

		static AspAutoCompleteService()
		{
			htmlTags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			htmlTags.Add("html", "html");
			htmlTags.Add("head", "head");
			htmlTags.Add("title", "title");
			htmlTags.Add("base", "base");
			htmlTags.Add("meta", "meta");
			htmlTags.Add("link", "link");
			htmlTags.Add("style", "style");
			htmlTags.Add("script", "script");
			htmlTags.Add("noscript", "noscript");
			htmlTags.Add("iframe", "iframe");
			htmlTags.Add("noframes", "noframes");
			htmlTags.Add("body", "body");
			htmlTags.Add("div", "div");
			htmlTags.Add("p", "p");
			htmlTags.Add("h1", "h1");
			htmlTags.Add("h2", "h2");
			htmlTags.Add("h3", "h3");
			htmlTags.Add("h4", "h4");
			htmlTags.Add("h5", "h5");
			htmlTags.Add("h6", "h6");
			htmlTags.Add("ul", "ul");
			htmlTags.Add("ol", "ol");
			htmlTags.Add("li", "li");
			htmlTags.Add("dl", "dl");
			htmlTags.Add("dt", "dt");
			htmlTags.Add("dd", "dd");
			htmlTags.Add("address", "address");
			htmlTags.Add("hr", "hr");
			htmlTags.Add("pre", "pre");
			htmlTags.Add("blockquote", "blockquote");
			htmlTags.Add("center", "center");
			htmlTags.Add("ins", "ins");
			htmlTags.Add("del", "del");
			htmlTags.Add("a", "a");
			htmlTags.Add("span", "span");
			htmlTags.Add("bdo", "bdo");
			htmlTags.Add("br", "br");
			htmlTags.Add("em", "em");
			htmlTags.Add("strong", "strong");
			htmlTags.Add("dfn", "dfn");
			htmlTags.Add("samp", "samp");
			htmlTags.Add("kbd", "kbd");
			htmlTags.Add("var", "var");
			htmlTags.Add("cite", "cite");
			htmlTags.Add("abbr", "abbr");
			htmlTags.Add("acronym", "acronym");
			htmlTags.Add("code", "code");
			htmlTags.Add("q", "q");
			htmlTags.Add("sub", "sub");
			htmlTags.Add("sup", "sup");
			htmlTags.Add("tt", "tt");
			htmlTags.Add("i", "i");
			htmlTags.Add("b", "b");
			htmlTags.Add("big", "big");
			htmlTags.Add("small", "small");
			htmlTags.Add("u", "u");
			htmlTags.Add("s", "s");
			htmlTags.Add("strike", "strike");
			htmlTags.Add("basefont", "basefont");
			htmlTags.Add("font", "font");
			htmlTags.Add("object", "object");
			htmlTags.Add("param", "param");
			htmlTags.Add("img", "img");
			htmlTags.Add("map", "map");
			htmlTags.Add("area", "area");
			htmlTags.Add("form", "form");
			htmlTags.Add("label", "label");
			htmlTags.Add("input", "input");
			htmlTags.Add("select", "select");
			htmlTags.Add("optgroup", "optgroup");
			htmlTags.Add("option", "option");
			htmlTags.Add("textarea", "textarea");
			htmlTags.Add("fieldset", "fieldset");
			htmlTags.Add("legend", "legend");
			htmlTags.Add("button", "button");
			htmlTags.Add("isindex", "isindex");
			htmlTags.Add("table", "table");
			htmlTags.Add("caption", "caption");
			htmlTags.Add("colgroup", "colgroup");
			htmlTags.Add("col", "col");
			htmlTags.Add("thead", "thead");
			htmlTags.Add("tfoot", "tfoot");
			htmlTags.Add("tbody", "tbody");
			htmlTags.Add("tr", "tr");
			htmlTags.Add("th", "th");
			htmlTags.Add("td", "td");
		}

		public AspAutoCompleteService(IServiceProvider serviceProvider)
		{
			referenceManager = (ReferenceManager)serviceProvider.GetService(typeof(WebFormsReferenceManager));
			typeResolutionService = (ITypeResolutionService)serviceProvider.GetService(typeof(ITypeResolutionService));
			// Of the three services, only this one is null-checked before use; without it the
			// top-level list simply has no snippets.
			snippetListService = (ISnippetListService)serviceProvider.GetService(typeof(ISnippetListService));
		}

		/// <summary>
		/// Order of the result: control tags, then HTML tags, then snippets. A directive, assembly
		/// or type that fails at any stage is skipped, not reported.
		/// </summary>
		public IEnumerable<TagInfo> GetTopLevelTagInfo()
		{
			List<Type> componentTypes = new List<Type>();
			foreach (RegisterDirective directive in referenceManager.AllDirectives)
			{
				if (directive.IsCustomControl && !IsHiddenTopLevelRegisterDirective(directive))
				{
					string controlNamespace = directive.Namespace;
					// A failure to load the assembly or enumerate its types drops only this
					// directive.
					try
					{
						foreach (Type type in Assembly.Load(directive.Assembly).GetTypes())
						{
							// The namespace must match exactly, so types in sub-namespaces are
							// left out. Passing true to IsHiddenType also drops types whose
							// ToolboxItem attribute has an empty type name.
							if (controlNamespace == type.Namespace && type.IsPublic && !IsHiddenType(type, true) && type.IsSubclassOf(typeof(Control)))
								componentTypes.Add(type);
						}
					}
					catch
					{
					}
				}
			}

			List<ElementTypeSchema> schemas = new List<ElementTypeSchema>();
			foreach (Type type in componentTypes)
			{
				// A type whose schema cannot be built is left out rather than failing the whole
				// list.
				try
				{
					ElementTypeSchema schema = TypeSchemaCache.GetElementTypeSchema(type);
					schemas.Add(schema);
				}
				catch
				{
				}
			}

			List<TagInfo> tagInfos = new List<TagInfo>();
			foreach (ElementTypeSchema schema in schemas)
			{
				// With isTopLevel true the name carries the registered tag prefix; for example,
				// prefix "p" and schema name "Grid" give "p:Grid".
				TagInfo info = GetTagInfo(schema, true);
				if (info != null)
					tagInfos.Add(info);
			}

			foreach (KeyValuePair<string, string> pair in htmlTags)
			{
				TagInfo tag = new TagInfo();
				tag.Name = pair.Key;
				tag.Type = pair.Value;
				tag.IsTag = true;
				tag.IsHtml = true;
				tagInfos.Add(tag);
			}

			if (snippetListService != null)
			{
				// A snippet's shortcut serves as both Name and Type, and its Kind is "snippet" so
				// the editor can tell it from a real tag.
				foreach (var snippet in snippetListService.GetSnippetList("html").Values)
				{
					if (snippet.Browsable && !String.IsNullOrEmpty(snippet.Shortcut))
					{
						TagInfo tag = new TagInfo();
						tag.Name = snippet.Shortcut;
						tag.Description = snippet.Description;
						tag.Type = snippet.Shortcut;
						tag.IsTag = true;
						tag.IsHtml = true;
						tag.Kind = "snippet";
						tag.IsSnippet = true;
						tagInfos.Add(tag);
					}
				}
			}
			return tagInfos;
		}

		/// <summary>
		/// Returns null for an empty name, a name with more than one colon ("a:b:c" splits into 3
		/// parts), an empty local part ("p:"), a prefix and name the reference manager cannot
		/// resolve, or an unknown HTML name.
		/// </summary>
		public IEnumerable<TagInfo> GetTagInfoByTagName(string tagName, string[] path, int loadIndex)
		{
			if (!String.IsNullOrEmpty(tagName))
			{
				if (tagName.IndexOf(':') != -1)
				{
					string[] split = tagName.Split(':');
					if (split.Length == 2 && split[1].Length > 0)
					{
						Type type = referenceManager.GetType(split[0], split[1]);
						if (type != null)
							return GetTagInfo(type, path, loadIndex);
					}
				}
				else
				{
					string type;
					if (htmlTags.TryGetValue(tagName, out type))
					{
						return GetHtmlTagInfo(tagName, type);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// A loadIndex of -1 adds the root tag itself; each matched path segment at index &gt;=
		/// loadIndex adds its element schema. Example: path ["Columns","Item"] with loadIndex 1
		/// adds nothing for the root. At i=0 the walk moves into Columns' schema without adding it,
		/// and at i=1 it adds Item.
		/// </summary>
		IEnumerable<TagInfo> GetTagInfo(Type type, string[] path, int loadIndex)
		{
			List<TagInfo> tagInfos = new List<TagInfo>();

			ElementTypeSchema schema = TypeSchemaCache.GetElementTypeSchema(type);
			if (schema != null)
			{
				if (loadIndex == -1)
					tagInfos.Add(GetTagInfo(schema, true));

				if (path != null && path.Length > 0)
				{
					// Under mixed content the children are free markup, so the last path segment
					// is answered as a standalone tag name, either HTML or prefixed. The call
					// passes -1 so a control's own tag is included.
					if (schema.MixedContent)
						return GetTagInfoByTagName(path[path.Length - 1], null, -1);

					// Returns null here, discarding any root entry already added to the list.
					if (schema.ChildElements == null)
						return null;

					int i = 0;
					while (i < path.Length)
					{
						// Matches the segment against the current schema's child names, ignoring
						// case. A segment that matches nothing is skipped, and the walk continues
						// from the same schema. The delegate reads i while Find runs, before i is
						// incremented.
						ElementMemberSchema memberSchema = schema.ChildElements.Find(delegate(ElementMemberSchema e)
						{
							return String.Compare(path[i], e.Name, true) == 0;
						});

						if (memberSchema != null)
						{
							schema = memberSchema.BaseType as ElementTypeSchema;
							if (schema == null)
								return null;

							// Mixed content is redirected only when more segments follow, so a
							// mixed-content last segment is still reported as a child entry.
							if (schema.MixedContent && i < path.Length - 1)
								return GetTagInfoByTagName(path[path.Length - 1], null, -1);

							if (i >= loadIndex)
								tagInfos.Add(GetTagInfo(schema, false));
						}
						i++;
					}
				}
			}

			return tagInfos;
		}

		IEnumerable<TagInfo> GetHtmlTagInfo(string tagName, string type)
		{
			TagInfo tag = new TagInfo();
			tag.Name = tagName;
			tag.Type = type;
			tag.IsTag = true;
			tag.IsHtml = true;
			return new List<TagInfo>() { tag };
		}

		/// <summary>
		/// Top-level tags get "prefix:name" and IsTag true; nested inner-property elements keep the
		/// plain name and IsTag stays false. Event attributes get Kind "event", and attributes with
		/// standard values carry them as Values. Children come from the schema's own child
		/// elements. Failing that, when children must derive from a type other than Control, they
		/// are every registered type assignable to that base, each named with its prefix.
		/// </summary>
		TagInfo GetTagInfo(ElementTypeSchema schema, bool isTopLevel)
		{
			TagInfo tag = new TagInfo();

			if (isTopLevel)
			{
				string prefix = referenceManager.GetTagPrefix(schema.Type);
				tag.Name = prefix + ":" + schema.Name;
			}
			else
				tag.Name = schema.Name;

			if (isTopLevel)
				tag.IsTag = true;
			tag.MixedContent = schema.MixedContent;
			tag.Type = schema.Type.AssemblyQualifiedName;

			if (schema.Attributes != null)
			{
				List<AttributeInfo> attributes = new List<AttributeInfo>();
				foreach (AttributeMemberSchema attr in schema.Attributes)
				{
					AttributeInfo attrInfo = new AttributeInfo();
					attrInfo.Name = attr.Name;
					if (attr is EventSchema)
					{
						attrInfo.Kind = "event";
					}
					if (attr.HasStandardValues)
					{
						attrInfo.Values = attr.StandardValues;
					}
					attributes.Add(attrInfo);
				}
				tag.Attributes = attributes;
			}

			if (schema.ChildElements != null)
			{
				List<ChildrenInfo> childrenInfos = new List<ChildrenInfo>();
				foreach (ElementMemberSchema element in schema.ChildElements)
				{
					ChildrenInfo child = new ChildrenInfo();
					child.Name = element.Name;
					child.Type = element.BaseType.Type.AssemblyQualifiedName;
					childrenInfos.Add(child);
				}
				tag.Children = childrenInfos;
			}
			else if (schema.ChildrenDerivedFrom != null && schema.ChildrenDerivedFrom != typeof(Control))
			{
				List<ChildrenInfo> children = new List<ChildrenInfo>();
				foreach (Type type in GetDerivedTypes(schema.ChildrenDerivedFrom))
				{
					ChildrenInfo child = new ChildrenInfo();
					string prefix = referenceManager.GetTagPrefix(type);
					child.Name = prefix + ":" + type.Name;
					child.Type = type.AssemblyQualifiedName;
					children.Add(child);
				}
				tag.Children = children;
			}

			return tag;
		}

		/// <summary>
		/// Scans the same directives as GetTopLevelTagInfo but tests IsAssignableFrom, which also
		/// admits baseType itself and interface implementers. There is no public or Control check,
		/// and with false the ToolboxItem test in IsHiddenType is skipped.
		/// </summary>
		List<Type> GetDerivedTypes(Type baseType)
		{
			List<Type> componentTypes = new List<Type>();
			foreach (RegisterDirective directive in referenceManager.AllDirectives)
			{
				if (directive.IsCustomControl && !IsHiddenTopLevelRegisterDirective(directive))
				{
					string controlNamespace = directive.Namespace;
					try
					{
						foreach (Type type in Assembly.Load(directive.Assembly).GetTypes())
						{
							if (controlNamespace == type.Namespace && baseType.IsAssignableFrom(type) && !IsHiddenType(type, false))
								componentTypes.Add(type);
						}
					}
					catch
					{
					}
				}
			}
			return componentTypes;
		}

		/// <summary>
		/// Hides three fixed prefix and namespace pairs from both top-level and derived-type
		/// listings. The == comparisons are ordinal and case-sensitive.
		/// </summary>
		static bool IsHiddenTopLevelRegisterDirective(RegisterDirective directive)
		{
			if (directive.TagPrefix == "sqr" && directive.Namespace == "SelleZo.Rad.Web.UI")
				return true;
			if (directive.TagPrefix == "sq" && directive.Namespace == "SelleZo.Sequence.Linq.Web.UI")
				return true;
			return directive.TagPrefix == "sq" && directive.Namespace == "SelleZo.Sequence.Client.Web.UI.Controls";
		}

		/// <summary>
		/// A type is hidden if it is abstract or lacks a public parameterless constructor
		/// (GetConstructor with EmptyTypes finds public ones only). It is also hidden if marked
		/// EditorBrowsable(Never), or, at top level, if its ToolboxItem attribute has an empty type
		/// name, as ToolboxItem(false) produces.
		/// </summary>
		static bool IsHiddenType(Type type, bool isTopLevel)
		{
			bool result = type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null;

			if (!result)
			{
				EditorBrowsableAttribute attribute = (EditorBrowsableAttribute)TypeHelper.GetCustomAttribute(type, typeof(EditorBrowsableAttribute));
				result = (attribute != null && attribute.State == EditorBrowsableState.Never);
			}
			if (isTopLevel && !result)
			{
				ToolboxItemAttribute attribute = (ToolboxItemAttribute)TypeHelper.GetCustomAttribute(type, typeof(ToolboxItemAttribute));
				result = (attribute != null && attribute.ToolboxItemTypeName.Length == 0);
			}
			return result;
		}
	}
}
